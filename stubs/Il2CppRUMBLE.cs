// Stand-in for the game: the recording camera, the player manager and what a spawn gives a player.
using System.Runtime.CompilerServices;
using Il2CppRUMBLE.Players;
using UnityEngine;

namespace Il2CppRUMBLE.Utilities
{
    // The last one created is the instance, as the game's singletons register themselves.
    public class Singleton<T> : MonoBehaviour where T : class
    {
        public static T Instance { get; private set; }

        public Singleton() => Instance = this as T;
    }

    public class RecordingCamera : Singleton<RecordingCamera>
    {
        public UnityEngine.UI.Slider rotationalSlider = new();

        // Runs right before the camera renders a frame; not inlined, so a patch holds.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void BeginFrameRendering() { }
    }
}

namespace Il2CppRUMBLE.Managers
{
    public class PlayerManager : Utilities.Singleton<PlayerManager>
    {
        public Player LocalPlayer;

        // The headset carries the fade screen, small and on its own layer.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SpawnPlayerController(Player player, Vector3 position, Quaternion rotation)
        {
            var headset = new GameObject().transform;
            headset.rotation = rotation;
            var fadeScreen = new GameObject { layer = LayerMask.NameToLayer("ScreenFade") };
            fadeScreen.AddComponent<SimpleScreenFadeInstance>();
            fadeScreen.transform.localScale = Vector3.one * 0.1692f;
            headset.children.Add(fadeScreen.transform);
            player.Controller = new PlayerController { PlayerVR = new PlayerVR { headset = new TrackedDevice { Transform = headset } } };
        }
    }
}

namespace Il2CppRUMBLE.Players
{
    public class Player { public PlayerController Controller; }

    public class PlayerController { public PlayerVR PlayerVR; }

    public class PlayerVR { public TrackedDevice headset; }

    public class TrackedDevice { public Transform Transform; }

    public class SimpleScreenFadeInstance : MonoBehaviour { }
}
