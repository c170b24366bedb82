// The player's input: typed commands, one a line, run against the open scene.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Each command is one line: the first word picks the action and the remaining words are its
/// arguments. Numbers are parsed in the invariant culture, so "0.5" reads the same on every
/// machine. Game time only advances inside the commands that run frames: wait, press, touch and
/// drag.
/// </summary>
public static class Runner
{
    /// <summary>
    /// Commands step the game at 60 frames per game second, and Engine.Frame scales each step by
    /// Time.timeScale.
    /// </summary>
    public const float FrameTime = 1f / 60;
    static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

    /// <summary>Runs one command; false when the player ends.</summary>
    public static bool Run(string line)
    {
        line = line.Trim();
        // Blank lines and lines starting with # are skipped without an echo. Returning true keeps
        // Main reading.
        if (line.Length == 0 || line.StartsWith("#")) return true;
        // Each command is echoed with the game time at which it starts, for example "[2.50] > wait
        // 1".
        Console.WriteLine("[" + Time.time.ToString("0.00", Invariant) + "] > " + line);
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // rest keeps everything after the first word, inner spaces included. This lets enter,
        // exit, hit and show name objects such as "Main Camera", which the space-split words would
        // break apart.
        string rest = line.Substring(words[0].Length).Trim();
        try
        {
            switch (words[0])
            {
                case "quit": return false;
                // "wait" with no number passes 0 seconds, and Frames still runs one frame.
                case "wait": Frames(Seconds(words, 1)); break;
                case "press": Press(words); break;
                case "touch": Touch(words); break;
                case "drag": Drag(words); break;
                case "click": Click(words); break;
                case "enter": Contact(rest, "OnTriggerEnter"); break;
                case "exit": Contact(rest, "OnTriggerExit"); break;
                case "hit": Contact(rest, "OnCollisionEnter"); break;
                case "show": if (rest.Length == 0) ShowScreen(); else ShowObject(rest); break;
                default: Console.WriteLine("Unknown command: " + words[0]); break;
            }
        }
        catch (FormatException)
        {
            Console.WriteLine("Bad number in: " + line);
        }
        // This becomes false once the game has quit during this command, which ends the loop in
        // Main.
        return !Engine.Quitted;
    }

    /// <summary>
    /// A missing argument counts as 0 seconds.
    /// </summary>
    static float Seconds(string[] words, int index) => words.Length > index ? float.Parse(words[index], Invariant) : 0f;

    static void Frames(float seconds)
    {
        // Seconds become whole frames, with at least one. For example, 0.5 / (1/60) = 30 frames,
        // 0.001 rounds to 0 and is raised to 1, and a negative value also gives 1.
        int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
        for (int i = 0; i < frames && !Engine.Quitted; i++) Engine.Frame(FrameTime);
    }

    static void Press(string[] words)
    {
        // Keys are joined by "+": "press W+Space 2" holds both keys for 120 frames. With no key
        // named, only the frames run.
        var keys = words.Length > 1 ? words[1].Split('+') : new string[0];
        foreach (var name in keys)
        {
            // Enum.TryParse also accepts numbers such as "99", so IsDefined rejects values that
            // name no key. Unknown names are reported and the other keys are still held.
            if (!Enum.TryParse(name, out KeyCode key) || !Enum.IsDefined(key)) Console.WriteLine("Unknown key: " + name);
            else Engine.Keys.Add(key);
        }
        Frames(Seconds(words, 2));
        // Both key sets are cleared, so the same key pressed by the next command counts as newly
        // down again.
        Engine.ReleaseKeys();
    }

    static void Touch(string[] words)
    {
        // The first SimpleTouchController in scene order is used. Objects also lists inactive
        // objects, so the joystick's object need not be active.
        var stick = Engine.Objects.Select(g => g.GetComponent<SimpleTouchController>()).FirstOrDefault(s => s != null);
        if (stick == null)
        {
            Console.WriteLine("No joystick in this scene");
            return;
        }
        // The setter clamps each axis to -1..1, so "touch 0 2 1" holds the stick fully up, at (0,
        // 1), for one second before it is released to zero.
        stick.GetTouchPosition = new Vector2(float.Parse(words[1], Invariant), float.Parse(words[2], Invariant));
        Frames(Seconds(words, 3));
        stick.GetTouchPosition = Vector2.zero;
    }

    static void Drag(string[] words)
    {
        // One finger moves by the given horizontal delta on every frame of the drag. It is lifted
        // afterwards by clearing the list.
        Engine.Touches.Add(new UnityEngine.Touch { phase = TouchPhase.Moved, deltaPosition = new Vector2(float.Parse(words[1], Invariant), 0) });
        Frames(Seconds(words, 2));
        Engine.Touches.Clear();
    }

    /// <summary>Finds an object of the open scene by name, an active one first.</summary>
    static GameObject Find(string name)
    {
        // OrderBy is stable, so active objects come first and scene order decides ties within each
        // group.
        var found = Engine.Objects.Where(g => g.name == name).OrderBy(g => g.activeInHierarchy ? 0 : 1).FirstOrDefault();
        if (found == null) Console.WriteLine("No object named " + name);
        return found;
    }

    static void Click(string[] words)
    {
        string target = words.Length > 1 ? words[1] : "";
        string arg = words.Length > 2 ? words[2] : null;
        // The split is at the last dot, so "Panel.SetActive" targets the method SetActive on
        // Panel. A target without a dot searches every MainMenu_handler and canvas_handler in the
        // scene.
        int dot = target.LastIndexOf('.');
        object[] candidates;
        if (dot < 0)
        {
            candidates = Engine.Objects.SelectMany(g => g.GetComponents<Component>()).Where(c => c is MainMenu_handler || c is canvas_handler).ToArray();
        }
        else
        {
            var go = Find(target.Substring(0, dot));
            if (go == null) return;
            // The GameObject itself is a candidate ahead of its components. This makes "click
            // Panel.SetActive false" work, with Convert.ChangeType turning "false" into a bool.
            candidates = new object[] { go }.Concat(go.GetComponents<Component>()).ToArray();
            target = target.Substring(dot + 1);
        }
        foreach (var candidate in candidates)
        {
            // The first public instance method with this name and a matching count of parameters
            // (0 or 1) is taken. Overloads with the same count are picked in reflection order.
            var method = candidate.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => m.Name == target && m.GetParameters().Length == (arg == null ? 0 : 1));
            if (method == null) continue;
            var args = arg == null ? null : new[] { Convert.ChangeType(arg, method.GetParameters()[0].ParameterType, Invariant) };
            try
            {
                method.Invoke(candidate, args);
            }
            catch (TargetInvocationException e)
            {
                // An exception thrown inside the invoked method is reported once per place, and
                // the command still ends normally.
                Engine.Report(e, candidate.GetType().Name + "." + target);
            }
            // Only the first candidate that has a matching method is invoked.
            return;
        }
        Console.WriteLine("No button " + target + (arg == null ? "" : " taking " + arg));
    }

    /// <summary>The flown helicopter: the main camera's target.</summary>
    public static GameObject Helicopter()
    {
        var follow = Camera.main?.GetComponent<FollowTargetCamera>();
        // Target is tested with Unity's bool conversion, so a destroyed target gives null just as
        // a missing one does.
        return follow != null && follow.Target ? follow.Target.gameObject : null;
    }

    // A contact needs both objects active, their colliders on and their bodies taking collisions.
    static bool Touchable(GameObject go)
    {
        var collider = go.GetComponent<Collider>();
        var body = go.GetComponent<Rigidbody>();
        // The body is optional, but a Collider is required. Without one the object takes no
        // contacts at all.
        return go.activeInHierarchy && collider != null && collider.enabled && (body == null || body.detectCollisions);
    }

    static void Contact(string name, string message)
    {
        var heli = Helicopter();
        var other = Find(name);
        if (heli == null) Console.WriteLine("No helicopter is flown");
        if (heli == null || other == null) return;
        if (!Touchable(heli) || !Touchable(other))
        {
            // When the helicopter cannot be touched, its own name is printed even if the other
            // object also fails.
            Console.WriteLine("No contact: " + (Touchable(heli) ? name : heli.name) + " takes none now");
            return;
        }
        bool collision = message == "OnCollisionEnter";
        // Both sides receive the message, each about the other, and the other object is told
        // first. OnCollisionEnter gets a Collision built from the partner, while the trigger
        // messages get the partner's Collider.
        Engine.SendAll(other, message, collision ? new Collision(heli) : (object)heli.GetComponent<Collider>());
        Engine.SendAll(heli, message, collision ? new Collision(other) : (object)other.GetComponent<Collider>());
    }

    static void ShowScreen()
    {
        Console.WriteLine("Scene: " + Engine.SceneName);
        // Only a top-level object named "Canvas" is listed. A scene without one prints just the
        // scene name.
        var canvas = Engine.Objects.FirstOrDefault(g => g.name == "Canvas" && g.transform.parent == null);
        if (canvas == null) return;
        // Every active descendant of the Canvas is listed in scene object order, not in tree
        // order.
        foreach (var go in Engine.Objects.Where(g => g != canvas && g.activeInHierarchy && IsUnder(g.transform, canvas.transform)))
        {
            string line = "  " + go.name;
            var text = go.GetComponent<UnityEngine.UI.Text>();
            var image = go.GetComponent<UnityEngine.UI.Image>();
            var hidden = go.GetComponent<Canvas>();
            // Text is shown only while its component is enabled. A fill amount is printed for
            // every Image, and a child Canvas that is switched off is flagged.
            if (text != null && text.enabled) line += " \"" + text.text + "\"";
            if (image != null) line += " [fill " + image.fillAmount.ToString("0.000", Invariant) + "]";
            if (hidden != null && !hidden.enabled) line += " [canvas off]";
            Console.WriteLine(line);
        }
    }

    static bool IsUnder(Transform t, Transform root)
    {
        // The loop walks up the parent chain from t, and t itself counts as under root.
        for (; t != null; t = t.parent) if (t == root) return true;
        return false;
    }

    static void ShowObject(string name)
    {
        var go = Find(name);
        if (go == null) return;
        // There are three states: active, active but with an inactive parent, and inactive.
        Console.WriteLine(go.name + ": " + (go.activeInHierarchy ? "active" : go.activeSelf ? "active, parent inactive" : "inactive")
            + ", tag " + go.tag + ", position " + go.transform.position + ", rotation " + go.transform.rotation);
        foreach (var c in go.GetComponents<Component>().Where(c => !(c is Transform)))
        {
            // Public fields and non-indexed properties are listed, except those declared on
            // UnityEngine.Object or Component, such as name, gameObject and transform.
            var values = c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)
                .Where(f => f.DeclaringType != typeof(UnityEngine.Object))
                .Select(f => f.Name + "=" + Format(f.GetValue(c)))
                .Concat(c.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .Where(p => p.GetIndexParameters().Length == 0 && p.DeclaringType != typeof(Component) && p.DeclaringType != typeof(UnityEngine.Object))
                    .Select(p => p.Name + "=" + Read(p, c)));
            Console.WriteLine("  " + c.GetType().Name + ": " + string.Join(", ", values));
        }
    }

    static string Read(PropertyInfo p, object target)
    {
        try
        {
            return Format(p.GetValue(target));
        }
        catch (TargetInvocationException e)
        {
            // A getter that throws shows only the exception type, so one bad property does not
            // stop the listing.
            return "(" + e.InnerException.GetType().Name + ")";
        }
    }

    static string Format(object value)
    {
        // Unity objects are checked first and printed by name. A destroyed one is false under
        // Unity's bool conversion and prints "null".
        if (value is UnityEngine.Object o) return o ? o.name : "null";
        if (value == null) return "null";
        // "0.###" drops trailing zeros: 1.23456 prints "1.235" and 2f prints "2".
        if (value is float f) return f.ToString("0.###", Invariant);
        if (value is string s) return "\"" + s + "\"";
        // Strings are matched before IEnumerable because a string is enumerable too. Lists show at
        // most 16 items, each formatted recursively.
        if (value is IEnumerable list) return "[" + string.Join(", ", list.Cast<object>().Take(16).Select(Format)) + "]";
        return Convert.ToString(value, Invariant);
    }
}
