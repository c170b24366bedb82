using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>Opens a scene as the player does, with fresh saved progress, and runs its commands.</summary>
static class Play
{
    public static void Open(string scene, bool freshPrefs = true)
    {
        if (freshPrefs) Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.GetTempFileName());
        Console.SetOut(new StringWriter());
        Engine.ReleaseKeys();
        Engine.Touches.Clear();
        Scenes.Register();
        SceneManager.LoadScene(scene);
    }

    /// <summary>Runs the commands, a line each, and returns what the player printed.</summary>
    public static string Do(string commands)
    {
        var output = new StringWriter();
        Console.SetOut(output);
        foreach (var line in commands.Split('\n')) Runner.Run(line);
        return output.ToString();
    }

    public static GameObject Find(string name) => Engine.Objects.First(g => g.name == name);

    public static T Get<T>() => Engine.Objects.Select(g => g.GetComponent<T>()).First(c => c != null);
}
