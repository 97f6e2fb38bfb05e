/*
 * These xUnit tests load the mod through the stub loader and spawn a player whose headset carries
 * a fade screen. They drive frames by calling the mod's update and then the camera's pre-render
 * hook, and check the camera's Euler angles and the fade screen's scale and layer. xUnit builds a
 * new instance for each test, so the constructor puts the loader list, the mod's flag and scene
 * state, the camera, the slider and deltaTime back to fixed values. Settings are changed through
 * Value so that their change events fire.
 */
using Il2CppRUMBLE.Managers;
using Il2CppRUMBLE.Players;
using Il2CppRUMBLE.Utilities;
using LegacyCamFix;
using LegacyCamFixes;
using MelonLoader;
using UnityEngine;
using Xunit;

// One class, so that the tests sharing the mod's static state run one at a time.
public class ModTests
{
    private readonly RecordingCamera camera = new GameObject().AddComponent<RecordingCamera>();
    private readonly PlayerManager players = new GameObject().AddComponent<PlayerManager>();
    /// <summary>
    /// This is the share of the roll gap one frame should close at deltaTime 1/60 with slider 0.1.
    /// The exponent is -(1/60)/0.1, so the share is about 0.1535.
    /// </summary>
    private readonly float share = 1f - MathF.Exp(-1f / 6f);
    private Core core;

    public ModTests()
    {
        Core.HasDeprecatedVersion = false;
        MelonBase.RegisteredMelons.Clear();
        // An unload on a throwaway Core is the same call that, in the last test, stops setting
        // changes from reaching an earlier fade screen, so no test inherits one from another.
        new Core().OnSceneWasUnloaded(0, "");
        camera.transform.rotation = Quaternion.Euler(10f, 20f, 5f);
        camera.rotationalSlider.value = 0.1f;
        players.LocalPlayer = new Player();
        Time.deltaTime = 1f / 60f;
    }

    private void Load() => core = (Core)MelonBase.Load(typeof(Core).Assembly);

    private GameObject Spawn()
    {
        // The headset spawns rolled 30 degrees, which is the target the rolling tests start from.
        players.SpawnPlayerController(players.LocalPlayer, new Vector3(), Quaternion.Euler(0f, 0f, 30f));
        return players.LocalPlayer.Controller.PlayerVR.headset.Transform.GetComponentInChildren<SimpleScreenFadeInstance>().gameObject;
    }

    private void Head(float roll) => players.LocalPlayer.Controller.PlayerVR.headset.Transform.rotation = Quaternion.Euler(0f, 0f, roll);

    private Vector3 Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            core.OnUpdate();
            camera.BeginFrameRendering();
        }
        return camera.transform.eulerAngles;
    }

    private static void AssertFade(GameObject fadeScreen, bool shown)
    {
        // Shown means scale 1000 on layer 0, and hidden means the spawn's own 0.1692 on the
        // ScreenFade layer.
        Assert.Equal(shown ? 1000f : 0.1692f, fadeScreen.transform.localScale.x, 3);
        Assert.Equal(shown ? 0 : LayerMask.NameToLayer("ScreenFade"), fadeScreen.layer);
    }

    [Fact]
    public void LoadCreatesSettingsAndRegistersThemWithTheMenu()
    {
        // A directory sitting where the settings file belongs must be gone once Load has run.
        Directory.CreateDirectory(Config.ConfigFilePath);
        Load();
        Assert.True(Directory.Exists(Config.UserDataPath));
        Assert.False(Directory.Exists(Config.ConfigFilePath));
        Assert.Equal(Config.ConfigFilePath, Config.Cat_Settings.FilePath);
        Assert.True(Config.HeadRoll.EditedValue && Config.ScreenFade.EditedValue);
        Assert.Same(core, Config.Instance.Melon);
        Assert.Same(Config.Cat_Settings, Config.Instance.Categories.Single());
    }

    [Fact]
    public void CameraRollFollowsTheHeadAndGoesLevelWhenHeadRollIsOff()
    {
        Load();
        Spawn();
        // After 60 frames the 25-degree gap shrinks by e^-10 to about 0.001, so the rounded roll
        // is 30, and pitch and yaw stay 10 and 20.
        var angles = Frames(60);
        Assert.Equal((10f, 20f, 30f), (angles.x, angles.y, MathF.Round(angles.z)));
        Config.HeadRoll.Value = false;
        Assert.Equal(0f, Frames(1).z);
    }

    [Fact]
    public void SpawnShowsTheFadeScreenAndTheSettingHidesItAtOnce()
    {
        Load();
        var fadeScreen = Spawn();
        AssertFade(fadeScreen, true);
        Config.ScreenFade.Value = false;
        AssertFade(fadeScreen, false);
    }

    [Fact]
    public void OlderModMakesItWarnAndStandDown()
    {
        MelonBase.RegisteredMelons.Add(new MelonMod { Info = new MelonInfoAttribute(typeof(MelonMod), "LegacyCamRollFix", "1", "") });
        var output = new StringWriter();
        Console.SetOut(output);
        Load();
        AssertFade(Spawn(), false);
        // With the older mod present, ten frames leave the roll at its starting 5.
        Assert.Equal(5f, Frames(10).z, 3);
        Assert.Contains("Uninstall LegacyCamRollFix", output.ToString());
    }

    [Fact]
    public void SmoothingClosesItsShareTheShortWayAndEasesToLevelWithNoHeadset()
    {
        Load();
        Spawn();
        camera.rotationalSlider.value = 0f;
        // Slider 0 means no easing: the camera takes the head's 30 in one frame.
        Assert.Equal(30f, Frames(1).z, 3);
        Time.deltaTime = 0f;
        Assert.Equal(30f, Frames(1).z, 3);
        Time.deltaTime = 1f / 60f;
        camera.rotationalSlider.value = 0.1f;
        Head(40f);
        // A head roll of 40 leaves a 10-degree gap, so one frame gives about 31.535.
        Assert.Equal(30f + 10f * share, Frames(1).z, 3);
        camera.rotationalSlider.value = 0f;
        Head(350f);
        Frames(1);
        camera.rotationalSlider.value = 0.1f;
        Head(10f);
        // From 350 to 10, the short way is +20 through 360, giving about 353.07 rather than a
        // swing back of 340.
        Assert.Equal(350f + 20f * share, Frames(1).z, 3);
        players.LocalPlayer.Controller = null;
        camera.rotationalSlider.value = 0f;
        // With no controller there is no headset to follow, so the target is level, reached at
        // once at slider 0.
        Assert.Equal(0f, Frames(1).z, 3);
    }

    [Fact]
    public void CameraAndFadeScreenAreLeftAloneOutsideASpawnedScene()
    {
        Load();
        // Before any spawn, the roll stays at the camera's own 5.
        Assert.Equal(5f, Frames(1).z, 3);
        var first = Spawn();
        core.OnSceneWasUnloaded(0, "");
        Config.ScreenFade.Value = false;
        // After the unload, turning ScreenFade off no longer hides the first spawn's screen.
        AssertFade(first, true);
        var second = Spawn();
        Config.ScreenFade.Value = true;
        AssertFade(second, true);
    }
}
