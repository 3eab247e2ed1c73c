using System;
using System.Collections;
using UnityEngine;
using Mirror;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

/// <summary>
/// Starts the server when the environment variable GAME_ADDRESS names a game: looks up its port,
/// listens on it, then loads the game's bet. Without it the process is only a player's client.
/// </summary>
public class ServerKickstarter : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        string address = Environment.GetEnvironmentVariable("GAME_ADDRESS");
        if (string.IsNullOrEmpty(address)) return;
        GameData.address = address;
        StartCoroutine(CoroutineStartServer(address));
    }

    IEnumerator CoroutineStartServer(string address)
    {
        using var www = new WWW(Constants.MATCHMAKER_URL + "getGamePort?address=" + address + "&gameName=" + ClientKickstarter.GAME_NAME);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError("Error fetching port: " + www.error);
            yield break;
        }

        GameData.port = Int32.Parse(www.text);
        NetworkManager.singleton.GetComponent<Mirror.SimpleWeb.SimpleWebTransport>().port = (ushort)GameData.port;
        NetworkManager.singleton.StartServer();

        using UnityWebRequest betReq = UnityWebRequest.Get(Constants.API_URL + "get_bet_by_address.php?address=" + address);
        yield return betReq.SendWebRequest();
        if (betReq.result == UnityWebRequest.Result.Success)
        {
            GameData.betData = JsonUtility.FromJson<Bet>(betReq.downloadHandler.text);
        }
        else
        {
            Debug.LogError("Error fetching data: " + betReq.error);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
