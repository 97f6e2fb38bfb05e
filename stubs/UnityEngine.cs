// Stand-in for the Unity engine: the few types and maths the mod calls, with no renderer behind them.
namespace UnityEngine
{
    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 one => new(1f, 1f, 1f);

        public static Vector3 operator *(Vector3 v, float f) => new(v.x * f, v.y * f, v.z * f);
    }

    // Kept as Euler angles, each in [0, 360).
    public record struct Quaternion(Vector3 eulerAngles)
    {
        public static Quaternion Euler(float x, float y, float z) => new(new(Repeat(x), Repeat(y), Repeat(z)));

        private static float Repeat(float angle) => (angle % 360f + 360f) % 360f;
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);

        public static float Exp(float power) => MathF.Exp(power);

        public static float LerpAngle(float a, float b, float t)
        {
            float delta = ((b - a) % 360f + 540f) % 360f - 180f;
            return a + delta * Clamp(t, 0f, 1f);
        }
    }

    /// <summary>
    /// This is a settable field here, while Unity's Time.deltaTime is read-only and set by the
    /// engine each frame.
    /// </summary>
    public static class Time { public static float deltaTime; }

    public static class LayerMask
    {
        /// <summary>
        /// Layers are array positions here, so ScreenFade is 2, while Unity fixes UI at layer 5 and
        /// gives added layers 8 or above.
        /// </summary>
        private static readonly string[] layerNames = { "Default", "UI", "ScreenFade" };

        public static int NameToLayer(string layerName) => Array.IndexOf(layerNames, layerName);
    }

    public class GameObject
    {
        public int layer;
        public readonly Transform transform;
        internal readonly List<Component> components = new();

        public GameObject() => transform = AddComponent<Transform>();

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }
    }

    public class Component
    {
        public GameObject gameObject;

        public Transform transform => gameObject.transform;

        public T GetComponentInChildren<T>() where T : Component =>
            gameObject.components.OfType<T>().FirstOrDefault() ?? transform.children.Select(c => c.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
    }

    public class MonoBehaviour : Component { }

    public class Transform : Component
    {
        public Quaternion rotation;
        public Vector3 localScale = Vector3.one;
        public readonly List<Transform> children = new();

        public Vector3 eulerAngles => rotation.eulerAngles;
    }
}

namespace UnityEngine.UI
{
    public class Slider { public float value; }
}
