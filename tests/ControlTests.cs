/*
 * Drives two components in a blank scene one frame at a time: ControlPanel turning held keys and
 * the joystick into PressedKeyCode events, and the rotor's spin and blade swap. Tests run one at a
 * time because the engine state, the prefs path variable and the console are all shared statics.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ControlTests
{
    /// <summary>
    /// The prefs path points at a new temp file, and the loaded scene builds nothing, so only the
    /// objects a test creates take part.
    /// </summary>
    static void EmptyScene()
    {
        System.Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.GetTempFileName());
        SceneManager.Register("Empty", () => { });
        SceneManager.LoadScene("Empty");
    }

    [Fact]
    public void ControlPanel_hands_held_keys_and_joystick_as_pressed_key_codes()
    {
        EmptyScene();
        var panel = new GameObject("ControlPanel").AddComponent<ControlPanel>();
        panel.STC = new GameObject("Joystick").AddComponent<SimpleTouchController>();
        panel.PlayerPrefabs = new[] { Engine.Asset(new GameObject("Helicopter")) };
        panel.playerpositiontocreate = panel.transform;
        PressedKeyCode[] pressed = null;
        panel.KeyPressed += keys => pressed = keys;

        // The expected array fixes the event order: speed up, speed down, forward, turn left,
        // whatever order the keys sit in the set.
        Engine.Keys.UnionWith(new[] { KeyCode.Space, KeyCode.C, KeyCode.W, KeyCode.Q });
        Engine.Frame(0.02f);
        Assert.Equal(new[] { PressedKeyCode.SpeedUpPressed, PressedKeyCode.SpeedDownPressed, PressedKeyCode.ForwardPressed, PressedKeyCode.TurnLeftPressed }, pressed);

        Engine.Keys.Clear();
        // A positive x on the joystick reads as right, and a negative y reads as back.
        panel.STC.GetTouchPosition = new Vector2(0.5f, -0.5f);
        Engine.Frame(0.02f);
        Assert.Equal(new[] { PressedKeyCode.RightPressed, PressedKeyCode.BackPressed }, pressed);

        // A centred joystick still raises the event with an empty array, since Assert.Empty would
        // fail on null.
        panel.STC.GetTouchPosition = Vector2.zero;
        Engine.Frame(0.02f);
        Assert.Empty(pressed);
    }

    [Fact]
    public void Rotor_turns_by_its_speed_and_swaps_its_blades()
    {
        EmptyScene();
        var rotor = new GameObject("MainRotor").AddComponent<HeliRotorController>();
        rotor.MainBlades = new GameObject("Blades");
        rotor.BlurBlades = new GameObject("Blur");
        // 30 frames of 1/60 s make 0.5 s, and 0.5 s at 90 degrees per second gives the 45 degrees
        // checked below.
        rotor.RotarSpeed = 90;
        for (int i = 0; i < 30; i++) Engine.Frame(1f / 60);
        Assert.Equal(45f, rotor.transform.localEulerAngles.y, 1);

        rotor.BlurBladesShow();
        Assert.False(rotor.MainBlades.activeSelf);
        Assert.True(rotor.BlurBlades.activeSelf);
        rotor.MainBladesShow();
        Assert.True(rotor.MainBlades.activeSelf);
        Assert.False(rotor.BlurBlades.activeSelf);
    }
}
