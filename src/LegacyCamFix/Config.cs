/*
 * Creates the settings category with its own file under UserData and two boolean toggles, then
 * registers it with the UI framework against Core.Instance, so it must run after that field is
 * set. It also routes changes to the fade toggle into Core.SetFadeScreen.
 */
using static LegacyCamFixes.Core;
using Path = System.IO.Path;
using System.IO;
using LegacyCamFixes;
using MelonLoader;
using UIFramework.Models;
using UIFramework;

namespace LegacyCamFix
{

    public static class Config
    {
        #region Config
        public static MelonModel Instance;

        public static MelonPreferences_Category Cat_Settings;

        public static MelonPreferences_Entry<bool> HeadRoll;
        public static MelonPreferences_Entry<bool> ScreenFade;


        public static string UserDataPath => Path.Combine("UserData", "LegacyCamFixes");
        public static string ConfigFilePath => Path.Combine(UserDataPath, "Config.cfg");

        public static void SetUpUI()
        {
            // A directory sitting at the config file's path is removed so the category can write
            // its file there.
            if (Directory.Exists(ConfigFilePath))
                Directory.Delete(ConfigFilePath);
            Directory.CreateDirectory(UserDataPath);

            Cat_Settings = MelonPreferences.CreateCategory(BuildInfo.Name + "_" + "Settings", "Settings");
            Cat_Settings.SetFilePath(ConfigFilePath);

            // Entry identifiers are prefixed with BuildInfo.Name, and both toggles default to
            // true.
            HeadRoll = Cat_Settings.CreateEntry(BuildInfo.Name + "_" + nameof(HeadRoll), true, "Apply the tilt of your head to the Legacy Cam");
            ScreenFade = Cat_Settings.CreateEntry(BuildInfo.Name + "_" + nameof(ScreenFade), true, "Show the fade to black on the Legacy Cam");

            Instance = UI.RegisterMelon(LegacyCamFixes.Core.Instance, Cat_Settings);

            // The event's (old, new) arguments match SetFadeScreen's parameters, so edits apply to
            // the fade object at once.
            Config.ScreenFade.OnEntryValueChanged.Subscribe(SetFadeScreen);
        }

        #endregion
    }
}
