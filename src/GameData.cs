/*
 * Holds match state shared across scenes as static fields: the service base URLs, the match and
 * player ids read at startup, the port found by lookup and the bet loaded by the server. The
 * serializable classes are shapes for JsonUtility, which fills only fields whose names match the
 * JSON keys.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;


public static class Constants
{
    public static string VALIDATOR_URL = "https://validator.game.example/";
    public static string MATCHMAKER_URL = "https://matchmaker.game.example/";
    public static string API_URL = "https://api.game.example/v1/";
}

public static class GameData
{
    public static Bet betData;

    public static bool isMaster
    {
        // The local player is master when their id string equals the owner's id string.
        get => ownerId == user_id;
    }

    /// <summary>
    /// Test values for the dev path: user_id 1 becomes master because ownerId is "1", and any other
    /// id plays as joiner.
    /// </summary>
    public static void DummyData(int user_id = 1)
    {
        address = "DummyGameAddress1111111111111111111111111111";
        id = "bubbles";
        ownerId = "1";
        joinerId = "2";
        GameData.user_id = user_id.ToString();
        pubkey = user_id.ToString();
        wager = 100;
    }
    public static string id = "";
    public static string ownerId = "";
    public static string joinerId = "";
    public static string address = "";
    public static int port = 5000;
    public static string user_id = "";
    public static string pubkey = "";
    public static int wager = 0;
    public static bool isDev = false; // Set this based on environment
}

[System.Serializable]
public class UserProfile
{
    public string id;
    public string username;          // from the database
    public string bio;
    public string x_profile_url;     // from the database (used as image source)
}

[System.Serializable]
public class Leaderboard
{
    public string master;
    public string client;
}

[System.Serializable]
public class Submission
{
    public string gameAddress;
    public string game_id;
    public string playerType;
    public string username;
    public string winner;
    public int score;
    public Leaderboard leaderboard;
    public string publicKey;
    public int wager;
}

[System.Serializable]
public class Bet
{
    public string id;
    public string address;
    public string owner;
    public string owner_id;
    public string joiner;
    public string joiner_id;
    public float wager;
}
