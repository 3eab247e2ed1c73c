using System;
using System.Linq;
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the services' stand-in, loads scene 0 as the example builds it and runs its frames, 60 to a second.
/// </summary>
static class Match
{
    public static void Load(string page = "", string server = null, bool dev = false)
    {
        Program.StartServices();
        Environment.SetEnvironmentVariable("GAME_ADDRESS", server);
        GameData.isDev = dev;
        NetworkServer.active = false;
        NetworkClient.isConnected = false;
        Application.absoluteURL = page;
        Scene.Register();
        SceneManager.LoadScene(0);
    }

    public static void Run(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds * 60); i++)
        {
            Engine.Frame(1 / 60f);
        }
    }

    public static T Find<T>(string name) where T : Component
    {
        return UnityEngine.Object.FindObjectsOfType<T>().First(c => c.name == name);
    }
}
