// The start: opens the garage and runs the typed commands (or a piped file) until quit, the end of
// input or Application.Quit.
using System;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        SceneManager.LoadScene(Scenes.Garage);
        string line;
        while ((line = Console.ReadLine()) != null && Runner.Run(line))
        {
        }
    }
}
