/*
 * Flies a rigidbody helicopter from two input sources. One is the key arrays sent by
 * canvas_handler's KeyPressed event, which OnKeyPressed turns into smoothed move values. The other
 * is direct polling of Unity's Vertical and Horizontal axes plus canvas_handler's button flags,
 * which drive climbing, descending and strafing. FixedUpdate applies turning, tilt and engine lift
 * only while EnableControls is set, then adds a downward push above EffectiveHeight and a backward
 * push while out of bounds. EngineForce is the shared throttle, and setting it also drives both
 * rotor speeds and the engine sound pitch. Triggers update ground state, missions and panels, and
 * any other tagged trigger crashes the helicopter until DestroyRagDoll and a respawn bring it
 * back.
 */
using System;
using UnityEngine;
using System.Linq;
using DG.Tweening;


public class HelicopterController : MonoBehaviour {

    public AudioSource HelicopterSound;
    /// <summary>
    /// This field holds the canvas_handler, not the ControlPanel class; LiftMovement and RLMovement
    /// read its button flags.
    /// </summary>
    private canvas_handler ControlPanel;
    private Rigidbody HelicopterModel;

    public float TurnForce = 3f;
    public float ForwardForce = 10f;
    public float ForwardTiltForce = 20f;
    public float TurnTiltForce = 30f;

    public float EffectiveHeight = 100f;
    /// <summary>
    /// The position is saved after LiftMovement runs in each controlled step, so LiftMovement
    /// always compares against the previous step's position.
    /// </summary>
    Vector3 _lastPos;

    public GameObject RagDoll;
    public GameObject Rope;
    public GameObject Water;
    public GameObject Blinker;
    public Transform MissileSpot;
    public HeliRotorController MainRotorController;
    public HeliRotorController SubRotorController;
    public GameObject DirtParticle;

    private float _engineForce;
    public float turnTiltForcePercent = 1.5f;
    public float turnForcePercent = 1.3f;
    public float MaxEngineForce = 2000f;

    /// <summary>
    /// This flag is set on the first StartPoint trigger so the mission panel is scheduled only
    /// once; nothing in this class clears it.
    /// </summary>
    [HideInInspector]
    public bool onceForMassign = false;

    ParticleSystem ps;
    /// <summary>
    /// The setter also sets the main rotor speed, the tail rotor at a tenth of it, and the sound
    /// pitch as value/100 clamped to 0..1.2. For example, 60 gives a pitch of 0.6, and any value of
    /// 120 or more gives 1.2.
    /// </summary>
    public float EngineForce
    {
        get
        {
            return _engineForce;
        }
        set
        {
            MainRotorController.RotarSpeed = value;
            SubRotorController.RotarSpeed = value / 10;
            HelicopterSound.pitch = Mathf.Clamp(value / 100, 0f, 1.2f);
            _engineForce = value;
        }
    }

    /// <summary>
    /// hMove holds smoothed input in -1..1 (x for side, y for forward), built up by OnKeyPressed;
    /// hTurn and hTilt ease toward values derived from it.
    /// </summary>
    float hTurn = 0f;
    public bool IsOnGround = true;
    Vector2 hMove = Vector2.zero;
    Vector2 hTilt = Vector2.zero;
    bool OutOfBoundry = false;

    /// <summary>
    /// Explosion sets this so later unmatched triggers cannot crash the helicopter again;
    /// DestroyRagDoll clears it.
    /// </summary>
    bool once = false;

    string missionNo;
    GameObject createdRagdoll;

    /// <summary>
    /// Nothing in this class changes this from 0, so _takeOff is true whenever EngineForce is
    /// positive.
    /// </summary>
    float _forceToTakeOff = 0f;
    public bool _takeOff = false;

    public bool EnableControls = false;

    void Start()
    {
        // Key arrays arrive from canvas_handler, so OnDestroy must unsubscribe from that same
        // instance.
        this.ControlPanel = canvas_handler.instance.GetComponent<canvas_handler>();
        this.ControlPanel.KeyPressed += OnKeyPressed;

        HelicopterModel = GetComponent<Rigidbody>();
        // The water particles are expected on Water's first child; StartWater and StopWater switch
        // its emission rate.
        ps = Water.transform.GetChild(0).GetComponent<ParticleSystem>();

        OutOfBoundry = false;
    }

    void OnDestroy()
    {
        // A replaced helicopter stops listening, so the keys reach the one that took its place.
        canvas_handler.instance.KeyPressed -= OnKeyPressed;
    }

    void Update()
    {
    }

    void FixedUpdate()
    {

        // This runs before the EnableControls check but tests the flag itself, so it adds force
        // only when controls are on.
        RLMovement();

        if (!EnableControls) { return; }

        MoveProcess();

        TiltProcess();

        LiftMovement();

        _lastPos = transform.position;

        //* For gravity used in lighter version of game
        //reduce for heavier gravity push down
        //increase for lighter gravity
        if (transform.position.y > EffectiveHeight)
        {
            // Above EffectiveHeight the helicopter is pushed down by the current throttle.
            HelicopterModel.AddForce(Vector3.down * EngineForce);
        }

        if (OutOfBoundry)
        {
            // Out of bounds the push is ten times the throttle, opposite the nose; a throttle of
            // 200 gives 2000 backward. Leaving the boundary trigger or entering water clears the
            // flag.
            HelicopterModel.AddForce(-transform.forward * EngineForce * 10);
        }
    }

    void MoveProcess()
    {
        // Forward input weakens the turn. At x=1 and y=1 with the defaults, the lerp gives
        // 1*(1.5-1)=0.5, so the target is 3*0.5=1.5, while any y ≤ 0 gives plain 3*x.
        float targetTurn = TurnForce * Mathf.Lerp(hMove.x, hMove.x * (turnTiltForcePercent - Mathf.Abs(hMove.y)), Mathf.Max(0f, hMove.y));

        // hTurn closes fixedDeltaTime*TurnForce of the gap each step, which is 0.06 of it at a
        // 0.02 s step and the default of 3.
        hTurn = Mathf.Lerp(hTurn, targetTurn, Time.fixedDeltaTime * TurnForce);

        HelicopterModel.AddRelativeTorque(0, hTurn * HelicopterModel.mass, 0);

        // Max with 0 means backward input adds no thrust here.
        HelicopterModel.AddRelativeForce(Vector3.forward * Mathf.Max(0f, hMove.y * ForwardForce * HelicopterModel.mass));
    }

    void LiftProcess()
    {
        // Lift fades linearly with height: at half of EffectiveHeight it equals EngineForce times
        // mass, and at or above EffectiveHeight it is zero.
        float lift = 1f - Mathf.Clamp(transform.position.y / EffectiveHeight, 0f, 1f);
        lift = Mathf.Lerp(0f, EngineForce * 2, lift) * HelicopterModel.mass;

        HelicopterModel.AddRelativeForce(Vector3.up * lift);
    }

    void TiltProcess()
    {
        hTilt.x = Mathf.Lerp(hTilt.x, hMove.x * TurnTiltForce, 5f * Time.fixedDeltaTime);
        // Pitch eases by deltaTime while roll eases by five times the step, so roll responds about
        // five times faster.
        hTilt.y = Mathf.Lerp(hTilt.y, hMove.y * ForwardTiltForce, Time.deltaTime);

        // Only yaw is kept from the current rotation; pitch and roll are overwritten, with roll
        // negated.
        transform.localRotation = Quaternion.Euler(hTilt.y, transform.localEulerAngles.y, -hTilt.x);
    }

    private void OnKeyPressed(PressedKeyCode[] obj)
    {
        float moveForward = 0f;
        float moveSide = 0f;

        // Each call first prepares a step of hMove back toward zero, and a held key overwrites
        // that step. Once keys are released, a y of 0.5 returns to 0 after 25 calls at a 0.02 s
        // step.
        if (hMove.y > 0f)
        {
            moveForward = -Time.fixedDeltaTime;
        }
        else if (hMove.y < 0f)
        {
            moveForward = Time.fixedDeltaTime;
        }

        if (hMove.x > 0f)
        {
            moveSide = -Time.fixedDeltaTime;
        }
        else if (hMove.x < 0f)
        {
            moveSide = Time.fixedDeltaTime;
        }

        for (int j = 0; j < obj.Length; j++)
        {
            var i = obj[j];

            switch (i)
            {
                case PressedKeyCode.SpeedUpPressed:
                    // The speed keys change throttle by small fixed amounts per call, and
                    // LiftMovement adjusts and clamps it again each step.
                    EngineForce += 0.1f;
                    break;
                case PressedKeyCode.SpeedDownPressed:
                    EngineForce -= 0.12f;
                    if (EngineForce < 0)
                    {
                        EngineForce = 0;
                    }
                    break;
                case PressedKeyCode.ForwardPressed:
                    if (IsOnGround)
                    {
                        // On the ground, continue skips only this key, so movement keys are
                        // ignored while the throttle keys still work.
                        continue;
                    }

                    moveForward = Time.fixedDeltaTime;
                    break;
                case PressedKeyCode.BackPressed:
                    if (IsOnGround)
                    {
                        continue;
                    }

                    moveForward = -Time.fixedDeltaTime;
                    break;

                case PressedKeyCode.LeftPressed:
                    if (IsOnGround)
                    {
                        continue;
                    }

                    moveSide = -Time.fixedDeltaTime;
                    break;
                case PressedKeyCode.RightPressed:
                    if (IsOnGround)
                    {
                        continue;
                    }

                    moveSide = Time.fixedDeltaTime;
                    break;

                case PressedKeyCode.TurnRightPressed:
                    if (IsOnGround)
                    {
                        continue;
                    }

                    // Key turning weakens with forward input. With the defaults, the torque is
                    // 1.3*mass at y=0 and 0.3*mass at |y|=1.
                    var positiveTurnForce = (turnForcePercent - Mathf.Abs(hMove.y)) * HelicopterModel.mass;
                    HelicopterModel.AddRelativeTorque(0f, positiveTurnForce, 0f);
                    break;
                case PressedKeyCode.TurnLeftPressed:
                    if (IsOnGround)
                    {
                        continue;
                    }

                    var negativeTurnForce = -(turnForcePercent - Mathf.Abs(hMove.y)) * HelicopterModel.mass;
                    HelicopterModel.AddRelativeTorque(0f, negativeTurnForce, 0f);
                    break;

                default:
                    break;
            }
        }

        // Clamping keeps hMove in -1..1 however long a key is held.
        hMove.x += moveSide;
        hMove.x = Mathf.Clamp(hMove.x, -1f, 1f);
        hMove.y += moveForward;
        hMove.y = Mathf.Clamp(hMove.y, -1f, 1f);
    }

    void OnCollisionEnter(Collision col)
    {

        // Ground contact shows the still blades and the dust effect, and any collision plays the
        // hit sound.
        if (col.transform.tag == "Ground")
        {
            IsOnGround = true;
            MainRotorController.MainBladesShow();
            DirtParticle.SetActive(true);
        }
        canvas_handler.instance.SmallHit_sound();
    }

    void OnCollisionExit(Collision col)
    {
        if (col.transform.tag == "Ground")
        {
            DirtParticle.SetActive(false);
            IsOnGround = false;
            MainRotorController.BlurBladesShow();
        }
    }


    void OnTriggerEnter(Collider col)
    {

        if (col.transform.tag == "Tree")
        {

            MainRotorController.Hit();
        }

        else if (col.transform.tag == "Water")
        {
            canvas_handler.instance.DroppedIntoWater();
            // Water also clears the out-of-bounds push.
            OutOfBoundry = false;
        }


        else if (col.transform.tag == "CheckPoint")
        {
            col.gameObject.SetActive(false);
            canvas_handler.instance.InMissionCheckPointCounter();
        }

        else if (col.transform.tag == "StartPoint")
        {

            if (!onceForMassign)
            {
                // ActiveM_assign parses the StartPoint object's name two seconds later as a
                // 1-based mission number, so a name of "3" opens panel index 2. A non-numeric name
                // makes int.Parse throw.
                missionNo = col.transform.name;
                KillEngine();
                Invoke("ActiveM_assign", 2);
                canvas_handler.instance.Mission_Assign_sound();
                onceForMassign = true;
            }
        }
        else if (col.transform.tag == "AiStart")
        {
            canvas_handler.instance.StartAIMoving();
            col.gameObject.SetActive(false);
        }
        else if (col.transform.tag == "EndPoint")
        {
            Invoke("MissionComplete", 2);
            // Mission 7 skips the engine cut and sound but still completes after two seconds.
            if (canvas_handler.instance.mission_no != 7)
            {
                KillEngine();
                canvas_handler.instance.Mission_complete_sound();
            }
        }

        else if (col.transform.tag == "DropPoint")
        {
            canvas_handler.instance.DropBtn.SetActive(true);
        }

        else if (col.transform.tag == "Boundry")
        {
            OutOfBoundry = true;
        }
        else if (!once)
        {
            Explosion();
            canvas_handler.instance.HeliCrash_sound();
        }

    }

    void OnTriggerExit(Collider col)
    {

        if (col.transform.tag == "Tree")
        {
            MainRotorController.HitOff();
        }

        else if (col.transform.tag == "Boundry")
        {
            OutOfBoundry = false;
        }
    }

    void ActiveM_assign()
    {
        int missionNumber = (int.Parse(missionNo)) - 1;
        canvas_handler.instance.Mission_Assign_panel(missionNumber);
    }

    void MissionComplete()
    {
        canvas_handler.instance.Mission_Completed_Fn();
    }
    void MissionFailed()
    {
        canvas_handler.instance.Mission_Failed_Fn();
    }

    void Explosion()
    {
        canvas_handler.instance.RespawnAfterCrash.SetActive(true);
        KillEngine();
        createdRagdoll = Instantiate(RagDoll, transform.position, transform.rotation);
        createdRagdoll.transform.GetChild(0).GetComponent<Rigidbody>().AddExplosionForce(10, transform.position, 1, 1);
        // Integer Random.Range excludes its maximum, so the ragdoll gets sideways speeds from -5
        // to 4 and an upward speed of 5.
        createdRagdoll.transform.GetChild(0).GetComponent<Rigidbody>().velocity = new Vector3(UnityEngine.Random.Range(-5, 5), 5, UnityEngine.Random.Range(-5, 5));
        createdRagdoll.transform.GetChild(0).GetComponent<Rigidbody>().angularVelocity = UnityEngine.Random.insideUnitSphere * 10;
        createdRagdoll.transform.GetChild(0).GetComponent<Rigidbody>().WakeUp();
        HelicopterModel.velocity = new Vector3(0, 0, 0);
        Rope.SetActive(false);
        gameObject.SetActive(false);
        if (canvas_handler.mission_continue)
        {
            canvas_handler.instance.Mission_Failed_sound();
            Invoke("MissionFailed", 2);
        }
        once = true;
    }

    public void DestroyRagDoll()
    {
        // With no ragdoll there is nothing to undo, so controls stay as they were.
        if (createdRagdoll == null)
        {
            return;
        }

        once = false;

        EnableControls = true;
        Destroy(createdRagdoll);
    }

    public void KillEngine()
    {
        // Through the EngineForce setter, zeroing the throttle also stops the rotors and drops the
        // sound pitch to 0.
        EnableControls = false;
        EngineForce = 0;
        MainRotorController.MainBladesShow();
    }


    void LiftMovement()
    {

        if (!IsOnGround)

        {
            _takeOff = EngineForce > _forceToTakeOff;

        }

        else
        {
            _takeOff = EngineForce > _forceToTakeOff;
        }

        // The throttle bleeds 0.9 per second every step before input is applied.
        EngineForce -= Time.deltaTime * 0.9f;

        if (EnableControls)
        {
            // With no climb or descend input and a positive throttle, the throttle rises toward
            // 90% of MaxEngineForce (1800 with the default 2000) at 1800 per second. Above that
            // level it is pulled back at 10.9 times the maximum per second.
            if (Input.GetAxis("Vertical") == 0 && (ControlPanel.speedUpkey == false && ControlPanel.speedDownkey == false))
            {
                if (_takeOff)
                {
                    if (EngineForce <= MaxEngineForce * 0.9f)
                    {
                        EngineForce += Time.deltaTime * (MaxEngineForce * 0.9f);
                    }
                    else
                    {
                        EngineForce -= Time.deltaTime * (MaxEngineForce * 10.9f);
                    }
                }
            }

            if (Input.GetAxis("Vertical") == 1f || ControlPanel.speedUpkey)
            {
                EngineForce += Time.deltaTime * (MaxEngineForce * 0.8f);
                if (_takeOff)
                {
                    float y = 0;

                    if(transform.position.y < _lastPos.y)
                    {
                        // Any drop since the last step adds 5000 times the fall, so a drop of 0.01
                        // units adds 50 to the upward force.
                        y = (_lastPos.y - transform.position.y) * 5000;
                    }
                    else
                    {
                        y = 0;
                    }

                    HelicopterModel.AddForce(Vector3.up * (EngineForce + y));
                }
            }
            else if (Input.GetAxis("Vertical") == -1f || ControlPanel.speedDownkey)
            {
                EngineForce -= Time.deltaTime * (MaxEngineForce * 0.15f);
                if (_takeOff)
                {
                    HelicopterModel.AddForce(Vector3.down * EngineForce * 0.1f);
                }
            }
            else 
            {
                if (_takeOff)
                {
                    // Idle hover pushes up with mass*9.75, just under Unity's default gravity of
                    // 9.81.
                    HelicopterModel.AddForce(Vector3.up * (HelicopterModel.mass * 9.75f));
                }
            }

        }
        else
        {
            EngineForce -= Time.deltaTime * _forceToTakeOff;
        }

        // The final clamps keep the throttle within 0..MaxEngineForce.
        if (EngineForce <= 0)
        {
            EngineForce = 0;
        }

        if (EngineForce >= MaxEngineForce)
        {
            EngineForce = MaxEngineForce;
        }
    }


    void RLMovement()
    {
        if (EnableControls)
        {
            // GetAxis counts only at full deflection (exactly ±1), and the button flags also
            // trigger it. Strafe force is 0.75 of the throttle along the local right axis.
            if (Input.GetAxis("Horizontal") == 1f || ControlPanel.RightTurnKey)
            {
                GetComponent<Rigidbody>().AddForce(transform.right * EngineForce * 0.75f);
            }

            else if (Input.GetAxis("Horizontal") == -1f || ControlPanel.LeftTurnKey)
            {
                GetComponent<Rigidbody>().AddForce(-transform.right * EngineForce * 0.75f);
            }
        }


    }

    void backward()//s
    {
        if (EnableControls)
        {
            GetComponent<Rigidbody>().AddForce(-transform.forward * EngineForce * 0.35f);
        }
    }

    void Forward()//w
    {
        GetComponent<Rigidbody>().AddForce(transform.forward * EngineForce * 0.75f);
    }

    public void StartWater()
    {
        ParticleSystem.EmissionModule em = ps.emission;
        // StartWater sprays 1000 particles per second, and StopWater sets the rate to 0.
        em.rateOverTime = 1000;
    }

    public void StopWater()
    {
        ParticleSystem.EmissionModule em = ps.emission;
        em.rateOverTime = 0;
    }


}
