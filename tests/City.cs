/*
 * Shortcuts shared by the city tests: the scene's canvas_handler, the current helicopter and its
 * controller, and Play scripts that open the city, go through the garage to fly a slot, start the
 * mission at a marker and take off with Space then W.
 */
using UnityEngine;

/// <summary>The city opened directly, and a helicopter flown from its garage.</summary>
static class City
{
    public static canvas_handler Ui => canvas_handler.instance;

    public static GameObject Heli => Runner.Helicopter();

    public static HelicopterController Controller => Heli.GetComponent<HelicopterController>();

    public static void Open() => Play.Open(Scenes.City);

    public static string Fly(int slot = 0)
    {
        Open();
        return Play.Do("wait 0.1\nclick GoToGarage\nclick Play " + slot + "\nwait 3.1");
    }

    public static string StartMission(int marker) => Play.Do("enter " + marker + "\nwait 8.1\nclick Go\nwait 1.1");

    public static string TakeOff() => Play.Do("press Space 0.2\npress W 1.5");
}
