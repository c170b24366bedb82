// Stand-in for the Unity engine (UnityEngine), not rebuilt: the player loop, scenes, time and input.
// Engine is not the engine's API: it is what the player in player/ calls to drive frames, lay out
// scenes and hold keys and touches.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Timer> timers = new List<Timer>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static AsyncOperation pendingLoad;
        internal static bool loading, inFixed;
        internal static double time, frameDelta, fixedTime;
        internal static int frameCount;
        static readonly HashSet<string> reported = new HashSet<string>();
        static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();

        /// <summary>The keys held now; a key put in here is down in the next frame only.</summary>
        public static readonly HashSet<KeyCode> Keys = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> lastKeys = new HashSet<KeyCode>();

        /// <summary>Lets go of every key, so that the next press is down again.</summary>
        public static void ReleaseKeys()
        {
            Keys.Clear();
            lastKeys.Clear();
        }

        /// <summary>The fingers on the screen now.</summary>
        public static readonly List<Touch> Touches = new List<Touch>();

        public static string SceneName { get; internal set; }

        public static bool Quitted { get; internal set; }

        /// <summary>Every object of the open scene, children included, prefab assets left out.</summary>
        public static IEnumerable<GameObject> Objects => objects.Where(g => !g.destroyed);

        /// <summary>Keeps an object tree as a prefab asset: out of the scene, and no script calls.</summary>
        public static GameObject Asset(GameObject root)
        {
            foreach (var go in root.Tree())
            {
                go.asset = true;
                objects.Remove(go);
            }
            return root;
        }

        /// <summary>Runs one frame of dt seconds (scaled by Time.timeScale).</summary>
        public static void Frame(float dt)
        {
            frameCount++;
            RunStarts();
            double scaled = dt * Time.timeScale, end = time + scaled;
            while (fixedTime + Time.fixedDeltaTime <= end + 1e-7)
            {
                inFixed = true;
                time = fixedTime += Time.fixedDeltaTime;
                ForEach("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
                inFixed = false;
                RunStarts();
            }
            time = end;
            frameDelta = scaled;
            ForEach("Update");
            RunTimers();
            foreach (var c in coroutines.ToList())
                if (coroutines.Contains(c) && c.frame < frameCount && c.due <= time + 1e-6) Step(c);
            ForEach("LateUpdate");
            foreach (var obj in destroyQueue.ToList()) DestroyNow(obj);
            destroyQueue.Clear();
            lastKeys = new HashSet<KeyCode>(Keys);
            if (pendingLoad != null && pendingLoad.allowSceneActivation) SceneManagement.SceneManager.LoadScene(pendingLoad.sceneName);
        }

        internal static void Add(GameObject go)
        {
            if (!objects.Contains(go)) objects.Add(go);
        }

        internal static IEnumerable<MonoBehaviour> Scripts(GameObject go) => go.components.OfType<MonoBehaviour>().ToList();

        /// <summary>Awake (once) and OnEnable for the scripts that have just become active.</summary>
        internal static void Activate(GameObject root)
        {
            foreach (var go in root.Tree().ToList())
            {
                foreach (var mb in Scripts(go))
                {
                    if (go.asset || go.destroyed || !go.activeInHierarchy) break;
                    if (!mb.awoken)
                    {
                        mb.awoken = true;
                        Send(mb, "Awake");
                    }
                    if (mb.enabled && !mb.live && go.activeInHierarchy)
                    {
                        mb.live = true;
                        Send(mb, "OnEnable");
                    }
                }
            }
        }

        internal static void Deactivate(GameObject root)
        {
            foreach (var go in root.Tree().ToList())
            {
                foreach (var mb in Scripts(go).Where(m => m.live))
                {
                    mb.live = false;
                    coroutines.RemoveAll(c => c.owner == mb);
                    Send(mb, "OnDisable");
                }
            }
        }

        static void RunStarts()
        {
            foreach (var go in objects.ToList())
                foreach (var mb in Scripts(go))
                    if (mb.live && !mb.started && go.activeInHierarchy)
                    {
                        mb.started = true;
                        Send(mb, "Start");
                    }
        }

        static void ForEach(string message)
        {
            foreach (var go in objects.ToList())
                foreach (var mb in Scripts(go))
                    if (mb.live && mb.started && go.activeInHierarchy) Send(mb, message);
        }

        /// <summary>Sends a message to every awake script on the object.</summary>
        public static void SendAll(GameObject go, string message, object arg)
        {
            if (go.asset || loading) return;
            foreach (var mb in Scripts(go))
                if (mb.awoken && !mb.destroyed) Send(mb, message, arg, true);
        }

        /// <summary>Calls a script's method by name, private or public, as the engine's messages do.</summary>
        internal static void Send(MonoBehaviour mb, string message, object arg = null, bool withArg = false)
        {
            var type = mb.GetType();
            if (!methods.TryGetValue((type, message, withArg), out var method))
            {
                for (var t = type; t != null && method == null; t = t.BaseType)
                {
                    var found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(m => m.Name == message).ToList();
                    method = found.FirstOrDefault(m => withArg && m.GetParameters().Length == 1) ?? found.FirstOrDefault(m => m.GetParameters().Length == 0);
                }
                methods[(type, message, withArg)] = method;
            }
            if (method == null) return;
            try
            {
                method.Invoke(mb, method.GetParameters().Length == 1 ? new[] { arg } : null);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException, type.Name + "." + message);
            }
        }

        /// <summary>Prints an exception once for each place it comes from, as the console collapses repeats.</summary>
        public static void Report(Exception e, string where)
        {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            if (reported.Add(where + e.GetType() + e.Message + e.StackTrace?.Split('\n')[0]))
                Console.WriteLine("Exception in " + where + ": " + e.GetType().Name + ": " + e.Message);
        }

        internal static void AddTimer(MonoBehaviour owner, string method, float delay, float repeat)
        {
            timers.Add(new Timer { owner = owner, method = method, due = time + delay, repeat = repeat });
        }

        static void RunTimers()
        {
            while (true)
            {
                var next = timers.Where(t => t.due <= time + 1e-6).OrderBy(t => t.due).FirstOrDefault();
                if (next == null) return;
                if (next.repeat > 0) next.due += next.repeat;
                else timers.Remove(next);
                if (next.owner.destroyed) timers.Remove(next);
                else Send(next.owner, next.method);
            }
        }

        internal static void Step(Coroutine c)
        {
            c.frame = frameCount;
            try
            {
                if (!c.routine.MoveNext()) coroutines.Remove(c);
                else c.due = time + (c.routine.Current is WaitForSeconds w ? w.seconds : 0);
            }
            catch (Exception e)
            {
                coroutines.Remove(c);
                Report(e, c.owner.GetType().Name + " coroutine");
            }
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject root)
            {
                if (root.activeInHierarchy) Deactivate(root);
                foreach (var go in root.Tree().ToList())
                    foreach (var mb in Scripts(go).Where(m => m.awoken)) Send(mb, "OnDestroy");
                root.t.parentField?.children.Remove(root.t);
                foreach (var go in root.Tree().ToList())
                {
                    go.destroyed = true;
                    objects.Remove(go);
                    foreach (var c in go.components) c.destroyed = true;
                    timers.RemoveAll(t => t.owner.gameObject == go);
                    coroutines.RemoveAll(c => c.owner.gameObject == go);
                }
            }
            else if (obj is Component c)
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
        }

        internal static void Unload()
        {
            foreach (var go in objects.Where(g => g.t.parentField == null).ToList()) DestroyNow(go);
            destroyQueue.Clear();
            pendingLoad = null;
        }
    }

    internal class Timer
    {
        internal MonoBehaviour owner;
        internal string method;
        internal double due;
        internal float repeat;
    }

    public static class Time
    {
        public static float timeScale = 1f;

        public static float deltaTime => Engine.inFixed ? fixedDeltaTime : (float)Engine.frameDelta;

        /// <summary>
        /// fixedDeltaTime is fixed at 0.02 with no setter, unlike Unity, where 0.02 is only the
        /// default and the property can be set.
        /// </summary>
        public static float fixedDeltaTime => 0.02f;

        public static float time => (float)Engine.time;
    }

    /// <summary>
    /// Only these keys exist, and their numeric values differ from Unity's KeyCode, where for
    /// example Space is 32. Any other key name is unknown to the press command.
    /// </summary>
    public enum KeyCode
    {
        None, Space, Escape, Return, UpArrow, DownArrow, LeftArrow, RightArrow,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    /// <summary>
    /// Only phase and deltaPosition are kept, unlike Unity's Touch, which also carries position,
    /// fingerId and more.
    /// </summary>
    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 deltaPosition;
    }

    public static class Input
    {
        public static bool GetKey(KeyCode key) => Engine.Keys.Contains(key);

        public static bool GetKeyDown(KeyCode key) => Engine.Keys.Contains(key) && !Engine.lastKeys.Contains(key);

        public static float GetAxis(string axisName)
        {
            // Each axis jumps straight to -1, 0 or 1 with keys only, unlike Unity's default axes,
            // which ramp with sensitivity and gravity and also read joysticks.
            if (axisName == "Vertical") return Axis(KeyCode.W, KeyCode.UpArrow) - Axis(KeyCode.S, KeyCode.DownArrow);
            if (axisName == "Horizontal") return Axis(KeyCode.D, KeyCode.RightArrow) - Axis(KeyCode.A, KeyCode.LeftArrow);
            throw new ArgumentException("Input Axis " + axisName + " is not setup.");
        }

        static float Axis(KeyCode a, KeyCode b) => GetKey(a) || GetKey(b) ? 1f : 0f;

        public static int touchCount => Engine.Touches.Count;

        public static Touch GetTouch(int index) => Engine.Touches[index];
    }

    public class AsyncOperation
    {
        internal string sceneName;
        public bool allowSceneActivation = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The player's part: the layout that builds the scene of this name.</summary>
        public static void Register(string sceneName, Action layout) => Engine.scenes[sceneName] = layout;

        /// <summary>Replaces the open scene at once (the player's start and its tests).</summary>
        public static void LoadScene(string sceneName)
        {
            // The old scene is unloaded and the new one is built during this call, unlike Unity,
            // which finishes the load on the next frame. An unregistered name throws
            // KeyNotFoundException after the unload, whereas Unity logs an error.
            Engine.Unload();
            Engine.Quitted = false;
            Engine.SceneName = sceneName;
            Engine.loading = true;
            try
            {
                Engine.scenes[sceneName]();
            }
            finally
            {
                Engine.loading = false;
            }
            Console.WriteLine("Scene loaded: " + sceneName);
            foreach (var go in Engine.objects.Where(g => g.t.parentField == null).ToList()) Engine.Activate(go);
        }

        /// <summary>The scene replaces the open one at the end of the first frame that allows it.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!Engine.scenes.ContainsKey(sceneName)) throw new ArgumentException("Scene '" + sceneName + "' couldn't be loaded.");
            return Engine.pendingLoad = new AsyncOperation { sceneName = sceneName };
        }
    }
}
