/*
 * Flies the helicopter from the garage through Play scripts and checks the keys, the on-screen
 * buttons and the joystick, the altitude display, and fuel running out and refilling. Positions
 * are compared through ToString, so only the printed digits count.
 */
using UnityEngine;
using Xunit;
using static City;

public class FlightTests
{
    [Fact]
    public void Keys_buttons_and_joystick_fly_the_helicopter_and_the_ground_holds_all_but_the_engine()
    {
        Fly();
        var heli = Heli.transform;
        var parked = Play.Find("ParkedHelicopter(Clone)").transform.position;
        // On the ground, strafe and turn keys must leave the helicopter at its spawn point with no
        // engine force.
        Play.Do("press D+E+A+Q 0.5");
        Assert.Equal(new Vector3(0, 0, 275).ToString(), heli.position.ToString());
        Assert.Equal(0f, Controller.EngineForce);

        TakeOff();
        // After takeoff the rotor speed is expected to equal the engine force exactly.
        Assert.True(Controller.EngineForce > 1000 && Controller.MainRotorController.RotarSpeed == Controller.EngineForce);
        Assert.True(heli.position.y > 2 && heli.position.z > 276);
        Assert.InRange(heli.rotation.eulerAngles.x, 1f, 30f);
        float y = heli.position.y;
        Play.Do("press D 1\npress E 1");
        Assert.True(heli.position.x > 1);
        Assert.InRange(heli.rotation.eulerAngles.y, 5f, 180f);

        // Holding speed-down for 2 s must lower both the height and the force, to below 1300.
        Play.Do("click SpeedDownClick true\nwait 2\nclick SpeedDownClick false");
        Assert.True(heli.position.y < y && Controller.EngineForce < 1300);
        y = heli.position.y;
        Play.Do("click SpeedUpClick true\nwait 1\nclick SpeedUpClick false");
        Assert.True(heli.position.y > y);
        // A joystick pushed fully left for 1 s is expected to roll the body between 10 and 30
        // degrees, while the parked helicopter must not move.
        Play.Do("touch -1 0 1");
        Assert.InRange(heli.rotation.eulerAngles.z, 10f, 30f);
        Assert.Equal(parked.ToString(), Play.Find("ParkedHelicopter(Clone)").transform.position.ToString());
    }

    [Fact]
    public void Altitude_text_and_gauge_show_the_height()
    {
        Fly();
        TakeOff();
        float y = Heli.transform.position.y;
        // The height is read again after one more frame, so it matches what the texts last showed.
        // A height of 35, for example, gives "35.0" and a gauge of 35 / 700 = 0.05.
        Play.Do("wait 0.01");
        y = Heli.transform.position.y;
        Assert.Equal(y.ToString("00.0"), Ui.AltitudeText.text);
        Assert.Equal(y / 700, Ui.AltitudeFillImg.fillAmount, 4);
    }

    [Fact]
    public void Fuel_runs_out_after_120_ticks_refills_and_restarts()
    {
        Fly();
        // Three seconds spent inside the missions panel must not use fuel.
        Play.Do("click OpenMissionsPanel\nwait 3\nclick CloseMissionsPanel");
        Assert.Equal(1f, Ui.fill_Image.fillAmount);
        // After 121 s the bar is empty, but the fuel panel appears a second later, and its second
        // child only after about 5 more seconds, with a beep.
        Play.Do("wait 121");
        Assert.Equal(0f, Ui.fill_Image.fillAmount);
        Assert.False(Ui.fuelEndPanel.activeSelf);
        Play.Do("wait 1");
        Assert.True(Ui.fuelEndPanel.activeSelf);
        Assert.False(Ui.fuelEndPanel.transform.GetChild(1).gameObject.activeSelf);
        Assert.Contains("Sound: Beep", Play.Do("wait 5.05"));
        Assert.True(Ui.fuelEndPanel.transform.GetChild(1).gameObject.activeSelf);
        Play.Do("click OnClickFuelFill\nwait 2");
        Assert.True(Ui.GamePlay.activeSelf);
        // Two seconds after refilling, the bar has started to drop again. If one tick is one
        // second, that is 1 - 2/120 ≈ 0.983.
        Assert.InRange(Ui.fill_Image.fillAmount, 0.98f, 0.99f);
    }

    [Fact]
    public void A_new_flight_refills_the_fuel_icon_with_the_bar()
    {
        Fly();
        // A new flight after 10 s of fuel use must reset both the bar and its icon to full.
        Play.Do("wait 10\nclick Home\nclick GoToGarage\nclick Play 0\nwait 3.1");
        Assert.Equal(1f, Ui.fill_Image.fillAmount);
        Assert.Equal(1f, Ui.FillImgIcon.fillAmount);
    }
}
