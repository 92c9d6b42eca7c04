// Stand-in for the Hitbox site and for the XSplit services' hitbox calls, neither of which can be reached here.
// A small HTTP server on 127.0.0.1 that answers GET /userfromtoken/{token} and the posts to /hitbox/{method}
// from the accounts, games and ingests in hitbox-data.json. It issues tokens and stream keys, keeps channels,
// live media and chat lines in memory, prints what it changes and refuses a wrong password, token or user.
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Stubs
{
    public class HitboxSite : IDisposable
    {
        public class Channel
        {
            public string StreamKey { get; set; } = Guid.NewGuid().ToString("N");
            public string MediaStatus { get; set; }
            public string MediaCategoryId { get; set; }
            public List<string> ChatLines { get; } = new List<string>();
        }

        private readonly JObject data = JObject.Parse(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "hitbox-data.json")));
        private readonly Dictionary<string, string> tokenUsers = new Dictionary<string, string>();
        private readonly HttpListener listener = new HttpListener();

        public Dictionary<string, Channel> Channels { get; } = new Dictionary<string, Channel>();

        public HitboxSite(string url)
        {
            foreach (var account in data["accounts"].Where(m => (bool)m["channel"]))
                Channels[(string)account["user_name"]] = new Channel();
            listener.Prefixes.Add(url);
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                    Answer(await listener.GetContextAsync());
            });
        }

        static void Main(string[] args)
        {
            var url = args.Length > 0 ? args[0] : ConfigurationManager.AppSettings["HitboxSiteUrl"];
            new HitboxSite(url);
            Console.WriteLine($"Hitbox site stand-in listening on {url}");
            Thread.Sleep(Timeout.Infinite);
        }

        private void Answer(HttpListenerContext context)
        {
            var path = context.Request.Url.AbsolutePath.Trim('/').Split('/');
            JObject answer;
            if (path[0] == "userfromtoken")
                answer = tokenUsers.ContainsKey(path[1]) ? new JObject { ["user_name"] = tokenUsers[path[1]] } : null;
            else
                answer = Answer(path[1], JObject.Parse(new StreamReader(context.Request.InputStream).ReadToEnd()));
            var body = Encoding.UTF8.GetBytes((answer ?? new JObject { ["error"] = "refused" }).ToString());
            context.Response.StatusCode = answer == null ? 403 : 200;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        private JObject Answer(string method, JObject query)
        {
            var user = (string)query["username"];
            if (method == "GetOAuthInfo")
            {
                if (!data["accounts"].Any(m => (string)m["user_name"] == user && (string)m["password"] == (string)query["password"]))
                    return null;
                var token = Guid.NewGuid().ToString("N");
                tokenUsers[token] = user;
                Console.WriteLine($"hitbox: token issued to {user}");
                return new JObject { ["authToken"] = token };
            }
            if (method == "GetGames")
                return Numbered(data["games"].Where(m => ((string)m["category_name"]).IndexOf((string)query["query"], StringComparison.OrdinalIgnoreCase) >= 0));

            string tokenUser;
            var authtoken = (string)query["authtoken"] ?? "";
            if (!tokenUsers.TryGetValue(authtoken, out tokenUser) || tokenUser != user)
                return null;
            Channel channel;
            Channels.TryGetValue(user, out channel);
            switch (method)
            {
                case "GetStreamKey":
                    if (channel == null)
                        return new JObject { ["responseCode"] = "NO_CHANNEL" };
                    return new JObject
                    {
                        ["responseCode"] = "OK",
                        ["stream_default_ingest_url"] = data["ingests"][0]["ingest_url"],
                        ["stream_path"] = $"{user}?key={channel.StreamKey}"
                    };
                case "CreateChannel":
                    if (channel == null)
                    {
                        Channels[user] = new Channel();
                        Console.WriteLine($"hitbox: channel created for {user}");
                    }
                    return new JObject { ["responseCode"] = "OK" };
                case "GetBestIngest":
                    return Numbered(data["ingests"].OrderBy(m => (int)m["average_ping"]).Take(int.Parse((string)query["count"])));
            }
            if (channel == null)
                return null;
            switch (method)
            {
                case "UpdateLiveMedia":
                    channel.MediaStatus = (string)query["media_status"];
                    channel.MediaCategoryId = (string)query["media_category_id"];
                    Console.WriteLine($"hitbox: {user} live media = {channel.MediaStatus}, category {channel.MediaCategoryId}");
                    return new JObject { ["media_status"] = channel.MediaStatus };
                case "InitChat":
                    Console.WriteLine($"hitbox: {user} joined the chat");
                    return new JObject { ["channel"] = user };
                case "SendCommEvent":
                    channel.ChatLines.Add((string)query["data"]);
                    Console.WriteLine($"hitbox: {user} chat {query["event"]}: {query["data"]}");
                    return new JObject();
            }
            return null;
        }

        /// <summary>
        /// Lists as the site's services do: result_count, then each item's fields numbered from 1.
        /// </summary>
        private static JObject Numbered(IEnumerable<JToken> items)
        {
            var answer = new JObject();
            var index = 0;
            foreach (JObject item in items)
            {
                index++;
                foreach (var field in item)
                    answer[field.Key + index] = field.Value;
            }
            answer["result_count"] = index.ToString();
            return answer;
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
