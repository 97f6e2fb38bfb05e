// The start: does the host's part and prints what the mod does to the camera and the fade screen.
using Il2CppRUMBLE.Managers;
using Il2CppRUMBLE.Players;
using Il2CppRUMBLE.Utilities;
using LegacyCamFix;
using LegacyCamFixes;
using MelonLoader;
using UnityEngine;

// With --old-mod, a mod named LegacyCamRollFix is registered before the load. The tests use this
// same setup and expect a warning, a camera roll that stays put and a fade screen left as spawned.
if (args.Contains("--old-mod"))
    MelonBase.RegisteredMelons.Add(new MelonMod { Info = new MelonInfoAttribute(typeof(MelonMod), "LegacyCamRollFix", "1", "") });
// Load runs ahead of the spawn and the frames, as it does in the tests, because it creates the
// settings and applies the Harmony patches that those steps pass through.
var core = (Core)MelonBase.Load(typeof(Core).Assembly);
Console.WriteLine($"Settings file {Config.Cat_Settings.FilePath}: HeadRoll {Config.HeadRoll.EditedValue}, ScreenFade {Config.ScreenFade.EditedValue}");

var camera = new GameObject().AddComponent<RecordingCamera>();
camera.transform.rotation = Quaternion.Euler(10f, 20f, 5f);
// With deltaTime 1/60, this slider value makes each frame close about 15% of the roll gap. From
// roll 5 toward 30, frame 10 prints about 25.28 and frame 30 about 29.83.
camera.rotationalSlider.value = 0.1f;
var players = new GameObject().AddComponent<PlayerManager>();
players.LocalPlayer = new Player();
players.SpawnPlayerController(players.LocalPlayer, new Vector3(), Quaternion.Euler(0f, 0f, 0f));
var headset = players.LocalPlayer.Controller.PlayerVR.headset.Transform;
var fadeScreen = headset.GetComponentInChildren<SimpleScreenFadeInstance>().gameObject;
void PrintFade(string when) => Console.WriteLine($"{when}: fade screen scale {fadeScreen.transform.localScale.x}, layer {fadeScreen.layer}");
void Frame(string when)
{
    core.OnUpdate();
    camera.BeginFrameRendering();
    var angles = camera.transform.eulerAngles;
    if (when != null)
        Console.WriteLine($"{when}: camera pitch {angles.x}, yaw {angles.y}, roll {angles.z:0.##}");
}
PrintFade("After the spawn");

Time.deltaTime = 1f / 60f;
var rolls = args.Where(a => a != "--old-mod").ToArray();
// The default 350 comes after 30, so the roll goes the short way, down through 0, rather than
// turning 320 degrees.
foreach (var roll in rolls.Length > 0 ? rolls : new[] { "30", "350" })
{
    headset.rotation = Quaternion.Euler(0f, 0f, float.Parse(roll));
    for (int frame = 1; frame <= 30; frame++)
        Frame(frame % 10 == 0 ? $"Head roll {roll}, frame {frame}" : null);
}

// The tests expect the next frame to be level (roll 0), with no easing.
Config.HeadRoll.Value = false;
Frame("HeadRoll off, next frame");
Config.ScreenFade.Value = false;
PrintFade("ScreenFade off");
core.OnSceneWasUnloaded(0, "Gym");
Config.ScreenFade.Value = true;
PrintFade("Scene unloaded, then ScreenFade on (left untouched)");
