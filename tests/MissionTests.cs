/*
 * Plays missions from the city through Play scripts: markers assigning a mission, Go and Abort,
 * checkpoints, the chase distance, combat, the rope and its cargo, the water spray, and the end
 * point paying out. Each test flies from fresh prefs, and several run two missions in a row to
 * check that the first leaves nothing behind.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static City;

public class MissionTests
{
    /// <summary>
    /// The first object named AiHelicopter, found anew on every read.
    /// </summary>
    static GameObject Ai => Play.Find("AiHelicopter");

    [Fact]
    public void Marker_assigns_its_mission_once_and_Go_or_Abort_follow()
    {
        Fly();
        TakeOff();
        // Entering marker 3 in the air plays the assign sound and cuts the engine. A second entry
        // must not play the sound again.
        Assert.Contains("Sound: Massign", Play.Do("enter 3"));
        Assert.Equal(0f, Controller.EngineForce);
        Assert.DoesNotContain("Massign", Play.Do("enter 3\nwait 2.1"));
        Assert.True(Ui.mission_Assign_panel.activeSelf);
        // The panel shows "3" and uses description index 2. Its Go button, child 0, appears only
        // after about 8 s. Marker 3 saves 2 as the last mission.
        Assert.Equal("3", Ui.mission_no_text.text);
        Assert.Equal(Ui.Mission_description_string[2], Ui.Mission_des_text.text);
        Assert.False(Ui.mission_Assign_panel.transform.GetChild(0).gameObject.activeSelf);
        Play.Do("wait 6");
        Assert.True(Ui.mission_Assign_panel.transform.GetChild(0).gameObject.activeSelf);
        Assert.Equal(2, PlayerPrefs.GetInt("LastMissionplayed", 0));

        // Abort returns control. Starting mission 8 with Go hides every marker, spawns
        // Mission8(Clone) and sets the static mission flag.
        Play.Do("click Abort");
        Assert.True(Ui.GamePlay.activeSelf && Controller.EnableControls);
        Assert.Contains("Massign", StartMission(8));
        Assert.True(Ui.M_Assign_obj.All(m => !m.activeSelf));
        Assert.Contains(Engine.Objects, g => g.name == "Mission8(Clone)");
        Assert.True(Controller.EnableControls && canvas_handler.mission_continue);
    }

    [Fact]
    public void Checkpoints_count_once_each_with_a_beep()
    {
        Fly();
        StartMission(1);
        Assert.Equal("CheckPoint:", Ui.Counter.transform.GetChild(0).GetComponent<UnityEngine.UI.Text>().text);
        // Entering CheckPoint1 twice counts once. Splitting on the sound line and subtracting one
        // counts the beeps, which must be 2.
        string output = Play.Do("enter CheckPoint1\nenter CheckPoint1\nenter CheckPoint2");
        Assert.Equal(2, output.Split("Sound: Beep").Length - 1);
        Assert.Equal("2", Ui.Counter.transform.GetChild(1).GetComponent<UnityEngine.UI.Text>().text);
    }

    [Fact]
    public void Chase_shows_the_distance_and_fails_once_beyond_200()
    {
        Fly();
        // The distance text uses the "00" format of the current distance to the AI helicopter.
        Play.Do("click GoToMission 1\nwait 3.1");
        StartMission(2);
        var distance = Ui.Counter.transform.GetChild(1).GetComponent<UnityEngine.UI.Text>();
        Assert.Equal(Vector3.Distance(Heli.transform.position, Ai.transform.position).ToString("00"), distance.text);
        // AiStart sets the AI moving. The mission must still stand 10 s later and fail by 22 s,
        // once the gap passes 200.
        Play.Do("enter AiStart\nwait 10");
        Assert.True(Ai.GetComponent<SWS.splineMove>().moving);
        Assert.False(Ui.M_failed_Panel.activeSelf);
        Play.Do("wait 12");
        Assert.True(Ui.M_failed_Panel.activeSelf);
        Play.Do("click Continue\nwait 1");
        Assert.False(Ui.M_failed_Panel.activeSelf);
    }

    [Fact]
    public void A_combat_mission_after_a_completed_chase_does_not_fail_on_the_chase_distance()
    {
        Fly();
        // A completed chase must not leave its distance check running, so starting combat mission
        // 10 straight after must not fail.
        StartMission(2);
        Play.Do("enter EndPoint\nwait 2.1\nclick Continue\nwait 1");
        StartMission(10);
        Assert.False(Ui.M_failed_Panel.activeSelf);
        Assert.True(Ui.FireBtn.activeSelf && Ui.HealthCounter.activeSelf);
    }

    [Fact]
    public void Combat_missiles_fly_only_airborne_and_the_damaged_enemy_falls()
    {
        Fly();
        StartMission(10);
        Assert.True(Ui.FireBtn.activeSelf && Ui.HealthCounter.activeSelf);
        // A missile fired on the ground is not spawned. Once airborne it appears at MissileSpot.
        Play.Do("click ShootMissile");
        Assert.DoesNotContain(Engine.Objects, g => g.name == "Missile(Clone)");
        TakeOff();
        Play.Do("click ShootMissile");
        Assert.Equal(Controller.MissileSpot.position.ToString(), Play.Find("Missile(Clone)").transform.position.ToString());

        // The first two hits add to 0.7 and show the AI's child 2. The next two bring the total to
        // 1.05, after which the body drops with a drag of 4, and the mission completes between 1.9
        // and 2.1 s.
        Play.Do("click HealthDamageProcess 0.5\nclick HealthDamageProcess 0.2");
        Assert.True(Ai.transform.GetChild(2).gameObject.activeSelf);
        Play.Do("click HealthDamageProcess 0.25\nclick HealthDamageProcess 0.1");
        var body = Ai.GetComponent<Rigidbody>();
        Assert.False(body.isKinematic);
        Assert.Equal(4f, body.drag);
        Play.Do("wait 1.9");
        Assert.False(Ui.M_complete_Panel.activeSelf);
        Play.Do("wait 0.2");
        Assert.True(Ui.M_complete_Panel.activeSelf);
        Assert.True(Ai.transform.position.y < 20);
    }

    [Fact]
    public void Rope_hangs_then_swings_back_and_drops_its_cargo()
    {
        Fly();
        StartMission(6);
        // The rope starts as a child of the helicopter, hanging at 90 degrees on x, and swings
        // back to 0 after takeoff plus 13.5 s.
        var rope = Play.Find("Rope(Clone)").transform;
        Assert.Equal(Heli.transform, rope.parent);
        Assert.Equal(90f, rope.localRotation.eulerAngles.x, 1);
        TakeOff();
        Play.Do("wait 13.5");
        Assert.Equal(0f, rope.localRotation.eulerAngles.x, 1);
        // The drop button shows only inside the drop point. Dropping unparents the cargo, which
        // falls more than 0.5 within 0.5 s.
        Play.Do("enter DropPoint");
        Assert.True(Ui.DropBtn.activeSelf);
        var cargo = Play.Find("Cargo").transform;
        float y = cargo.position.y;
        Play.Do("click DropObject\nwait 0.5");
        Assert.Null(cargo.parent);
        Assert.True(cargo.position.y < y - 0.5f);
        Assert.False(Ui.DropBtn.activeSelf);
    }

    [Fact]
    public void A_rope_started_soon_after_another_hangs_its_own_15_seconds()
    {
        Fly();
        StartMission(6);
        Play.Do("enter EndPoint\nwait 2.1\nclick Continue");
        StartMission(7);
        // Six seconds into the second rope mission its rope must still hang at 90, so the first
        // rope's timer cannot swing it back early.
        Play.Do("wait 6");
        Assert.Equal(90f, Play.Find("Rope(Clone)").transform.localRotation.eulerAngles.x, 1);
    }

    [Fact]
    public void Fire_mission_shows_the_water_and_sprays_it()
    {
        Fly();
        StartMission(11);
        Assert.True(Controller.Water.activeSelf && Ui.WaterBtn.activeSelf);
        var spray = Controller.Water.transform.GetChild(0).GetComponent<ParticleSystem>();
        // Spraying sets the emission rate of the water's first child to 1000, and stopping sets it
        // to 0.
        Play.Do("click StartSprayWater");
        Assert.Equal(1000f, spray.emission.rateOverTime);
        Play.Do("click StopSprayWater");
        Assert.Equal(0f, spray.emission.rateOverTime);
    }

    [Fact]
    public void EndPoint_completes_pays_600_and_saves_the_next_mission()
    {
        Fly();
        StartMission(15);
        TakeOff();
        // Mission 15's end point plays the completion sound and cuts the engine. Two seconds later
        // it shows "You won 600", giving 100 + 600 = 700 cash, and saves 0 as the next mission.
        Assert.Contains("Sound: Mcom", Play.Do("enter EndPoint"));
        Assert.Equal(0f, Controller.EngineForce);
        Play.Do("wait 2.1");
        Assert.True(Ui.M_complete_Panel.activeSelf);
        Assert.Equal("You won 600", Ui.cash_on_MC.text);
        Assert.Equal("700 $", Ui.TotalCash.text);
        Assert.Equal(0, PlayerPrefs.GetInt("LastMissionplayed", -1));
        Play.Do("click Restart_Mission");
        Assert.True(Controller.EnableControls && Ui.MissionsBtn.activeSelf && Ui.GamePlay.activeSelf);

        // Mission 8's end point is expected to play no completion sound and leave the engine
        // running, yet 8 is saved as the last mission.
        StartMission(8);
        TakeOff();
        Assert.DoesNotContain("Mcom", Play.Do("enter EndPoint"));
        Assert.True(Controller.EngineForce > 0);
        Play.Do("wait 2.1");
        Assert.Equal(8, PlayerPrefs.GetInt("LastMissionplayed", -1));
    }
}
