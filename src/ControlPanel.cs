/*
 * Spawns the first player prefab at a set transform and, every physics step, gathers held keyboard
 * keys and the touch stick's position into one array of PressedKeyCode values for any KeyPressed
 * subscriber. Awake stores this component in the static Instance and builds the key list, so both
 * are ready before Start creates the player. The on-screen button handlers only set public flags
 * for other components to read. resapwn brings a crashed player back to the spawn point.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Linq;

public class ControlPanel : MonoBehaviour
{
    public GameObject[] PlayerPrefabs;

    [HideInInspector]
    public GameObject Player;

    public Transform playerpositiontocreate;

    public SimpleTouchController STC;

    public static ControlPanel Instance;

    private KeyCode[] keyCodes;

    [SerializeField]
    private KeyCode SpeedUp = KeyCode.Space;
    [SerializeField]
    private KeyCode SpeedDown = KeyCode.C;
    [SerializeField]
    private KeyCode Forward = KeyCode.W;
    [SerializeField]
    private KeyCode Back = KeyCode.S;
    [SerializeField]
    private KeyCode Left = KeyCode.A;
    [SerializeField]
    private KeyCode Right = KeyCode.D;
    [SerializeField]
    private KeyCode TurnLeft = KeyCode.Q;
    [SerializeField]
    private KeyCode TurnRight = KeyCode.E;
    [SerializeField]
    private KeyCode MusicOffOn = KeyCode.M;

    public bool speedUpkey;

    public bool speedDownkey;

    public bool LeftKey;

    public bool RightKey;

    public bool LeftTurnKey;

    public bool RightTurnKey;

    public bool stable;

    public Action<PressedKeyCode[]> KeyPressed;

    void Awake()
    {
        Instance = GetComponent<ControlPanel>();

        // The position of each key in this array becomes its PressedKeyCode value in FixedUpdate,
        // so reordering the array changes what each key means.
        keyCodes = new KeyCode[] {
            SpeedUp,
            SpeedDown,
            Forward,
            Back,
            Left,
            Right,
            TurnLeft,
            TurnRight
        };
    }

    // Use this for initialization
    void Start()
    {
        Player = Instantiate(PlayerPrefabs[0], playerpositiontocreate.position, Quaternion.identity);
    }

    void FixedUpdate()
    {
        List<PressedKeyCode> pressedKeyCodes = new List<PressedKeyCode>();
        for (int i = 0; i < keyCodes.Length; i++)
        {
            var keyCode = keyCodes[i];
            if (Input.GetKey(keyCode))
            {
                // The cast depends on the enum's values following this array's order; for example,
                // index 4 (A by default) becomes enum value 4.
                pressedKeyCodes.Add((PressedKeyCode)(i));
            }
        }

        // A touch x beyond ±0.3 counts as a side press and a y beyond ±0.1 as forward or back, so
        // a touch at (0.5, 0.05) adds only RightPressed.
        if (STC.GetTouchPosition.x > 0.3f)
        {
            pressedKeyCodes.Add(PressedKeyCode.RightPressed);
        }
        else if (STC.GetTouchPosition.x < -0.3f)
        {
            pressedKeyCodes.Add(PressedKeyCode.LeftPressed);
        }

        if (STC.GetTouchPosition.y > 0.1f)
        {
            pressedKeyCodes.Add(PressedKeyCode.ForwardPressed);
        }
        else if (STC.GetTouchPosition.y < -0.1f)
        {
            pressedKeyCodes.Add(PressedKeyCode.BackPressed);
        }

        if (KeyPressed != null)
        {
            KeyPressed(pressedKeyCodes.ToArray());
        }

    }

    /// <summary>
    /// The flag holds whatever state was last passed in, so it stays set until a call with false
    /// clears it.
    /// </summary>
    public void SpeedUpClick(bool pressed)

    {
            speedUpkey = pressed;
    }
    public void SpeedDownClick(bool pressed)
    {
            speedDownkey = pressed;
    }

    public void LeftClick(bool pressed) 
   
        {
            LeftKey = pressed;
        }

    public void RightClick(bool pressed)

    {
        RightKey = pressed;
    }

    public void LeftTurnClick(bool pressed)

    {
        LeftTurnKey = pressed;
    }

    public void RightTurnClick(bool pressed) 

    {
        RightTurnKey = pressed;
    }

    public void resapwn()
    {
        // DestroyRagDoll re-enables controls only when a ragdoll exists; after that, the object is
        // reactivated and placed back at the spawn transform.
        Player.GetComponent<HelicopterController>().DestroyRagDoll();
        Player.SetActive(true);
        Player.transform.position = playerpositiontocreate.position;
    }
}
