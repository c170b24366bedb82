/*
 * Drives the garage main menu: it shows a timed splash panel, loads the gameplay scene in the
 * background, orbits the view around the displayed car, and lets the player browse, buy and select
 * cars. Saved state lives in PlayerPrefs, with cash under "GameScore", the chosen car index under
 * "PlayerNo" and ownership under "buyCar2" to "buyCar8" for car indices 1 to 7. Play either
 * activates the preloaded scene at once or first shows an interstitial ad through AdmobManager and
 * then activates it. Escape closes the video ad panel or toggles the quit panel, which pauses
 * time.
 */
using System.Collections;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenu_handler : MonoBehaviour
{
    /// <summary>
    /// Static handle assigned in Awake from the first MainMenu_handler found on this object.
    /// </summary>
    public static MainMenu_handler instance;
    public Image FillBar;

    /// <summary>
    /// Held scene load created in Start by Load_next_Scene and released by Gameplay_active, so
    /// Start must have run before Play works.
    /// </summary>
    private AsyncOperation async;
    float temp;
    float temp2;
    float temp3;
    public GameObject Laoding_panel, MainMenu_Panel, Loading_count_text, Quit_panel, startpanel, buy_button, not_enough_cash, Selected_text, car_select_button, loading_advert_panel, rate_to_unlock, VideoAdAPanel, NotAvailable;
    public Text Cash_text, Price_text;
    AudioSource source;
    public AudioClip button_sound;
    public float cameraRotateSpeed = 5;
    /// <summary>
    /// x is the orbit step in degrees applied every frame in Update; it carries over between
    /// frames, so the orbit eases and coasts rather than stopping.
    /// </summary>
    float x, y;
    public Transform vehicleRoot;
    /// <summary>
    /// Car models indexed by Player_no; Vehical_lock and Purchase_vehical map index n to the key
    /// buyCar{n+1} and a fixed price, for indices 1 to 7.
    /// </summary>
    public GameObject[] cars;
    int Player_no;
    /// <summary>
    /// Static flag that is true from Awake until this component is disabled.
    /// </summary>
    public static bool Player_in_Garage;
    public string Banner_id, Interstitial_id;
    public static bool ad_once = true;

    void Awake()
    {
        Time.timeScale = 1;
        instance = GetComponent<MainMenu_handler>();
        // The saved index must lie inside cars, otherwise the array access below throws;
        // Select_vehicle is what writes it.
        Player_no = PlayerPrefs.GetInt("PlayerNo", 0);
        cars[Player_no].SetActive(true);
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Player_in_Garage = true;
        // Runs on every menu load and replaces whatever cash was saved, so each later
        // GetInt("GameScore", 100) finds a value and never falls back to 100.
        PlayerPrefs.SetInt("GameScore", 100000);            //  change cash
    }

    void Start()
    {
        AudioListener.volume = 1;
        temp = 0.0f;
        MainMenu_Panel.SetActive(false);
        Laoding_panel.SetActive(false);
        Quit_panel.SetActive(false);
        startpanel.SetActive(true);
        Cash_text.text = PlayerPrefs.GetInt("GameScore", 100) + " $";
        source = gameObject.GetComponent<AudioSource>();
        not_enough_cash.SetActive(false);
        Selected_text.SetActive(false);
        // Sets the buy, select and price widgets for the car restored in Awake.
        Vehical_lock();
        // Invoke finds the method by its name string, so renaming Start_panel_off breaks the
        // splash hand-off without an error; the delay runs in scaled time.
        Invoke("Start_panel_off", 8.6f);
        rate_to_unlock.SetActive(false);
        // Requests the interstitial early so IsInterstitialReady can already be true when Play is
        // pressed.
        AdmobManager.instance.RequestInterstitial(false);
        Load_next_Scene();
    }

    void Start_panel_off()
    {
        startpanel.SetActive(false);
        MainMenu_Panel.SetActive(true);
    }

    void Load_next_Scene()
    {
        // With allowSceneActivation false, Unity loads the scene up to 90 percent progress and
        // then waits, so the menu keeps running until Gameplay_active sets the flag.
        async = SceneManager.LoadSceneAsync("TheCity 2");
        async.allowSceneActivation = false;
    }

    void Update()
    {
        // Escape first closes an open video ad panel; otherwise it toggles the quit panel, but not
        // while the loading or splash panel is showing.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (VideoAdAPanel.activeInHierarchy)
            {
                VideoAdStatus(false);
            }
            else if (!Laoding_panel.activeInHierarchy && !startpanel.activeInHierarchy)
            {
                Quit();
            }
        }

        // Only a single-finger touch steers the orbit; zero or two or more touches fall through to
        // the idle branch.
        if (Input.touchCount == 1)
        {
            // Phases other than Moved (Began, Stationary, Ended) leave x and the field of view
            // unchanged for that frame, so the orbit keeps its last speed.
            switch (Input.GetTouch(0).phase)
            {
                case TouchPhase.Moved:
                    // Drag is clamped to plus or minus 2 pixels and scaled; with cameraRotateSpeed
                    // 5, a 10-pixel swipe gives a target of 2 × 5 = 10 degrees, and x closes
                    // Time.deltaTime × 3 of the gap each frame.
                    x = Mathf.Lerp(x, Mathf.Clamp(Input.GetTouch(0).deltaPosition.x, -2, 2) * cameraRotateSpeed, Time.deltaTime * 3);

                    //change camra fov in touch
                    Camera.main.fieldOfView = Mathf.Clamp(Camera.main.fieldOfView, 50, 60);
                    // Together with the clamp above, the field of view is held within 50–60 and
                    // eases toward 50, zooming in while the finger drags.
                    Camera.main.fieldOfView = Mathf.Lerp(Camera.main.fieldOfView, 50, Time.deltaTime * 1);
                    break;
            }
        }

        else
        {
            // With no drag the orbit eases toward a slow auto-spin of cameraRotateSpeed × 0.02,
            // for example 5 × 0.02 = 0.1 degrees per frame, and the field of view below eases back
            // to 60.
            x = Mathf.Lerp(x, cameraRotateSpeed * 0.02f, Time.deltaTime * 3); ;

            //change camra fov in idle
            Camera.main.fieldOfView = Mathf.Lerp(Camera.main.fieldOfView, 60, Time.deltaTime * 1);
        }

        // x is applied directly as degrees for this frame, and it is this object, not the car,
        // that circles vehicleRoot about the world up axis.
        transform.RotateAround(vehicleRoot.transform.position, Vector3.up, x);
    }

    public void OnClick_Play()
    {
        MainMenu_Panel.SetActive(false);
        source.PlayOneShot(button_sound, 0.75f);
        // An ad is shown only when one has already loaded; otherwise the preloaded scene is
        // activated straight away.
        if (AdmobManager.instance.IsInterstitialReady())
        {
            show_admob();
        }
        else
        {
            Gameplay_active();
        }
    }

    void Gameplay_active()
    {
        // Releasing activation lets the held load finish and switch scenes, while the loading
        // panel covers the wait.
        async.allowSceneActivation = true;
        Laoding_panel.SetActive(true);
    }

    public void Quit()
    {
        // The panel's current visibility decides between closing and resuming or opening and
        // pausing; at timeScale 0, pending Invoke timers and the WaitForSeconds in wait_advert
        // stop advancing until time resumes.
        if (Quit_panel.activeInHierarchy == true)
        {
            Time.timeScale = 1;
            Quit_panel.SetActive(false);
            MainMenu_Panel.SetActive(true);
        }
        else
        {
            Time.timeScale = 0;
            Quit_panel.SetActive(true);
            MainMenu_Panel.SetActive(false);
        }
        source.PlayOneShot(button_sound, 0.75f);
    }

    public void Quit_Yes()
    {
        source.PlayOneShot(button_sound, 0.75f);
        Application.Quit();
    }

    public void Rate_game_to_unlock_bike()
    {
        // Grants car index 1 without spending cash, after Rate_us has opened the store page.
        Rate_us();
        PlayerPrefs.SetInt("buyCar2", 1);
        rate_to_unlock.SetActive(false);
        buy_button.SetActive(false);
        car_select_button.SetActive(true);
    }

    public void Rate_us()
    {
        // A FuelTank value of 10 is the mark that Vehical_lock checks to stop offering
        // rate_to_unlock on car index 1.
        PlayerPrefs.SetInt("FuelTank", 10);
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.carsimulator");
        source.PlayOneShot(button_sound, 0.75f);
    }

    public void Next()
    {
        source.PlayOneShot(button_sound, 0.75f);
        // Hides the old car before moving on so it is not left visible; the index wraps, so with 8
        // cars index 7 goes back to 0.
        cars[Player_no].SetActive(false);
        if (Player_no < cars.Length - 1)
        {
            Player_no++;
        }
        else
        {
            Player_no = 0;
        }
        cars[Player_no].SetActive(true);
        Vehical_lock();
    }

    public void Previous()
    {
        source.PlayOneShot(button_sound, 0.75f);
        // Mirrors Next, with index 0 wrapping to cars.Length - 1.
        cars[Player_no].SetActive(false);
        if (Player_no > 0)
        {
            Player_no--;
        }
        else
        {
            Player_no = cars.Length - 1;
        }
        cars[Player_no].SetActive(true);
        Vehical_lock();
    }

    void OnDisable()
    {
        // Clears the static flag that Awake set, for example when this object is destroyed with
        // the menu scene.
        Player_in_Garage = false;
    }

    void Vehical_lock()
    {
        // Resets the buy button first, and the branches below turn it back on for unowned cars; an
        // index above 7 matches no branch and leaves the other widgets as they were.
        buy_button.SetActive(false);
        if (Player_no == 0)
        {
            buy_button.SetActive(false);
            car_select_button.SetActive(true);
            Price_text.text = "free";
            rate_to_unlock.SetActive(false);
        }
        else if (Player_no == 1)
        {
            // Ownership keys are offset by one from the index, so car 1 reads buyCar2.
            if (PlayerPrefs.GetInt("buyCar2", 0) == 1)
            {
                buy_button.SetActive(false);
                car_select_button.SetActive(true);
                Price_text.text = "Owned";
            }
            else
            {
                buy_button.SetActive(true);
                // Displayed prices must match the thresholds in Purchase_vehical, which checks and
                // deducts them separately.
                Price_text.text = "Price: 1000";
                car_select_button.SetActive(false);
                // The rate offer appears only for car 1 while it is unowned and Rate_us has not
                // been used; the branches for indices 3 to 7 leave rate_to_unlock as it was.
                if (PlayerPrefs.GetInt("FuelTank", 0) != 10)
                {
                    rate_to_unlock.SetActive(true);
                }
            }
        }

        else if (Player_no == 2)
        {
            if (PlayerPrefs.GetInt("buyCar3", 0) == 1)
            {
                buy_button.SetActive(false);
                car_select_button.SetActive(true);
                Price_text.text = "Owned";
            }
            else
            {
                buy_button.SetActive(true);
                Price_text.text = "Price: 1500";
                car_select_button.SetActive(false);
            }
            rate_to_unlock.SetActive(false);
        }

        else if (Player_no == 3)
        {
            if (PlayerPrefs.GetInt("buyCar4", 0) == 1)
            {
                buy_button.SetActive(false);
                car_select_button.SetActive(true);
                Price_text.text = "Owned";
            }
            else
            {
                buy_button.SetActive(true);
                Price_text.text = "Price: 2000";
                car_select_button.SetActive(false);
            }
        }

        else if (Player_no == 4)
        {
            if (PlayerPrefs.GetInt("buyCar5", 0) == 1)
            {
                buy_button.SetActive(false);
                car_select_button.SetActive(true);
                Price_text.text = "Owned";
            }
            else
            {
                buy_button.SetActive(true);
                Price_text.text = "Price: 2500";
                car_select_button.SetActive(false);
            }
        }

        else if (Player_no == 5)
        {
            if (PlayerPrefs.GetInt("buyCar6", 0) == 1)
            {
                buy_button.SetActive(false);
                car_select_button.SetActive(true);
                Price_text.text = "Owned";
            }
            else
            {
                buy_button.SetActive(true);
                Price_text.text = "Price: 3000";
                car_select_button.SetActive(false);
            }
        }

        else if (Player_no == 6)
        {
            if (PlayerPrefs.GetInt("buyCar7", 0) == 1)
            {
                buy_button.SetActive(false);
                car_select_button.SetActive(true);
                Price_text.text = "Owned";
            }
            else
            {
                buy_button.SetActive(true);
                Price_text.text = "Price: 3500";
                car_select_button.SetActive(false);
            }
        }

        else if (Player_no == 7)
        {
            if (PlayerPrefs.GetInt("buyCar8", 0) == 1)
            {
                buy_button.SetActive(false);
                car_select_button.SetActive(true);
                Price_text.text = "Owned";
            }
            else
            {
                buy_button.SetActive(true);
                Price_text.text = "Price: 4500";
                car_select_button.SetActive(false);
            }
        }
    }

    void warning_off()
    {
        not_enough_cash.SetActive(false);
    }

    public void Purchase_vehical()
    {
        source.PlayOneShot(button_sound, 0.75f);
        // Each branch compares cash with that car's price, sets its buyCar flag and deducts the
        // price, so 100000 cash buying car 1 leaves 99000; index 0 matches no branch and only the
        // cash label is refreshed.
        if (Player_no == 1)
        {
            if (PlayerPrefs.GetInt("GameScore", 100) >= 1000)
            {
                buy_button.SetActive(false);
                car_select_button.SetActive(true);
                // Only car 1 hides the rate offer on purchase, because only that car shows it.
                rate_to_unlock.SetActive(false);
                PlayerPrefs.SetInt("buyCar2", 1);
                PlayerPrefs.SetInt("GameScore", PlayerPrefs.GetInt("GameScore", 100) - 1000);
            }
            else
            {
                not_enough_cash.SetActive(true);
                // Cancelling first makes repeated taps restart the 1.5-second timer, so an earlier
                // timer cannot hide the warning early.
                CancelInvoke("warning_off");
                Invoke("warning_off", 1.5f);
            }
        }
        else if (Player_no == 2)
        {
            if (PlayerPrefs.GetInt("GameScore", 100) >= 1500)
            {
                buy_button.SetActive(false);
                car_select_button.SetActive(true);
                PlayerPrefs.SetInt("buyCar3", 1);
                PlayerPrefs.SetInt("GameScore", PlayerPrefs.GetInt("GameScore", 100) - 1500);
            }
            else
            {
                not_enough_cash.SetActive(true);
                CancelInvoke("warning_off");
                Invoke("warning_off", 1.5f);
            }
        }

        else if (Player_no == 3)
        {
            if (PlayerPrefs.GetInt("GameScore", 100) >= 2000)
            {
                buy_button.SetActive(false);
                car_select_button.SetActive(true);
                PlayerPrefs.SetInt("buyCar4", 1);
                PlayerPrefs.SetInt("GameScore", PlayerPrefs.GetInt("GameScore", 100) - 2000);
            }
            else
            {
                not_enough_cash.SetActive(true);
                CancelInvoke("warning_off");
                Invoke("warning_off", 1.5f);
            }
        }

        else if (Player_no == 4)
        {
            if (PlayerPrefs.GetInt("GameScore", 100) >= 2500)
            {
                buy_button.SetActive(false);
                car_select_button.SetActive(true);
                PlayerPrefs.SetInt("buyCar5", 1);
                PlayerPrefs.SetInt("GameScore", PlayerPrefs.GetInt("GameScore", 100) - 2500);
            }
            else
            {
                not_enough_cash.SetActive(true);
                CancelInvoke("warning_off");
                Invoke("warning_off", 1.5f);
            }
        }

        else if (Player_no == 5)
        {
            if (PlayerPrefs.GetInt("GameScore", 100) >= 3000)
            {
                buy_button.SetActive(false);
                car_select_button.SetActive(true);
                PlayerPrefs.SetInt("buyCar6", 1);
                PlayerPrefs.SetInt("GameScore", PlayerPrefs.GetInt("GameScore", 100) - 3000);
            }
            else
            {
                not_enough_cash.SetActive(true);
                CancelInvoke("warning_off");
                Invoke("warning_off", 1.5f);
            }
        }

        else if (Player_no == 6)
        {
            if (PlayerPrefs.GetInt("GameScore", 100) >= 3500)
            {
                buy_button.SetActive(false);
                car_select_button.SetActive(true);
                PlayerPrefs.SetInt("buyCar7", 1);
                PlayerPrefs.SetInt("GameScore", PlayerPrefs.GetInt("GameScore", 100) - 3500);
            }
            else
            {
                not_enough_cash.SetActive(true);
                CancelInvoke("warning_off");
                Invoke("warning_off", 1.5f);
            }
        }

        else if (Player_no == 7)
        {
            if (PlayerPrefs.GetInt("GameScore", 100) >= 4500)
            {
                buy_button.SetActive(false);
                car_select_button.SetActive(true);
                PlayerPrefs.SetInt("buyCar8", 1);
                PlayerPrefs.SetInt("GameScore", PlayerPrefs.GetInt("GameScore", 100) - 4500);
            }
            else
            {
                not_enough_cash.SetActive(true);
                CancelInvoke("warning_off");
                Invoke("warning_off", 1.5f);
            }
        }

        // Reads the value back from PlayerPrefs so the label shows the deduction.
        Cash_text.text = PlayerPrefs.GetInt("GameScore", 100) + " $";
    }

    public void Select_vehicle()
    {
        source.PlayOneShot(button_sound, 0.75f);
        // Saves the choice that Awake restores the next time the menu loads; Vehical_lock and
        // Purchase_vehical show the select button only for owned cars.
        PlayerPrefs.SetInt("PlayerNo", Player_no);
        Selected_text.SetActive(true);
        // Uses the same restart-the-timer pattern as the cash warning, with a 1-second display.
        CancelInvoke("Selected_off");
        Invoke("Selected_off", 1.0f);
    }

    void Selected_off()
    {
        Selected_text.SetActive(false);
    }

    void show_admob()
    {
        loading_advert_panel.SetActive(true);
        StartCoroutine(wait_advert());
    }

    IEnumerator wait_advert()
    {
        // Gives the loading panel 2 seconds before the ad, then 1 more second before activating
        // the scene; both waits use scaled time.
        yield return new WaitForSeconds(2.0f);
        AdmobManager.instance.ShowInterstitial();
        yield return new WaitForSeconds(1.0f);
        loading_advert_panel.SetActive(false);
        Gameplay_active();
    }

    public void VideoAdStatus(bool status)
    {
        // Public toggle for the video ad panel; Escape closes it through this method before any
        // other Escape handling.
        VideoAdAPanel.SetActive(status);
    }
}
