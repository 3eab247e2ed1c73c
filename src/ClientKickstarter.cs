/*
 * Brings a browser client into a match. Start reads the match and player ids from the page URL's
 * query string into GameData. It then takes either the dev path (startTest, with dummy data) or
 * the normal path: ask the matchmaker for the game's port, point the SimpleWeb transport at it and
 * start the Mirror client. The normal path also fetches both players' profiles for names and
 * avatars, waits for the connection, hides the loading screen and colors the frames by role. A
 * separate watcher reloads the first scene if no SnakeController exists six seconds after Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mirror;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.Networking;
using UnityEngine.UI;
using MiniJSON;

public class ClientKickstarter : MonoBehaviour
{
    public const string GAME_NAME = "bubbleshooter";
    public GameObject loadingScreen;
    public GameObject helperScreen;
    public TMP_Text txtLoadingStatus;
    public Image masterImage;
    public Image clientImage;
    public TMP_Text masterNameTxt;
    public TMP_Text clientNameTxt;
    public Image masterFrame;
    public Image clientFrame;
    private const float RECONNECT_DELAY = 3f;
    /// <summary>
    /// With a value of 1 the loop in CoroutineUpdateGameData runs once: after a failed attempt
    /// reconnectAttempts becomes 1, which is not below 1, so it exits without waiting.
    /// </summary>
    private const int MAX_RECONNECT_ATTEMPTS = 1;

    void Start()
    {
        // Query values are stored as raw text with no URL decoding, and a missing key leaves the
        // GameData field null.
        string url = Application.absoluteURL;
        GameData.address = GetQueryParam(url, "address");
        GameData.user_id = GetQueryParam(url, "user_id");
        GameData.ownerId = GetQueryParam(url, "owner_id");
        GameData.joinerId = GetQueryParam(url, "joiner_id");

        if (GameData.isDev)
        {
            StartCoroutine(startTest());
        }
        else
        {
            StartCoroutine(CoroutineUpdateGameData());
        }
        StartCoroutine(CoroutineKickstarterWatcher());
    }

    void Update()
    {
    }

    public Color playerColor = Color.green;
    public Color enemyColor = Color.red;

    private bool isReconnecting = false;
    private int reconnectAttempts = 0;


    /// <summary>
    /// Does the same port lookup as the normal path but with no error check, then DummyData fills
    /// in the ids, so user_id 1 plays as master (ownerId is "1") and any other id as joiner.
    /// </summary>
    IEnumerator startTest(int user_id = 1)
    {
        using var www = new WWW(Constants.MATCHMAKER_URL + "getGamePort?address=" + GameData.address + "&gameName=" + GAME_NAME);
        yield return www;

        string port = www.text;
        // Int32.Parse throws on a non-numeric body, which ends this coroutine before the client
        // starts.
        GameData.port = Int32.Parse(port);

        GameData.DummyData(user_id);
        NetworkManager.singleton.GetComponent<Mirror.SimpleWeb.SimpleWebTransport>().port = (ushort)GameData.port;
        NetworkManager.singleton.StartClient();
    }

    IEnumerator CoroutineKickstarterWatcher()
    {
        // We wait for 6 seconds before checking if the local player exists.
        // This is for when the player is not connected to the server.
        // During this period connection should have been made.
        yield return new WaitForSeconds(6f);

        // Any SnakeController in the scene counts as a spawned player, and none means the
        // connection never came up.
        SnakeController[] players = FindObjectsOfType<SnakeController>();
        if (players.Length == 0)
        {
            txtLoadingStatus.text = "Connection failed. Retrying...";
            yield return new WaitForSeconds(RECONNECT_DELAY);
            // Reloading build index 0 restarts the flow from that scene.
            SceneManager.LoadScene(0);
        }
        else
        {
            loadingScreen.SetActive(false);
        }
    }

    IEnumerator CoroutineUpdateGameData()
    {
        loadingScreen.SetActive(true);
        txtLoadingStatus.text = "Connecting...";

        reconnectAttempts = 0;

        while (reconnectAttempts < MAX_RECONNECT_ATTEMPTS)
        {
            using var www = new WWW(Constants.MATCHMAKER_URL + "getGamePort?address=" + GameData.address + "&gameName=" + GAME_NAME);
            yield return www;

            // An empty error means the port lookup succeeded; otherwise the status shows a server
            // error and the attempt counts as failed below.
            if (string.IsNullOrEmpty(www.error))
            {


                string port = www.text;
                GameData.port = Int32.Parse(port);


                NetworkManager.singleton.GetComponent<Mirror.SimpleWeb.SimpleWebTransport>().port = (ushort)GameData.port;

                NetworkManager.singleton.StartClient();

                // get data of owner via api

                using UnityWebRequest ownerDataReq = UnityWebRequest.Get(Constants.API_URL + "get_user_by_id.php?id=" + GameData.ownerId);
                using UnityWebRequest joinerDataReq = UnityWebRequest.Get(Constants.API_URL + "get_user_by_id.php?id=" + GameData.joinerId);

                yield return ownerDataReq.SendWebRequest();
                yield return joinerDataReq.SendWebRequest();

                // If either profile request fails or its JSON cannot be parsed, break leaves the
                // attempt loop entirely. That skips the connection wait and the retry count and
                // goes straight to hiding the loading screen.
                if (ownerDataReq.result == UnityWebRequest.Result.Success && joinerDataReq.result == UnityWebRequest.Result.Success)
                {
                    // Parse JSON response for both requests
                    try
                    {
                        UserProfile ownerProfile = JsonUtility.FromJson<UserProfile>(ownerDataReq.downloadHandler.text);
                        UserProfile joinerProfile = JsonUtility.FromJson<UserProfile>(joinerDataReq.downloadHandler.text);

                        // Set names
                        masterNameTxt.text = ownerProfile.username;
                        clientNameTxt.text = joinerProfile.username;

                        // Load profile images (asynchronously)
                        StartCoroutine(LoadProfileImage(ownerProfile.x_profile_url, masterImage));
                        StartCoroutine(LoadProfileImage(joinerProfile.x_profile_url, clientImage));
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("Error fetching data: " + e.Message);
                        break;
                    }
                }
                else
                {
                    Debug.LogError("Error fetching data: " + ownerDataReq.error + ", " + joinerDataReq.error);
                    break;
                }



                // The fixed 3 s pause comes first and the 10 s timeout is counted from after it,
                // so the connection gets about 13 s once the profiles are loaded.
                yield return new WaitForSeconds(3f);

                float connectionTimeout = 10f;
                float startTime = Time.time;

                while (!NetworkClient.isConnected)
                {
                    if (Time.time - startTime > connectionTimeout)
                    {
                        txtLoadingStatus.text = "Connection failed. Please try again later.";
                        // This break only leaves the polling loop; the isConnected check below
                        // then counts the attempt as failed.
                        break;
                    }
                    yield return null;
                }
            }
            else
            {
                txtLoadingStatus.text = "Server error 500";
            }

            if (!NetworkClient.isConnected)
            {
                reconnectAttempts++;
                if (reconnectAttempts < MAX_RECONNECT_ATTEMPTS)
                {
                    txtLoadingStatus.text = $"Reconnecting... Attempt {reconnectAttempts}/{MAX_RECONNECT_ATTEMPTS}";
                    yield return new WaitForSeconds(RECONNECT_DELAY);
                }
            }
            else
            {
                break;
            }
        }
        loadingScreen.SetActive(false);

        // Frames are recolored only when the avatar image is assigned: the local player's side
        // gets playerColor and the other side enemyColor, chosen by isMaster.
        if (masterImage != null)
        {
            // Swap the color of the frames
            if (GameData.isMaster)
            {
                masterFrame.color = playerColor;
                clientFrame.color = enemyColor;
            }
            else
            {
                masterFrame.color = enemyColor;
                clientFrame.color = playerColor;
            }
        }

        if (helperScreen != null)
        {
            helperScreen.SetActive(true);
        }
        yield return new WaitForSeconds(3f);
        if (helperScreen != null)
        {
            helperScreen.SetActive(false);
        }
    }

    /// <summary>
    /// Turns the downloaded texture into a full-size sprite pivoted at its center and assigns it to
    /// the Image; on failure it only logs, and the old sprite stays.
    /// </summary>
    IEnumerator LoadProfileImage(string url, Image imageComponent)
    {
        using UnityWebRequest imageRequest = UnityWebRequestTexture.GetTexture(url);
        yield return imageRequest.SendWebRequest();

        if (imageRequest.result == UnityWebRequest.Result.Success)
        {
            Texture2D texture = ((DownloadHandlerTexture)imageRequest.downloadHandler).texture;
            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            imageComponent.sprite = sprite;
        }
        else
        {
            Debug.LogError("Error loading image from " + url + ": " + imageRequest.error);
        }
    }

    /// <summary>
    /// Returns the value for key from the query string, or null. Example:
    /// "...?address=abc&amp;user_id=7" with key user_id splits into address=abc and user_id=7 and
    /// returns "7". A pair with no '=' or with a second '=' is skipped, and only the text between
    /// the first and second '?' is searched.
    /// </summary>
    string GetQueryParam(string url, string key)
    {
        if (!url.Contains("?")) return null;

        string[] parts = url.Split('?')[1].Split('&');
        foreach (string part in parts)
        {
            string[] keyValue = part.Split('=');
            if (keyValue.Length == 2 && keyValue[0] == key)
                return keyValue[1];
        }

        return null;
    }
}
