// Stand-in for the game's web services, the matchmaker, the API and the validator: one small HTTP
// server on 127.0.0.1 whose answers come from services.json (the games and the users) and from what
// the validator was told. The avatars are one blank placeholder PNG, served under each user's name.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace GameServices
{
    public static class Services
    {
        static string url;
        public static readonly ConcurrentDictionary<string, string> finalized = new ConcurrentDictionary<string, string>(); // address: the finalize query
        static JsonElement data;

        /// <summary>
        /// Starts the server once, on a free port, and returns its address.
        /// </summary>
        public static string Start()
        {
            if (url != null) return url;
            data = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "services.json"))).RootElement;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Task.Run(async () =>
            {
                while (true) Answer(await listener.GetContextAsync());
            });
            return url = $"http://127.0.0.1:{port}/";
        }

        static JsonElement? Find(string list, string key, string value)
        {
            return data.GetProperty(list).EnumerateArray().Cast<JsonElement?>().FirstOrDefault(e => e.Value.GetProperty(key).GetString() == value);
        }

        static void Answer(HttpListenerContext context)
        {
            var query = context.Request.QueryString;
            JsonElement? game = Find("games", "address", query["address"]);
            JsonElement? user = Find("users", "id", query["id"]);
            int status = 200;
            byte[] body = Array.Empty<byte>();
            switch (context.Request.Url.Segments.Last())
            {
                case "getGamePort":
                    if (game == null) status = 500;
                    else body = Encoding.UTF8.GetBytes(game.Value.GetProperty("port").ToString());
                    break;
                case "get_user_by_id.php":
                    if (user == null) status = 404;
                    else
                    {
                        var profile = JsonSerializer.Deserialize<Dictionary<string, string>>(user.Value.GetRawText());
                        profile["x_profile_url"] = url + profile["x_profile_url"];
                        body = JsonSerializer.SerializeToUtf8Bytes(profile);
                    }
                    break;
                case "get_bet_by_address.php":
                    if (game == null) status = 404;
                    else body = Encoding.UTF8.GetBytes(game.Value.GetProperty("bet").GetRawText());
                    break;
                case "get_game_completed.php":
                    body = Encoding.UTF8.GetBytes(finalized.ContainsKey(query["address"] ?? "") ? "1" : "0");
                    break;
                case "finalize":
                    if (query["gameAddress"] == null) status = 400;
                    else
                    {
                        finalized[query["gameAddress"]] = context.Request.Url.Query;
                        Console.WriteLine("validator: finalize" + context.Request.Url.Query);
                    }
                    break;
                default:
                    if (context.Request.Url.AbsolutePath.StartsWith("/avatar/")) body = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "avatar.png"));
                    else status = 404;
                    break;
            }
            context.Response.StatusCode = status;
            context.Response.OutputStream.Write(body);
            context.Response.Close();
        }
    }
}
