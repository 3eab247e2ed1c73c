// Stand-in for Unity's web requests (WWW, UnityEngine.Networking) and JsonUtility: real HTTP GETs
// through HttpClient, finished as soon as they are sent; JSON through System.Text.Json.
using System;
using System.Buffers.Binary;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        public string text;
        public string error;

        public WWW(string url)
        {
            UnityWebRequest request = UnityWebRequest.Get(url);
            request.SendWebRequest();
            text = request.downloadHandler.text;
            error = request.error;
        }

        public static string EscapeURL(string s) => Uri.EscapeDataString(s);

        public void Dispose() { }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Public properties are filled as well as fields here, where Unity's JsonUtility sets only
        /// serializable fields.
        /// </summary>
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { Success, ConnectionError, ProtocolError }

        static readonly HttpClient client = new HttpClient();
        string url;
        public Result result;
        public string error;
        public DownloadHandler downloadHandler = new DownloadHandler();

        public static UnityWebRequest Get(string uri) => new UnityWebRequest { url = uri };

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            try
            {
                HttpResponseMessage response = client.GetAsync(url).Result;
                downloadHandler.Receive(url, response.Content.ReadAsByteArrayAsync().Result);
                result = response.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                error = response.IsSuccessStatusCode ? null : "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                result = Result.ConnectionError;
                error = e.GetBaseException().Message;
            }
            return new UnityWebRequestAsyncOperation();
        }

        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation { }

    public class DownloadHandler
    {
        public string text { get; private set; } = "";

        internal virtual void Receive(string url, byte[] data) => text = Encoding.UTF8.GetString(data);
    }

    public class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture;

        // The size is read from the PNG's header; the texture is named after the file.
        internal override void Receive(string url, byte[] data)
        {
            base.Receive(url, data);
            if (data.Length >= 24)
            {
                // Only the width and height are read from fixed offsets of the PNG header, and the
                // pixels are never decoded, where Unity's handler loads the whole image into the
                // texture.
                texture = new Texture2D(BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(16)), BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(20)));
                texture.name = Path.GetFileName(new Uri(url).LocalPath);
            }
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
        {
            UnityWebRequest request = UnityWebRequest.Get(uri);
            request.downloadHandler = new DownloadHandlerTexture();
            return request;
        }
    }
}
