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
        Application.quit = false;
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

    public static void RunUntil(Func<bool> done)
    {
        for (int i = 0; i < 1200 && !done(); i++)
        {
            Engine.Frame(1 / 60f);
        }
    }

    /// <summary>
    /// Joins game A as the given user, with the server here, and plays until the countdown is over.
    /// </summary>
    public static SnakeController Start(string user = "1")
    {
        Load("?address=GameA&user_id=" + user + "&owner_id=1&joiner_id=2", "GameA");
        Run(0.2f);
        Program.Join();
        Run(11.1f);
        return NetworkClient.localPlayer.GetComponent<SnakeController>();
    }

    /// <summary>
    /// Steers the snake down into the opponent's and plays until the validator has answered.
    /// </summary>
    public static void Crash(SnakeController snake)
    {
        RunUntil(() => snake.snakePieces[0].transform.position.x == 24);
        Input.Press(KeyCode.DownArrow);
        RunUntil(() => NetGameManager.instance.gameOver);
        Run(0.1f);
    }

    public static int Played(string clip)
    {
        return SFXManager.instance.audioSource.played.Count(c => c.name == clip);
    }

    public static T Find<T>(string name) where T : Component
    {
        return UnityEngine.Object.FindObjectsOfType<T>().First(c => c.name == name);
    }
}
