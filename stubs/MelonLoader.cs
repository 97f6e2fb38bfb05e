// Stand-in for MelonLoader, the host that loads mods.
// Preferences stay in memory; writing them to their file is the real loader's work.
using System.Reflection;
using HarmonyLib;

namespace MelonLoader
{
    public class MelonInfoAttribute : Attribute
    {
        public Type SystemType;
        public string Name;

        public MelonInfoAttribute(Type type, string name, string version, string author) => (SystemType, Name) = (type, name);
    }

    public class MelonLogger
    {
        public void Warning(string message) => Console.WriteLine("Warning: " + message);
    }

    public abstract class MelonBase
    {
        public static readonly List<MelonBase> RegisteredMelons = new();
        public MelonInfoAttribute Info;
        public readonly MelonLogger LoggerInstance = new();

        public virtual void OnLateInitializeMelon() { }

        // Loads a mod as the host does: creates, registers, patches, initializes.
        public static MelonBase Load(Assembly assembly)
        {
            var info = assembly.GetCustomAttribute<MelonInfoAttribute>();
            var melon = (MelonBase)Activator.CreateInstance(info.SystemType);
            melon.Info = info;
            RegisteredMelons.Add(melon);
            new Harmony(info.Name).PatchAll(assembly);
            melon.OnLateInitializeMelon();
            return melon;
        }
    }

    public class MelonMod : MelonBase
    {
        public virtual void OnUpdate() { }

        public virtual void OnSceneWasUnloaded(int buildIndex, string sceneName) { }
    }

    public static class MelonPreferences
    {
        /// <summary>
        /// Every call gives a new category here, while MelonLoader returns the category already
        /// created under the same identifier.
        /// </summary>
        public static MelonPreferences_Category CreateCategory(string identifier, string displayName) => new();
    }

    public class MelonPreferences_Category
    {
        public string FilePath;

        /// <summary>
        /// In this stub the path is only stored, while MelonLoader's SetFilePath by default also
        /// loads the category's saved values from that file.
        /// </summary>
        public void SetFilePath(string filePath) => FilePath = filePath;

        public MelonPreferences_Entry<T> CreateEntry<T>(string identifier, T defaultValue, string description) =>
            new() { EditedValue = defaultValue };
    }

    public class MelonPreferences_Entry<T>
    {
        public T EditedValue;
        public readonly MelonEvent<T, T> OnEntryValueChanged = new();

        // Set as the settings menu does; a change calls the subscribers with (old, new).
        public T Value
        {
            get => EditedValue;
            set
            {
                T old = EditedValue;
                EditedValue = value;
                if (!Equals(old, value))
                    OnEntryValueChanged.Invoke(old, value);
            }
        }
    }

    public class MelonEvent<T1, T2>
    {
        private Action<T1, T2> subscribers;

        public void Subscribe(Action<T1, T2> action) => subscribers += action;

        public void Invoke(T1 first, T2 second) => subscribers?.Invoke(first, second);
    }
}
