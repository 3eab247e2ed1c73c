// The start: does Unity's part. Starts the game services' stand-in, builds scene 0 and runs its
// frames, 60 to a second of game time, doing the actions read from standard input, one a line:
// SECONDS ACTION [ARG], with key Up|Down|Left|Right, press NAME, release NAME, join, leave, click
// and show. Prints every change of a text, the sounds, the log and the calls to the page. Stops at
// the last line's time, or when the game quits.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GameServices;
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
    static int clipsPlayed;
    static GameObject opponent;

    /// <summary>
    /// Arguments: the page's address (?address=A&user_id=U&owner_id=O&joiner_id=J), --dev for the
    /// test join, --portrait for a screen taller than wide. GAME_ADDRESS starts the server here.
    /// </summary>
    public static void Main(string[] args)
    {
        StartServices();
        Application.absoluteURL = args.FirstOrDefault(a => !a.StartsWith("--")) ?? "";
        GameData.isDev = args.Contains("--dev");
        if (args.Contains("--portrait"))
        {
            Screen.width = 1080;
            Screen.height = 1920;
        }
        var actions = Console.In.ReadToEnd().Split('\n').Select(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries)).Where(a => a.Length > 1);

        TMP_Text.changed = text => Debug.Log(text.name + ": " + text.text.Replace("\n", " "));
        Scene.Register();
        SceneManager.LoadScene(0);
        foreach (string[] action in actions)
        {
            while (Time.time < float.Parse(action[0], CultureInfo.InvariantCulture) - 1e-4f)
            {
                Engine.Frame(1 / 60f);
                PrintSounds();
                if (Application.quit)
                {
                    Debug.Log("the game quit");
                    return;
                }
            }
            Debug.Log("> " + string.Join(" ", action.Skip(1)));
            Do(action[1], action.ElementAtOrDefault(2));
        }
    }

    static void Do(string action, string arg)
    {
        switch (action)
        {
            case "key":
                Input.Press(Enum.Parse<KeyCode>(arg + "Arrow"));
                break;
            case "press":
                Object.FindObjectsOfType<EventTrigger>().First(t => t.name == "Button" + arg).OnPointerDown(new PointerEventData());
                break;
            case "release":
                Object.FindObjectsOfType<EventTrigger>().First(t => t.name == "Button" + arg).OnPointerUp(new PointerEventData());
                break;
            case "join":
                opponent = Join();
                break;
            case "leave":
                Object.Destroy(opponent);
                break;
            case "click":
                foreach (Button button in Object.FindObjectsOfType<Button>())
                {
                    button.onClick.Invoke();
                }
                break;
            case "show":
                foreach (Transform t in Object.FindObjectsOfType<Transform>())
                {
                    Console.WriteLine("        " + t.name + " " + t.position + Shows(t));
                }
                break;
        }
    }

    static string Shows(Transform t)
    {
        string shown = "";
        if (t.GetComponent<TMP_Text>() is TMP_Text text) shown += " text \"" + text.text.Replace("\n", "\\n") + "\"";
        if (t.GetComponent<Image>() is Image image) shown += " image " + image.sprite?.name + " " + image.color;
        if (t.GetComponent<SpriteRenderer>() is SpriteRenderer sprite) shown += " sprite " + sprite.sprite?.name + " " + sprite.color + " scale " + t.localScale.x;
        if (t.GetComponent<CanvasGroup>() is CanvasGroup group) shown += " alpha " + group.alpha.ToString("F2");
        if (((RectTransform)t).sizeDelta != Vector2.zero) shown += " size " + ((RectTransform)t).sizeDelta;
        return shown;
    }

    static void PrintSounds()
    {
        List<AudioClip> played = SFXManager.instance.audioSource.played;
        for (; clipsPlayed < played.Count; clipsPlayed++)
        {
            Debug.Log("sound: " + played[clipsPlayed].name);
        }
    }

    /// <summary>
    /// The opponent's client joins: its player stands apart from ours, its snake across our way.
    /// </summary>
    public static GameObject Join()
    {
        return Object.Instantiate(NetworkManager.singleton.playerPrefab, new Vector3(15, -4), Quaternion.identity);
    }

    /// <summary>
    /// Starts the game services' stand-in and points the game at it.
    /// </summary>
    public static void StartServices()
    {
        string url = Services.Start();
        Constants.MATCHMAKER_URL = url + "matchmaker/";
        Constants.API_URL = url + "api/";
        Constants.VALIDATOR_URL = url + "validator/";
    }
}
