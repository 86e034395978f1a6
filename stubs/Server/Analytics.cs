// Stand-in for the game's server ("magiccat" api.php): the analytics event stream the game's app events are put to.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
    public sealed partial class GameServer
    {
        /// <summary>
        /// The path of the event stream (AppEventManager's endpoint on this server): a PUT or POST of a JSON array of
        /// events, each {"event_time", "event_name", "params", ...}, with the header x-api-key. Each event taken is
        /// kept (AnalyticsEvents) and written as one line to &lt;dataFolder&gt;/analytics_events.jsonl.
        /// </summary>
        public const string AnalyticsPath = "/stream/api/v1/events";

        private const string AnalyticsFile = "analytics_events.jsonl";

        private readonly List<JObject> analytics = new List<JObject>();

        /// <summary>The analytics events taken so far, in order (a copy).</summary>
        public List<JObject> AnalyticsEvents
        {
            get
            {
                lock (sync)
                {
                    return new List<JObject>(analytics);
                }
            }
        }

        // Takes one post of events; refuses (4xx) a post without the API key or one that is not an array of events.
        private string TakeAnalytics(HttpListenerRequest request, out int status)
        {
            if (request.HttpMethod != "PUT" && request.HttpMethod != "POST")
            {
                status = 405;
                return "{\"error\":\"method\"}";
            }
            if (string.IsNullOrEmpty(request.Headers["x-api-key"]))
            {
                status = 401;
                return "{\"error\":\"no x-api-key\"}";
            }
            string text;
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                text = reader.ReadToEnd();
            }
            JArray events;
            try
            {
                events = JToken.Parse(text) as JArray;
            }
            catch (JsonException)
            {
                events = null;
            }
            if (events == null || events.Count == 0 || !events.All(e => e is JObject o && Str(o, "event_name") != null))
            {
                status = 400;
                return "{\"error\":\"not an array of events\"}";
            }
            lock (sync)
            {
                StringBuilder lines = new StringBuilder();
                foreach (JObject e in events)
                {
                    analytics.Add(e);
                    lines.Append(e.ToString(Formatting.None)).Append('\n');
                }
                File.AppendAllText(Path.Combine(dataFolder, AnalyticsFile), lines.ToString());
            }
            status = 200;
            return "{\"accepted\":" + events.Count + "}";
        }
    }
}
