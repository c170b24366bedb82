/*
 * Checks the world around the flight: crashes and the respawn, sinking in water, the boundary,
 * tree and building hits, blades and dirt, the missions panel, lights, the follow and garage
 * cameras, per-layer render distances, frozen props, checkpoint events and the ControlPanel
 * helipad. Expected spawn points follow the mission: x 0 by default, 300 for mission 2 and 600 for
 * mission 4, all at z 275.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static City;

public class WorldTests
{
    [Fact]
    public void Crash_throws_out_a_ragdoll_and_resapwn_brings_the_helicopter_back()
    {
        Fly();
        Play.Do("click GoToMission 2\nwait 3.1");
        TakeOff();
        // Flying into a building hides the helicopter, cuts the engine, shows the respawn panel
        // and leaves a ragdoll clone. The ragdoll is expected to be gone one frame after the
        // respawn.
        Assert.Contains("Sound: HeliCrash", Play.Do("enter Building"));
        Assert.False(Heli.activeSelf);
        Assert.True(Ui.RespawnAfterCrash.activeSelf);
        Assert.Equal(0f, Controller.EngineForce);
        Assert.Contains(Engine.Objects, g => g.name == "RagDoll(Clone)");
        Play.Do("click resapwn");
        Assert.True(Heli.activeSelf && Controller.EnableControls);
        Assert.Equal(new Vector3(300, 0, 275).ToString(), Heli.transform.position.ToString());
        Play.Do("wait 0.1");
        Assert.DoesNotContain(Engine.Objects, g => g.name == "RagDoll(Clone)");

        // During mission 3 the same crash must fail the mission, between 1.9 and 2.1 s later.
        StartMission(3);
        Play.Do("enter Building\nwait 1.9");
        Assert.False(Ui.M_failed_Panel.activeSelf);
        Play.Do("wait 0.2");
        Assert.True(Ui.M_failed_Panel.activeSelf);
    }

    [Fact]
    public void Water_sinks_the_helicopter_behind_a_black_screen_and_brings_it_back()
    {
        Fly();
        TakeOff();
        // Entering water raises drag to 10, stops the follow camera and blacks the screen. By 1.1
        // s the drag is back to 1 with the helicopter at spawn, and by 2.6 s the screen clears,
        // control returns and the minimap's second child canvas is on.
        Play.Do("press W 1\nenter Lake");
        var body = Heli.GetComponent<Rigidbody>();
        Assert.Equal(10f, body.drag);
        Assert.False(Camera.main.GetComponent<FollowTargetCamera>().enabled);
        Assert.True(Ui.blackScreen.activeSelf);
        Play.Do("wait 1.1");
        Assert.Equal(1f, body.drag);
        Assert.Equal(new Vector3(0, 0, 275).ToString(), Heli.transform.position.ToString());
        Play.Do("wait 1.5");
        Assert.False(Ui.blackScreen.activeSelf);
        Assert.True(Controller.EnableControls);
        Assert.True(Ui.MiniMap.transform.GetChild(1).GetComponent<Canvas>().enabled);
    }

    [Fact]
    public void Boundary_pushes_back_and_trees_hit_the_rotor()
    {
        Fly();
        TakeOff();
        // Inside the boundary, one second of forward flight must still lose more than 5 in z.
        // After leaving, two seconds of W must raise the z speed by more than 5.
        Play.Do("enter Boundry\npress W 1");
        float z = Heli.transform.position.z;
        Play.Do("press W 1");
        Assert.True(Heli.transform.position.z < z - 5);
        float pushed = Heli.GetComponent<Rigidbody>().velocity.z;
        Play.Do("exit Boundry\npress W 2");
        Assert.True(Heli.GetComponent<Rigidbody>().velocity.z > pushed + 5);

        var hit = Controller.MainRotorController.HitEffect;
        // The rotor's hit effect shows only while inside a tree. A collision with a building,
        // unlike entering it, only plays the small-hit sound.
        Play.Do("enter Tree");
        Assert.True(hit.activeSelf);
        Play.Do("exit Tree");
        Assert.False(hit.activeSelf);
        Assert.Contains("Sound: SmallHit", Play.Do("hit Building"));
    }

    [Fact]
    public void Blades_and_dirt_follow_the_ground()
    {
        Fly();
        var rotor = Controller.MainRotorController;
        // On the ground the solid blades and dirt show. In the air the blurred blades replace
        // both.
        Assert.True(rotor.MainBlades.activeSelf && Controller.DirtParticle.activeSelf);
        TakeOff();
        Assert.True(rotor.BlurBlades.activeSelf);
        Assert.False(rotor.MainBlades.activeSelf || Controller.DirtParticle.activeSelf);
    }

    [Fact]
    public void Missions_panel_moves_the_helicopter_behind_the_chosen_marker()
    {
        Fly();
        Play.Do("click OpenMissionsPanel");
        Assert.True(Ui.Missions_Panel.activeSelf);
        Assert.False(Ui.GamePlay.activeSelf);
        // At 2.9 s the loading panel still covers the move, though the helicopter already sits at
        // x 600. By 3.1 s gameplay is back.
        Play.Do("click GoToMission 4\nwait 2.9");
        Assert.True(Ui.LoadingPanel.activeSelf);
        Assert.Equal(new Vector3(600, 0, 275).ToString(), Heli.transform.position.ToString());
        Play.Do("wait 0.2");
        Assert.False(Ui.LoadingPanel.activeSelf || Ui.Missions_Panel.activeSelf);
        Assert.True(Ui.GamePlay.activeSelf);
    }

    [Fact]
    public void Blinker_switches_the_lights_and_ResetCar_only_clicks()
    {
        Fly();
        Play.Do("click Blinker");
        Assert.False(Controller.Blinker.activeSelf || Ui.LightOn.activeSelf);
        Play.Do("click Blinker");
        Assert.True(Controller.Blinker.activeSelf && Ui.LightOn.activeSelf);
        // The second printed line of a ResetCar click must be the click sound.
        Assert.Equal("Sound: btn_click", Play.Do("click ResetCar").Split('\n')[1].Trim());
    }

    [Fact]
    public void Follow_camera_takes_the_helicopters_place_and_heading_but_not_its_tilt()
    {
        Fly();
        TakeOff();
        // After turning and flying, the camera must sit within 1 of the helicopter, match its yaw
        // to the nearest degree and stay level in pitch and roll.
        Play.Do("press E+W 2\nwait 3");
        var camera = Camera.main.transform;
        Assert.True(Vector3.Distance(camera.position, Heli.transform.position) < 1);
        Assert.Equal(Heli.transform.rotation.eulerAngles.y, camera.rotation.eulerAngles.y, 0);
        Assert.Equal(0f, camera.rotation.eulerAngles.x, 2);
        Assert.Equal(0f, camera.rotation.eulerAngles.z, 2);
    }

    [Fact]
    public void Garage_camera_turns_to_the_car_smoothly_or_at_once()
    {
        Play.Open(Scenes.Garage);
        var look = Play.Get<LookAtTargetController>();
        // With the rotation reset, one smoothed frame of 0.02 s must pitch the camera by 0.5–10
        // degrees. With smoothing off, it must face the world origin at once, which is the
        // direction of -position.
        look.transform.rotation = Quaternion.identity;
        Play.Do("wait 0.02");
        float pitch = look.transform.rotation.eulerAngles.x;
        Assert.InRange(pitch, 0.5f, 10f);
        look.smooth = false;
        Play.Do("wait 0.02");
        Assert.Equal(Quaternion.LookRotation(-look.transform.position).eulerAngles.x, look.transform.rotation.eulerAngles.x, 2);
    }

    [Fact]
    public void Render_distance_is_set_per_layer_or_reported_without_a_camera()
    {
        Open();
        // Layer 4 (Water) is expected at 300 on the city camera, while the Default layer is left
        // at 0.
        Assert.Equal(300f, Camera.main.layerCullDistances[LayerMask.NameToLayer("Water")]);
        Assert.Equal(0f, Camera.main.layerCullDistances[0]);
        var camera = new GameObject("Camera2");
        // The object stays inactive while the component and its list are added, then is activated,
        // so the expected 200 comes from the filled list. The misspelled "Watr" gives layer -1 and
        // must be skipped without throwing.
        camera.SetActive(false);
        camera.AddComponent<Camera>();
        var limit = camera.AddComponent<LimitRenderDistance>();
        limit.RenderLimitData.Add(new LayerRenderLimitData { LayerName = "Watr" });
        limit.RenderLimitData.Add(new LayerRenderLimitData { LayerName = "Water" });
        camera.SetActive(true);
        Assert.Equal(200f, camera.GetComponent<Camera>().layerCullDistances[LayerMask.NameToLayer("Water")]);
        var writer = new System.IO.StringWriter();
        System.Console.SetOut(writer);
        // Without a camera the error line names the object through LogError's context.
        new GameObject("NoCamera").AddComponent<LimitRenderDistance>();
        Assert.Contains("Error: LimitRenderDistance was not attached to a camera! (NoCamera)", writer.ToString());
    }

    [Fact]
    public void Props_stay_frozen_until_hit_and_return_when_switched_back_on()
    {
        Fly();
        var prop = Play.Find("Prop1");
        // Props start with their renderers off, and a hit then reports no contact. Once shown and
        // hit, the prop falls to y 0. Switching it off and on puts it back at y 2, frozen again.
        Assert.False(prop.GetComponent<Renderer>().enabled);
        Assert.Contains("No contact", Play.Do("hit Prop1"));
        Play.Do("click Props.ShowAllPhysicalObjects\nhit Prop1\nwait 1");
        Assert.Equal(0f, prop.transform.position.y);
        Play.Do("click Prop1.SetActive false\nclick Prop1.SetActive true\nwait 1");
        Assert.Equal(2f, prop.transform.position.y);
        Assert.Equal(RigidbodyConstraints.FreezeAll, prop.GetComponent<Rigidbody>().constraints);
        Play.Do("click Props.HideAllPhysicalObjects");
        Assert.True(Play.Get<UnfreezeManager>().UnfreezeRigidbodies.All(p => !p.GetComponent<Renderer>().enabled));
    }

    [Fact]
    public void Checkpoint_logs_and_raises_its_event()
    {
        Fly();
        StartMission(1);
        bool raised = false;
        // The handler is added after the mission starts, so the same entry must both log and raise
        // the event.
        Play.Find("CheckPoint1").GetComponent<Checkpoint>().CheckpointActivated += () => raised = true;
        Assert.Contains("Log: Activate", Play.Do("enter CheckPoint1"));
        Assert.True(raised);
    }

    [Fact]
    public void ControlPanel_parks_its_helicopter_at_the_helipad_and_brings_it_back()
    {
        Open();
        Play.Do("wait 0.1");
        var panel = Play.Get<ControlPanel>();
        // The ControlPanel's helicopter waits at (-100, 0, -100). Its click handlers set and clear
        // the key flags, and resapwn must reactivate it and move it back there from anywhere.
        Assert.Equal(new Vector3(-100, 0, -100).ToString(), panel.Player.transform.position.ToString());
        Play.Do("click ControlPanel.SpeedUpClick true\nclick ControlPanel.RightTurnClick true");
        Assert.True(panel.speedUpkey && panel.RightTurnKey);
        Play.Do("click ControlPanel.SpeedUpClick false");
        Assert.False(panel.speedUpkey);
        panel.Player.transform.position = new Vector3(5, 0, 5);
        Play.Do("click ParkedHelicopter(Clone).SetActive false\nclick ControlPanel.resapwn");
        Assert.True(panel.Player.activeSelf);
        Assert.Equal(new Vector3(-100, 0, -100).ToString(), panel.Player.transform.position.ToString());
    }
}
