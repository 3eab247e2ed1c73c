// Stand-in for Mirror's networking in host mode: this process holds the server and this player's
// client. The opponent's client runs elsewhere; the host (example/, tests/) adds and removes its player.
using System;
using UnityEngine;

namespace Mirror
{
    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;
        public GameObject playerPrefab;
        bool connecting;

        void Awake()
        {
            singleton = this;
        }

        public void StartServer()
        {
            NetworkServer.active = true;
            NetworkServer.port = GetComponent<SimpleWeb.SimpleWebTransport>().port;
        }

        public void StartClient()
        {
            connecting = true;
        }

        // The connection is settled in the frame after StartClient: it holds when a server of this
        // process listens on the transport's port, and the client then gets its player.
        void Update()
        {
            if (!connecting) return;
            connecting = false;
            if (NetworkServer.active && NetworkServer.port == GetComponent<SimpleWeb.SimpleWebTransport>().port)
            {
                NetworkClient.isConnected = true;
                NetworkClient.localPlayer = Instantiate(playerPrefab, playerPrefab.transform.position, Quaternion.identity);
            }
        }
    }

    public static class NetworkServer
    {
        public static bool active;
        internal static ushort port;

        public static void Spawn(GameObject obj) { }

        public static void Destroy(GameObject obj) => UnityEngine.Object.Destroy(obj);
    }

    public static class NetworkClient
    {
        public static bool isConnected;
        public static GameObject localPlayer;
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public bool isServer => NetworkServer.active;

        public bool isLocalPlayer => gameObject == NetworkClient.localPlayer;
    }

    public class ClientRpcAttribute : Attribute { }
}

namespace Mirror.SimpleWeb
{
    public class SimpleWebTransport : MonoBehaviour
    {
        public ushort port = 7778;
    }
}
