/*
 * Drives the garage scene's main menu: the intro, browsing the eight cars with wrap-around, buying
 * with the saved GameScore, saving the choice, rating to unlock, the quit dialog, the interstitial
 * before the city loads, and the menu camera. OpenMenu waits past the intro, so those tests start
 * on the menu with 100000 cash from fresh prefs.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GarageTests
{
    /// <summary>
    /// The first MainMenu_handler found in the scene.
    /// </summary>
    static MainMenu_handler Menu => Play.Get<MainMenu_handler>();

    static void OpenMenu()
    {
        Play.Open(Scenes.Garage);
        Play.Do("wait 8.7");
    }

    [Fact]
    public void Intro_shows_for_8_6_seconds_then_the_menu_with_the_cash()
    {
        Play.Open(Scenes.Garage);
        // The menu is expected to appear somewhere between 8.5 and 8.7 s.
        Play.Do("wait 8.5");
        Assert.True(Menu.startpanel.activeSelf);
        Assert.False(Menu.MainMenu_Panel.activeSelf);
        Play.Do("wait 0.2");
        Assert.False(Menu.startpanel.activeSelf);
        Assert.True(Menu.MainMenu_Panel.activeSelf);
        Assert.Equal("100000 $", Menu.Cash_text.text);
    }

    [Fact]
    public void Next_and_Previous_wrap_and_the_price_and_buttons_follow()
    {
        OpenMenu();
        // Going Previous from the first car wraps to cars[7]. After that, Next visits cars 0, 1
        // and 2, and buyCar3 makes the third car, index 2, show Owned.
        PlayerPrefs.SetInt("buyCar3", 1);
        Play.Do("click Previous");
        Assert.True(Menu.cars[7].activeSelf);
        Assert.Equal("Price: 4500", Menu.Price_text.text);
        Assert.True(Menu.buy_button.activeSelf);
        Play.Do("click Next");
        Assert.True(Menu.cars[0].activeSelf);
        Assert.False(Menu.cars[7].activeSelf);
        Assert.Equal("free", Menu.Price_text.text);
        Assert.True(Menu.car_select_button.activeSelf);
        Play.Do("click Next");
        Assert.Equal("Price: 1000", Menu.Price_text.text);
        Assert.True(Menu.rate_to_unlock.activeSelf);
        Play.Do("click Next");
        Assert.Equal("Owned", Menu.Price_text.text);
        Assert.False(Menu.buy_button.activeSelf);
        Assert.False(Menu.rate_to_unlock.activeSelf);
    }

    [Fact]
    public void Purchase_takes_the_price_or_warns_when_cash_is_short()
    {
        OpenMenu();
        // The second car costs 1000: 100000 - 1000 = 99000, and buyCar2 is set.
        Play.Do("click Next\nclick Purchase_vehical");
        Assert.Equal(99000, PlayerPrefs.GetInt("GameScore", 0));
        Assert.Equal(1, PlayerPrefs.GetInt("buyCar2", 0));
        Assert.Equal("99000 $", Menu.Cash_text.text);

        // With 1200 cash the third car is not bought. Cash and buyCar3 stay unchanged, and the
        // warning hides again within about 1.5 s.
        PlayerPrefs.SetInt("GameScore", 1200);
        Play.Do("click Next\nclick Purchase_vehical");
        Assert.Equal(1200, PlayerPrefs.GetInt("GameScore", 0));
        Assert.Equal(0, PlayerPrefs.GetInt("buyCar3", 0));
        Assert.True(Menu.not_enough_cash.activeSelf);
        Play.Do("wait 1.55");
        Assert.False(Menu.not_enough_cash.activeSelf);
    }

    [Fact]
    public void Selected_car_is_saved_and_the_garage_opens_on_it()
    {
        OpenMenu();
        // The "selected" text shows for about 1 s. Reopening with the same prefs must show Car2
        // and hide Car1.
        Play.Do("click Next\nclick Purchase_vehical\nclick Select_vehicle");
        Assert.True(Menu.Selected_text.activeSelf);
        Play.Do("wait 1.05");
        Assert.False(Menu.Selected_text.activeSelf);
        Play.Open(Scenes.Garage, freshPrefs: false);
        Assert.True(Play.Find("Car2").activeSelf);
        Assert.False(Play.Find("Car1").activeSelf);
    }

    [Fact]
    public void Rating_opens_the_store_and_unlocks_the_second_car()
    {
        OpenMenu();
        // After rating, the second car no longer offers rate-to-unlock, and the rate-unlock button
        // gives buyCar2 without taking any cash.
        Assert.Contains("Open URL: https://play.google.com/store/apps/details?id=com.example.carsimulator", Play.Do("click Rate_us"));
        Play.Do("click Next");
        Assert.False(Menu.rate_to_unlock.activeSelf);
        Play.Do("click Rate_game_to_unlock_bike");
        Assert.Equal(1, PlayerPrefs.GetInt("buyCar2", 0));
        Assert.Equal(100000, PlayerPrefs.GetInt("GameScore", 0));
        Assert.True(Menu.car_select_button.activeSelf);
    }

    [Fact]
    public void Escape_and_Quit_toggle_the_quit_dialog_after_the_intro()
    {
        Play.Open(Scenes.Garage);
        // During the intro Escape is expected to do nothing.
        Play.Do("press Escape");
        Assert.False(Menu.Quit_panel.activeSelf);
        // Once the menu is up, Escape first closes an open video ad panel, and only the next
        // Escape opens the quit panel, which pauses time. Quit closes it and resumes time.
        Play.Do("wait 8.7\nclick VideoAdStatus true\npress Escape");
        Assert.False(Menu.VideoAdAPanel.activeSelf);
        Assert.False(Menu.Quit_panel.activeSelf);
        Play.Do("press Escape");
        Assert.True(Menu.Quit_panel.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        Play.Do("click Quit");
        Assert.False(Menu.Quit_panel.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Runner.Run("click Quit_Yes"));
    }

    [Fact]
    public void Play_shows_the_interstitial_before_the_city_when_one_is_loaded()
    {
        OpenMenu();
        // The loading panel shows by 1.9 s, the interstitial by about 2.1 s, and the city loads a
        // second after that.
        Play.Do("click OnClick_Play\nwait 1.9");
        Assert.True(Menu.loading_advert_panel.activeSelf);
        Assert.Contains("Ad: interstitial shown", Play.Do("wait 0.2"));
        Assert.Contains("Scene loaded: TheCity 2", Play.Do("wait 1"));

        OpenMenu();
        // Once the interstitial has already been shown, Play is expected to load the city within a
        // single frame.
        Assert.Contains("Scene loaded: TheCity 2", Play.Do("click AdmobManager.ShowInterstitial\nclick OnClick_Play\nwait 0.02"));
    }

    [Fact]
    public void Camera_orbits_the_car_faster_and_narrower_while_dragged()
    {
        OpenMenu();
        var camera = Play.Find("MainMenu").transform;
        Vector3 before = camera.position;
        // The idle orbit over 0.25 s sets a baseline. Dragging must move the camera more than ten
        // times as far, narrow the field of view to 50–59, keep the camera about 6.32 from the
        // origin, and let the field of view return near 60 within 5 s.
        Play.Do("wait 0.25");
        float idle = Vector3.Distance(before, camera.position);
        before = camera.position;
        Play.Do("drag 40 0.25");
        Assert.True(Vector3.Distance(before, camera.position) > 10 * idle);
        Assert.InRange(Camera.main.fieldOfView, 50f, 59f);
        Assert.InRange(camera.position.magnitude, 6.3f, 6.34f);
        Play.Do("wait 5");
        Assert.InRange(Camera.main.fieldOfView, 59.5f, 60f);
    }
}
