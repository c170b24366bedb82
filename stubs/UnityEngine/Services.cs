// Stand-in for the Unity engine (UnityEngine), not rebuilt: saved settings, logging, the
// application, the screen, sound, cameras and renderers. Nothing is drawn or played: what a player
// would see or hear of these is printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Kept in a plain text file, a "key&lt;tab&gt;value" line each: the path in PLAYERPREFS_FILE, else playerprefs.txt.</summary>
    public static class PlayerPrefs
    {
        /// <summary>
        /// Unlike Unity, which keeps PlayerPrefs in platform storage and writes them on Save or at
        /// quit, this stub rewrites its whole text file on every SetInt, so a value survives a
        /// scene reload at once.
        /// </summary>
        static readonly Dictionary<string, int> values = new Dictionary<string, int>();
        static string loadedFrom;

        static string Path => Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.txt";

        static void Load()
        {
            if (loadedFrom == Path) return;
            loadedFrom = Path;
            values.Clear();
            if (!File.Exists(Path)) return;
            foreach (var line in File.ReadAllLines(Path))
            {
                int tab = line.LastIndexOf('\t');
                if (tab > 0 && int.TryParse(line.Substring(tab + 1), out int v)) values[line.Substring(0, tab)] = v;
            }
        }

        public static int GetInt(string key, int defaultValue)
        {
            Load();
            return values.TryGetValue(key, out int v) ? v : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Load();
            values[key] = value;
            File.WriteAllLines(Path, values.Select(p => p.Key + "\t" + p.Value));
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine("Log: " + message);

        public static void LogError(object message, Object context) => Console.WriteLine("Error: " + message + " (" + context?.name + ")");
    }

    public static class Application
    {
        public static void OpenURL(string url) => Console.WriteLine("Open URL: " + url);

        public static void Quit()
        {
            Console.WriteLine("Application quit");
            Engine.Quitted = true;
        }
    }

    public static class Screen
    {
        public static int sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    public class AudioClip : Object
    {
        public AudioClip(string name)
        {
            this.name = name;
        }
    }

    public class AudioSource : Behaviour
    {
        public float pitch = 1f;

        /// <summary>
        /// volumeScale and pitch are ignored here, while Unity scales a one-shot's loudness by
        /// volumeScale and its playback speed by pitch.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (AudioListener.volume > 0f) Console.WriteLine("Sound: " + (clip ? clip.name : "none"));
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float[] layerCullDistances = new float[32];

        public static Camera main => Engine.objects
            .Where(g => g.activeInHierarchy && g.tag == "MainCamera")
            .Select(g => g.GetComponent<Camera>())
            .FirstOrDefault(c => c != null && c.enabled);
    }

    public static class LayerMask
    {
        static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        /// <summary>
        /// Only the built-in layer names resolve here. A layer defined in a project's settings
        /// gives -1, where Unity returns its index.
        /// </summary>
        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(builtIn, layerName);
    }

    /// <summary>Draws and culls nothing, so it counts as seen while it is enabled.</summary>
    public class Renderer : Component
    {
        bool enabledField = true;

        public bool enabled
        {
            get => enabledField;
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                Engine.SendAll(gameObject, value ? "OnBecameVisible" : "OnBecameInvisible", null);
            }
        }
    }

    public class Canvas : Behaviour
    {
    }

    public class ParticleSystem : Component
    {
        public float rateOverTime;

        public EmissionModule emission => new EmissionModule { system = this };

        public struct EmissionModule
        {
            internal ParticleSystem system;

            public float rateOverTime
            {
                get => system.rateOverTime;
                set => system.rateOverTime = value;
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        float fill = 1f;

        public float fillAmount
        {
            get => fill;
            set => fill = Mathf.Clamp(value, 0f, 1f);
        }
    }
}
