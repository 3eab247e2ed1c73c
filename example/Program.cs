using GameServices;
using Mirror;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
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
