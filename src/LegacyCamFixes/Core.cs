/*
 * Keeps the legacy recording camera's roll in step with the local player's head tilt and toggles
 * the headset fade object. OnUpdate smooths the head's z angle into interpolatedHeadTilt, and a
 * prefix on BeginFrameRendering writes it as the camera's roll. A postfix on SpawnPlayerController
 * caches the fade object once per scene, and scene unload clears it. If LegacyCamRollFix is
 * loaded, these features stop and warnings are logged.
 */
using System.Linq;
using HarmonyLib;
using Il2CppRUMBLE.Utilities;
using MelonLoader;
using UnityEngine;

[assembly: MelonInfo(typeof(LegacyCamFixes.Core), LegacyCamFixes.BuildInfo.Name, LegacyCamFixes.BuildInfo.Version, LegacyCamFixes.BuildInfo.Author)]

namespace LegacyCamFixes
{
    public class Core : MelonMod
    {
        public static RecordingCamera LegacyCam => Singleton<RecordingCamera>.Instance!;
        public static Core Instance;

        private static bool localPlayerLoaded = false;
        private static GameObject localFadeScreen;

        /// <summary>
        /// Falls back to 0 when any link from the manager to the headset transform is null.
        /// </summary>
        private static float headTilt =>
            Singleton<Il2CppRUMBLE.Managers.PlayerManager>.Instance?.LocalPlayer
                ?.Controller?.PlayerVR?.headset?.Transform?.eulerAngles.z ?? 0f;

        /// <summary>
        /// Written by OnUpdate and read by UpdateCamera, so the roll lags the head smoothly.
        /// </summary>
        private static float interpolatedHeadTilt = 0f;

        public override void OnLateInitializeMelon()
        {
            Instance = this;
            LegacyCamFix.Config.SetUpUI();
            // A match sets the flag that makes the patches and SetFadeScreen return early.
            if (MelonBase.RegisteredMelons.Any(m => m.Info.Name == "LegacyCamRollFix"))
            {
                HasDeprecatedVersion = true;
                warnDeprecated();
            }
        }

        [HarmonyPatch(typeof(RecordingCamera), nameof(RecordingCamera.BeginFrameRendering))]
        public static class CamPatch
        {
            private static void Prefix()
            {
                if (!localPlayerLoaded)
                    return;
                // Exceptions from UpdateCamera are swallowed so camera rendering continues.
                try
                {
                    Core.UpdateCamera();
                }
                catch { }
            }
        }

        [HarmonyPatch(typeof(Il2CppRUMBLE.Managers.PlayerManager), nameof(Il2CppRUMBLE.Managers.PlayerManager.SpawnPlayerController))]
        [HarmonyPatch(new System.Type[] { typeof(Il2CppRUMBLE.Players.Player), typeof(Vector3), typeof(Quaternion) })]
        public static class SpawnPlayerPatch
        {
            private static void Postfix(Il2CppRUMBLE.Managers.PlayerManager __instance,
    Il2CppRUMBLE.Players.Player __0,
    Vector3 __1,
    Quaternion __2)
            {
                if (HasDeprecatedVersion)
                {
                    warnDeprecated();
                    return;
                }

                // Later calls are skipped until a scene unload resets the flag.
                if (localPlayerLoaded)
                    return;
                localFadeScreen = Singleton<Il2CppRUMBLE.Managers.PlayerManager>.Instance.LocalPlayer.Controller.PlayerVR.headset.Transform
                    .GetComponentInChildren<Il2CppRUMBLE.Players.SimpleScreenFadeInstance>().gameObject;

                localPlayerLoaded = true;
                // The old-value argument is unused; only the current edited value matters.
                SetFadeScreen(default, LegacyCamFix.Config.ScreenFade.EditedValue);
            }
        }

        public override void OnSceneWasUnloaded(int buildIndex, string sceneName)
        {
            localPlayerLoaded = false;
            localFadeScreen = null;
        }

        public static void SetFadeScreen(bool oldValue, bool enabled)
        {
            if (HasDeprecatedVersion)
            {
                warnDeprecated();
                return;
            }

            // Also keeps localFadeScreen from being used while it is still null.
            if (!localPlayerLoaded)
                return;
            // Enabled gives scale 1000 and layer 0; disabled gives scale 0.1692 and the layer
            // named ScreenFade.
            localFadeScreen.transform.localScale = Vector3.one * (enabled ? 1000f : 0.1692f);
            localFadeScreen.layer = enabled ? 0 : LayerMask.NameToLayer("ScreenFade");
        }

        public override void OnUpdate()
        {
            if (HasDeprecatedVersion) return;
            if (!localPlayerLoaded)
                return;
            // Smooth animation

            float timeConstant = Mathf.Clamp(LegacyCam.rotationalSlider.value, 0.0001f, float.MaxValue);
            // Exponential smoothing from the camera's rotational slider, clamped to avoid division
            // by zero: with deltaTime 0.016 and 0.1, smoothing is 1 - e^-0.16 ≈ 0.148.
            float smoothing = 1f - Mathf.Exp(-Time.deltaTime / timeConstant);
            // LerpAngle wraps at 360, so moving from 350 to 10 passes through 0.
            interpolatedHeadTilt = Mathf.LerpAngle(interpolatedHeadTilt, headTilt, smoothing);
        }

        public static void UpdateCamera()
        {
            if (HasDeprecatedVersion) return;
            // Pitch and yaw are kept; only the roll is replaced.
            Vector3 angles = LegacyCam.gameObject.transform.rotation.eulerAngles;
            if (LegacyCamFix.Config.HeadRoll.EditedValue)
            {
                LegacyCam.gameObject.transform.rotation =
                    Quaternion.Euler(angles.x, angles.y, interpolatedHeadTilt);
            }
            else
            {
                LegacyCam.gameObject.transform.rotation =
                    Quaternion.Euler(angles.x, angles.y, 0.0f);
            }
        }

        /// <summary>
        /// Set only in OnLateInitializeMelon, before any spawn can occur.
        /// </summary>
        public static bool HasDeprecatedVersion = false;

        private static void warnDeprecated()
        {
            Instance.LoggerInstance.Warning("LegacyCamFixes is meant to replace LegacyCamRollFix. Uninstall LegacyCamRollFix for it to work properly");
        }
    }
}
