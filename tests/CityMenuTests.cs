/*
 * Checks the city scene's menus as a player drives them through Play scripts: the main menu at
 * start, garage locks tied to saved cash, spawning and replacing the helicopter, Home, pause and
 * Escape, the saved sound setting, the rate popup and the ad reward. Open always starts from a
 * fresh prefs file, so a value written with PlayerPrefs before a script is what the game reads
 * next.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static City;

public class CityMenuTests
{
    [Fact]
    public void City_opens_on_the_main_menu_with_cash_sound_and_ads()
    {
        Open();
        // This is saved after the scene loads but before the first frame runs, so the 0 is what
        // the menu finds, and SoundOn is then expected to be off.
        PlayerPrefs.SetInt("AudioVolume", 0);
        string output = Play.Do("wait 0.1");
        Assert.True(Ui.MainMenuPanel.activeSelf);
        Assert.False(Ui.GamePlay.activeSelf);
        Assert.Equal("100 $", Ui.TotalCash.text);
        Assert.False(Ui.SoundOn.activeSelf);
        Assert.Contains("Ad: Banner shown at Top", output);
        Assert.Contains("Ad: interstitial loaded", output);
    }

    [Fact]
    public void Garage_locks_follow_the_cash_and_keep_earlier_unlocks()
    {
        Open();
        Play.Do("wait 0.1\nclick GoToGarage");
        Assert.True(Ui.RateToUnlockBtn.activeSelf);
        Assert.True(Ui.Locks[1].activeSelf);
        Assert.False(Ui.Locks[0].activeSelf);
        Assert.Equal("100 $", Ui.TotalCashIncarSelection.text);

        // With PlayerUnlock 1 and 1200 in DriftCount, the second lock opens, the third stays shut
        // and the rate button hides. The saved PlayerUnlock must not be lowered.
        PlayerPrefs.SetInt("PlayerUnlock", 1);
        PlayerPrefs.SetInt("DriftCount", 1200);
        Play.Do("click GoToGarage");
        Assert.Equal(1, PlayerPrefs.GetInt("PlayerUnlock", 0));
        Assert.False(Ui.Locks[1].activeSelf);
        Assert.True(Ui.Locks[2].activeSelf);
        Assert.False(Ui.RateToUnlockBtn.activeSelf);

        // 3200 opens the third lock too, and the garage cash text shows DriftCount rather than the
        // 100 shown at start.
        PlayerPrefs.SetInt("DriftCount", 3200);
        Play.Do("click GoToGarage");
        Assert.False(Ui.Locks[2].activeSelf);
        Assert.Equal("3200 $", Ui.TotalCashIncarSelection.text);
    }

    [Fact]
    public void Play_makes_the_chosen_helicopter_behind_the_last_marker_and_a_second_replaces_it()
    {
        Open();
        // A saved last mission of 2 places the helicopter at x 300. The flying tests use the
        // default 0 and expect x 0.
        PlayerPrefs.SetInt("LastMissionplayed", 2);
        Play.Do("wait 0.1\nclick GoToGarage\nclick Play 2");
        // Play on slot 2 is expected to start no loading, while slot 1 prints an Open URL line and
        // shows the loading panel.
        Assert.False(Ui.LoadingPanel.activeSelf);
        Assert.Contains("Open URL:", Play.Do("click Play 1"));
        Assert.True(Ui.LoadingPanel.activeSelf);
        Play.Do("wait 3.1");
        Assert.Equal("Helicopter2(Clone)", Heli.name);
        // Vectors are compared through ToString, so only the printed digits have to match, not
        // every float bit.
        Assert.Equal(new Vector3(300, 0, 275).ToString(), Heli.transform.position.ToString());
        Assert.Equal(0f, Heli.transform.rotation.eulerAngles.y, 2);
        Assert.True(Ui.GamePlay.activeSelf && Ui.MissionsBtn.activeSelf && Ui.LightOn.activeSelf && Controller.Blinker.activeSelf);
        Assert.True(Ui.M_Assign_obj.All(m => m.activeSelf));

        // Flying, then choosing slot 0 from the garage, must leave exactly one helicopter object,
        // and the new one must answer the turn key.
        Play.Do("press Space 0.2\npress W 1\nclick GoToGarage\nclick Play 0\nwait 3.1");
        Assert.Single(Engine.Objects, g => g.name.StartsWith("Helicopter"));
        Play.Do("press Space 0.2\npress W 2\npress E 1");
        Assert.InRange(Heli.transform.rotation.eulerAngles.y, 5f, 180f);
    }

    [Fact]
    public void Home_clears_the_mission_from_any_state()
    {
        Fly();
        StartMission(1);
        // Home is pressed while paused. It must also put back the time scale that pause set to 0,
        // clear the static mission flag and hide the counter.
        Play.Do("click Pause_Resume\nclick Home");
        Assert.True(Ui.MainMenuPanel.activeSelf);
        Assert.False(Ui.GamePlay.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(canvas_handler.mission_continue);
        Assert.False(Ui.Counter.activeSelf);
        // The mission clone is expected to be gone only after one more frame, so this check
        // follows a wait.
        Play.Do("wait 0.1");
        Assert.DoesNotContain(Engine.Objects, g => g.name == "Mission1(Clone)");
    }

    [Fact]
    public void Pause_mutes_and_Escape_closes_the_top_panel_before_the_quit_prompt()
    {
        Fly();
        // Pause sets both the time scale and the listener volume to 0, and Escape undoes both.
        Play.Do("click Pause_Resume");
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(0f, AudioListener.volume);
        Play.Do("press Escape");
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(1f, AudioListener.volume);

        // Escape closes only the topmost panel each time: first the video ad lying over the
        // missions panel, then the missions panel. Only then does it open the quit prompt, which
        // pauses time again.
        Play.Do("click OpenMissionsPanel\nclick VideoAdStatus true\npress Escape");
        Assert.False(Ui.VideoAdPanel.activeSelf);
        Assert.True(Ui.Missions_Panel.activeSelf);
        Play.Do("press Escape");
        Assert.False(Ui.Missions_Panel.activeSelf);
        Assert.False(Ui.Quit_Panel.activeSelf);
        Play.Do("press Escape");
        Assert.True(Ui.Quit_Panel.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        Assert.False(Runner.Run("click Quit_Yes"));
    }

    [Fact]
    public void Sound_setting_is_saved_across_starts()
    {
        Open();
        Play.Do("wait 0.1\nclick SoundSetting");
        Assert.Equal(0f, AudioListener.volume);
        // Reopening with freshPrefs false keeps the same prefs file, so the mute chosen in the
        // first run is read back.
        Play.Open(Scenes.City, freshPrefs: false);
        Play.Do("wait 0.1");
        Assert.False(Ui.SoundOn.activeSelf);
        Play.Do("click SoundSetting");
        Assert.True(Ui.SoundOn.activeSelf);
        Assert.Equal(1f, AudioListener.volume);
    }

    [Fact]
    public void Rate_popup_shows_after_the_fourth_win_until_closed_or_rated()
    {
        Fly();
        // With 3 wins saved, the first win here leaves the popup shut and the second opens it.
        // Closing the popup resets the saved count to 0, and RateUs sets Stop Popup.
        PlayerPrefs.SetInt("Game Won", 3);
        StartMission(1);
        Play.Do("enter EndPoint\nwait 2.1\nclick Continue");
        Assert.False(Ui.Rate_us_popup_panel.activeSelf);
        StartMission(2);
        Play.Do("enter EndPoint\nwait 2.1");
        Assert.True(Ui.Rate_us_popup_panel.activeSelf);
        Play.Do("click close_Rate_us_popup");
        Assert.Equal(0, PlayerPrefs.GetInt("Game Won", -1));
        Assert.Contains("Open URL: https://play.google.com/store/apps/developer?id=Sample+Studio", Play.Do("click MoreGames"));
        Assert.Contains("Open URL: https://play.google.com/store/apps/details?id=com.samplestudio.CityHelicopterFlight", Play.Do("click RateUs"));
        Assert.Equal(1, PlayerPrefs.GetInt("Stop Popup", 0));
    }

    [Fact]
    public void Video_ad_reward_adds_500_to_both_cash_texts()
    {
        Open();
        // The 100 starting cash plus the 500 reward gives 600 on both the menu and the garage
        // texts, and the ad panel closes.
        Play.Do("wait 0.1\nclick VideoAdStatus true\nclick CashAfterVideoAd");
        Assert.Equal("600 $", Ui.TotalCash.text);
        Assert.Equal("600 $", Ui.TotalCashIncarSelection.text);
        Assert.False(Ui.VideoAdPanel.activeSelf);
    }
}
