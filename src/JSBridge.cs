/*
 * Tells the hosting web page that the game is closing. It passes a JSON message with type
 * gameClose and the status number to the page function sendMessageToReact.
 */
using UnityEngine;
using MiniJSON;
using SimpleJSON;

public class JSBridge : MonoBehaviour
{
    public static JSBridge instance;
    private void Awake()
    {
        instance = this;
    }

    public void OnClose(int status)
    {
        // Send message to React
        string message = "{\"type\": \"gameClose\", \"status\": " + status + "}";
        Application.ExternalCall("sendMessageToReact", message);
    }

}
