// The engine's part: the game's two scenes, laid out in code as the editor would have saved them.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SWS;
using TextFx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Each layout builds a scene's objects with references already wired into the scripts' fields.
/// They are registered under the names that SceneManager.LoadScene and LoadSceneAsync look up.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// These are dictionary keys, and LoadSceneAsync throws for any other name.
    /// </summary>
    public const string Garage = "Garage", City = "TheCity 2";

    public static void Register()
    {
        SceneManager.Register(Garage, LayOutGarage);
        SceneManager.Register(City, LayOutCity);
    }

    static GameObject Obj(string name, Transform parent = null, string tag = "Untagged", Vector3 position = default, bool active = true)
    {
        var go = new GameObject(name) { tag = tag };
        // The parent is set before localPosition, so position is relative to the parent. With no
        // parent it is the object's place in the scene.
        go.transform.parent = parent;
        go.transform.localPosition = position;
        go.SetActive(active);
        return go;
    }

    // A thing that the helicopter can touch.
    static GameObject Solid(string name, string tag, Vector3 position, Transform parent = null)
    {
        var go = Obj(name, parent, tag, position);
        // The Collider is what Runner's Touchable requires, so these objects can take enter, exit
        // and hit commands.
        go.AddComponent<Collider>();
        return go;
    }

    /// <summary>
    /// Each UI field that the handler names and that is not set yet gets a blank object named after
    /// it under the canvas (with a Text or an Image where the field is one); each clip, a clip.
    /// </summary>
    static void FillUi(MonoBehaviour handler, Transform canvas)
    {
        // Only public instance fields are scanned. Fields of types other than AudioClip,
        // GameObject, Text and Image stay as they are.
        foreach (var f in handler.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            // Fields assigned before FillUi is called are kept, which is why each layout wires its
            // special objects first.
            if ((object)f.GetValue(handler) != null) continue;
            if (f.FieldType == typeof(AudioClip)) f.SetValue(handler, new AudioClip(f.Name));
            else if (f.FieldType == typeof(GameObject)) f.SetValue(handler, Obj(f.Name, canvas));
            else if (f.FieldType == typeof(Text)) f.SetValue(handler, Obj(f.Name, canvas).AddComponent<Text>());
            else if (f.FieldType == typeof(Image)) f.SetValue(handler, Obj(f.Name, canvas).AddComponent<Image>());
        }
    }

    static void Under(MonoBehaviour handler, string parentField, params string[] fields)
    {
        // The named fields' objects are moved under the parent field's object. The fields are
        // read, so FillUi must have filled them before this runs.
        var parent = Field(handler, parentField).transform;
        foreach (var name in fields) Field(handler, name).transform.parent = parent;
    }

    // Panels that the editor saved switched off.
    static void Off(MonoBehaviour handler, params string[] fields)
    {
        foreach (var name in fields) Field(handler, name).SetActive(false);
    }

    static GameObject Field(MonoBehaviour handler, string name)
    {
        var value = handler.GetType().GetField(name).GetValue(handler);
        // A field can hold a GameObject or a Component, and for a Component its gameObject is
        // used. A name that matches no public field makes GetField return null and throws here,
        // which stops the layout.
        return value as GameObject ?? ((Component)value).gameObject;
    }

    static void LayOutGarage()
    {
        var menu = Obj("MainMenu", position: new Vector3(0, 2, -6));
        // The menu object is tagged MainCamera and carries the Camera, so it is the scene's main
        // camera.
        menu.tag = "MainCamera";
        var handler = menu.AddComponent<MainMenu_handler>();
        menu.AddComponent<AudioSource>();
        menu.AddComponent<Camera>();
        var root = Obj("VehicleRoot");
        menu.AddComponent<LookAtTargetController>().Target = root.transform;
        handler.vehicleRoot = root.transform;
        // There are eight cars, Car1 to Car8, all created inactive under VehicleRoot.
        handler.cars = Enumerable.Range(1, 8).Select(i => Obj("Car" + i, root.transform, active: false)).ToArray();
        // The Canvas root is created here so that FillUi's blank objects have a parent.
        FillUi(handler, Obj("Canvas").transform);
        Under(handler, "MainMenu_Panel", "Cash_text", "Price_text", "buy_button", "car_select_button", "rate_to_unlock", "Selected_text", "not_enough_cash");
        Under(handler, "Laoding_panel", "Loading_count_text", "FillBar");
        Off(handler, "loading_advert_panel", "VideoAdAPanel", "NotAvailable");
        Obj("AdmobManager").AddComponent<AdmobManager>();
    }

    static void LayOutCity()
    {
        var canvas = Obj("Canvas").transform;
        // canvas_handler sits on the Canvas object itself.
        var handler = canvas.gameObject.AddComponent<canvas_handler>();

        handler.mission_Assign_panel = Obj("mission_Assign_panel", canvas);
        foreach (var name in new[] { "GoBtn", "AbortBtn", "StartingText" }) Obj(name, handler.mission_Assign_panel.transform);
        handler.mission_no_text = Obj("mission_no_text", handler.mission_Assign_panel.transform).AddComponent<Text>();
        handler.Mission_des_text = Obj("Mission_des_text", handler.mission_Assign_panel.transform).AddComponent<TextFxUGUI>();
        handler.Counter = Obj("Counter", canvas);
        Obj("CounterTitle", handler.Counter.transform).AddComponent<Text>();
        Obj("CounterValue", handler.Counter.transform).AddComponent<Text>();
        handler.HealthCounter = Obj("HealthCounter", canvas);
        Obj("HealthFrame", handler.HealthCounter.transform);
        Obj("HealthBar", handler.HealthCounter.transform).AddComponent<Image>();
        handler.fuelEndPanel = Obj("fuelEndPanel", canvas);
        handler.fill_img_on_panel = Obj("fill_img_on_panel", handler.fuelEndPanel.transform).AddComponent<Image>();
        Obj("FuelFillBtn", handler.fuelEndPanel.transform);
        handler.MiniMap = Obj("MiniMap", canvas);
        Obj("MapCamera", handler.MiniMap.transform).AddComponent<bl_MiniMap>();
        Obj("MapCanvas", handler.MiniMap.transform).AddComponent<Canvas>();
        handler.MainCamera = Obj("Main Camera", tag: "MainCamera");
        handler.MainCamera.AddComponent<Camera>();
        handler.MainCamera.AddComponent<AudioSource>();
        handler.MainCamera.AddComponent<FollowTargetCamera>();
        // The water layer is given a render distance of 300.
        handler.MainCamera.AddComponent<LimitRenderDistance>().RenderLimitData.Add(new LayerRenderLimitData { LayerName = "Water", RenderDistance = 300 });
        handler.STC = Obj("Joystick").AddComponent<SimpleTouchController>();
        handler.position_to_creat = Obj("SpawnPoint").transform;
        // Engine.Asset takes these trees out of the scene: they are not in Engine.Objects and get
        // no script messages.
        handler.Missile = Engine.Asset(Obj("Missile"));
        handler.RopePrefab = Engine.Asset(Rope());
        // There are three flyable helicopter prefabs, Helicopter1 to Helicopter3, each with
        // controls on.
        handler.Player_to_creat = Enumerable.Range(1, 3).Select(i => Engine.Asset(Helicopter("Helicopter" + i, true))).ToArray();
        // FillUi comes after the explicit wiring, so only fields still null get blank objects.
        FillUi(handler, canvas);
        // Counter and HealthCounter were built directly under the canvas and are moved under
        // GamePlay here, after FillUi has created GamePlay.
        Under(handler, "GamePlay", "AltitudeText", "AltitudeFillImg", "fill_Image", "FillImgIcon", "FireBtn", "DropBtn", "WaterBtn", "MissionsBtn", "LightOn", "Counter", "HealthCounter");
        Under(handler, "MainMenuPanel", "TotalCash", "SoundOn");
        Under(handler, "VehicleSelectionPanel", "TotalCashIncarSelection", "RateToUnlockBtn");
        Under(handler, "M_complete_Panel", "cash_on_MC");
        // Off runs after Under, so for example Counter is switched off while its parent GamePlay
        // stays active.
        Off(handler, "Rate_us_popup_panel", "fuelEndPanel", "mission_Assign_panel", "M_failed_Panel", "M_complete_Panel", "Counter", "HealthCounter", "blackScreen", "Quit_Panel",
            "loading_advert_panel", "LoadingPanel", "FireBtn", "DropBtn", "WaterBtn", "Missions_Panel", "MissionsBtn", "VideoAdPanel", "AdNotAvailable", "LightOn", "RateToUnlockBtn");
        // There is one lock per helicopter prefab (Lock1 to Lock3) under VehicleSelectionPanel.
        // This must follow FillUi, which creates that panel.
        handler.Locks = handler.Player_to_creat.Select((p, i) => Obj("Lock" + (i + 1), handler.VehicleSelectionPanel.transform)).ToArray();
        // The field gets an empty array rather than null, so loops over it simply do nothing.
        handler.Respawn_Objects = new GameObject[0];

        var markers = new List<GameObject>();
        var missions = new List<GameObject>();
        for (int i = 0; i < 15; i++)
        {
            // Mission markers lie along z = 300 every 150 units. For example, i = 2 gives marker
            // "3" at (300, 0, 300).
            var at = new Vector3(i * 150, 0, 300);
            markers.Add(Solid((i + 1).ToString(), "StartPoint", at));
            // Each mission prefab's root sits at its marker's position.
            missions.Add(Engine.Asset(Mission(i, at)));
        }
        handler.M_Assign_obj = markers.ToArray();
        handler.mission_environment = missions.ToArray();
        // Each mission's description comes from its type: mission index 4 is "combat", so its text
        // is the shoot-down line.
        handler.Mission_description_string = missions.Select((m, i) => Descriptions[Type(i)]).ToArray();

        Obj("AdmobManager").AddComponent<AdmobManager>();
        Obj("IAS_Manager").AddComponent<IAS_Manager>();
        Solid("Ground", "Ground", Vector3.zero);
        Solid("Lake", "Water", new Vector3(-300, 0, 0));
        Solid("Tree", "Tree", new Vector3(50, 0, 150));
        Solid("Boundry", "Boundry", new Vector3(0, 0, 3000));
        Solid("Building", "Untagged", new Vector3(100, 0, 100));

        var props = Obj("Props").AddComponent<UnfreezeManager>();
        for (int i = 1; i <= 3; i++)
        {
            // Prop1 to Prop3 sit at x = 205, 210 and 215, under Props.
            var prop = Solid("Prop" + i, "Untagged", new Vector3(200 + i * 5, 2, 100), props.transform);
            prop.AddComponent<Rigidbody>();
            prop.AddComponent<Renderer>();
            prop.AddComponent<UnfreezeOnCollision>();
        }
        // PopulateList runs after the three props exist under Props.
        props.PopulateList();

        var panel = Obj("ControlPanel").AddComponent<ControlPanel>();
        panel.STC = handler.STC;
        panel.playerpositiontocreate = Obj("Helipad", panel.transform, position: new Vector3(-100, 0, -100)).transform;
        // The parked helicopter prefab has its controls off.
        panel.PlayerPrefabs = new[] { Engine.Asset(Helicopter("ParkedHelicopter", false)) };
    }

    static GameObject Helicopter(string name, bool controls)
    {
        // The "Player" tag marks every helicopter built here, both flyable and parked.
        var heli = Obj(name, tag: "Player");
        var body = heli.AddComponent<Rigidbody>();
        body.mass = 100;
        body.drag = 1;
        heli.AddComponent<Collider>();
        var controller = heli.AddComponent<HelicopterController>();
        controller.HelicopterSound = heli.AddComponent<AudioSource>();
        controller.EnableControls = controls;
        controller.MainRotorController = Rotor("MainRotor", heli.transform, new Vector3(0, 2, 0));
        // The tail rotor sits 6 units behind and slightly lower than the main rotor.
        controller.SubRotorController = Rotor("TailRotor", heli.transform, new Vector3(0, 1.5f, -6));
        controller.Blinker = Obj("Blinker", heli.transform, active: false);
        controller.Rope = Obj("RopePoint", heli.transform, position: new Vector3(0, -1, 0));
        controller.Water = Obj("Water", heli.transform, active: false);
        Obj("Spray", controller.Water.transform).AddComponent<ParticleSystem>();
        controller.MissileSpot = Obj("MissileSpot", heli.transform, position: new Vector3(0, -0.5f, 3)).transform;
        controller.DirtParticle = Obj("DirtParticle", heli.transform, active: false);
        var ragdoll = Obj("RagDoll");
        Obj("Pilot", ragdoll.transform).AddComponent<Rigidbody>();
        // The ragdoll is its own prefab, not a child of the helicopter.
        controller.RagDoll = Engine.Asset(ragdoll);
        return heli;
    }

    static HeliRotorController Rotor(string name, Transform heli, Vector3 at)
    {
        var rotor = Obj(name, heli, position: at).AddComponent<HeliRotorController>();
        rotor.MainBlades = Obj("Blades", rotor.transform);
        // Blur blades start inactive, so the solid blades show first.
        rotor.BlurBlades = Obj("BlurBlades", rotor.transform, active: false);
        rotor.HitEffect = Obj("HitEffect", rotor.transform, active: false);
        return rotor;
    }

    static GameObject Rope()
    {
        var rope = Obj("Rope");
        // Four segments sit at z = 1 to 4, and the hook sits at z = 5.
        for (int i = 1; i <= 4; i++) Obj("Segment" + i, rope.transform, position: new Vector3(0, 0, i));
        var hook = Obj("Hook", rope.transform, position: new Vector3(0, 0, 5)).AddComponent<Attachment>();
        // The cargo is kinematic, so it hangs from the hook. Attachment.RemoveObject unparents it
        // and turns kinematic off and gravity on, so it falls.
        Obj("Cargo", hook.transform).AddComponent<Rigidbody>().isKinematic = true;
        return rope;
    }

    // The mission types, by canvas_handler.Mission_Environment_Active.
    static string Type(int mission)
    {
        // Mission indices map to types as follows: 0 and 2 are checkpoint, 1 and 3 chase, 4, 8 and
        // 9 combat, 5 and 6 rope, 7 flight, and 10 to 14 fire.
        switch (mission)
        {
            case 0: case 2: return "checkpoint";
            case 1: case 3: return "chase";
            case 4: case 8: case 9: return "combat";
            case 5: case 6: return "rope";
            default: return mission >= 10 ? "fire" : "flight";
        }
    }

    /// <summary>
    /// Every string that Type returns must be a key here, or Descriptions[...] throws during the
    /// layout.
    /// </summary>
    static readonly Dictionary<string, string> Descriptions = new Dictionary<string, string>
    {
        ["checkpoint"] = "Fly through every checkpoint, then land at the end point.",
        ["chase"] = "Follow the helicopter; do not fall 200 m behind.",
        ["combat"] = "Shoot down the enemy helicopter.",
        ["rope"] = "Carry the cargo on the rope and drop it at the drop point.",
        ["flight"] = "Fly to the end point.",
        ["fire"] = "Put out the fire with water."
    };

    static GameObject Mission(int mission, Vector3 marker)
    {
        var root = Obj("Mission" + (mission + 1), position: marker);
        string type = Type(mission);
        if (type == "chase" || type == "combat")
        {
            // Chase and combat missions get an AI helicopter 20 up and 60 ahead of the mission
            // root. It is kinematic and starts with its gun inactive.
            var ai = Obj("AiHelicopter", root.transform, position: new Vector3(0, 20, 60));
            ai.AddComponent<splineMove>();
            ai.AddComponent<Rigidbody>().isKinematic = true;
            ai.AddComponent<Collider>();
            Obj("Body", ai.transform);
            Obj("Rotor", ai.transform);
            Obj("Gun", ai.transform, active: false);
        }
        if (type == "checkpoint")
        {
            // There are three checkpoints at z = 50, 100 and 150 relative to the root, each with a
            // Checkpoint script.
            for (int i = 1; i <= 3; i++) Solid("CheckPoint" + i, "CheckPoint", new Vector3(0, 20, 50 * i), root.transform).AddComponent<Checkpoint>();
        }
        if (type == "chase") Solid("AiStart", "AiStart", new Vector3(0, 20, 10), root.transform);
        if (type == "rope") Solid("DropPoint", "DropPoint", new Vector3(0, 0, 150), root.transform);
        // Every mission type has an EndPoint 200 units ahead of its root. Mission 1 (index 0) puts
        // it at (0, 0, 500).
        Solid("EndPoint", "EndPoint", new Vector3(0, 0, 200), root.transform);
        return root;
    }
}
