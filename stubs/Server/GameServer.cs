// Stand-in for the game's server ("magiccat" api.php): the HTTP service, the command dispatcher and the saved state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
    /// <summary>
    /// The game server on 127.0.0.1. The client posts a form field "commands" (or a raw JSON body) holding one
    /// command {"cmd": name, "id": n, "params": {...}} or an array of them; the answer is a JSON array with one
    /// {"id": n, "success": true|false, "result": ..., ...} per command, in order. Each answer is computed from the
    /// user's state (by params.ca_uid), which the commands change and which is saved to
    /// &lt;dataFolder&gt;/server_state.json after every request, so a new server on the same folder goes on with it.
    /// GET .../language/{real|dev}/{code}.txt answers a language pack; PUT .../stream/api/v1/events takes analytics events.
    /// Settings (environment, read by the constructor; the properties may be changed after):
    /// HEXA_SERVER_VERSION (newest client version, default 100), HEXA_SERVER_FORCE_UPDATE=1 (a version newer than
    /// that is required), HEXA_SERVER_GDPR_POLICY (1 new users, 2 all, 3 off; default 2),
    /// HEXA_SERVER_COPPA_POLICY (0 off, 1 ask at start, 2 ask before ads; default 1),
    /// HEXA_SERVER_COUNTRY (the country of the IP lookup: an EU code asks COPPA and GDPR, US asks COPPA; default KR),
    /// HEXA_SERVER_NEW_USER (JSON of UserData fields every new user starts with),
    /// HEXA_SERVER_LEAGUE_NOTICE=1 (the league term notice is on), HEXA_SERVER_AMAZON_CHALLENGE=1 (the Amazon
    /// challenge runs),
    /// HEXA_SERVER_DAYS_AHEAD (the clock runs that many days ahead: a user back after days away);
    /// the content events' settings are in ContentCommands.cs, the shop's and the sales' (HEXA_SERVER_NEW_COIN_SHOP,
    /// HEXA_SERVER_COIN_SALE, HEXA_SERVER_EVENT_SALE) in SaleCommands.cs.
    /// </summary>
    public sealed partial class GameServer : IDisposable
    {
        public const int NewUserCoin = 30;
        public const int LifeMax = 5;
        public const int LifeSeconds = 30 * 60;
        public const int QuestMinLevel = 7;
        public const int QuestSlots = 3;
        public const int QuestCancelPerDay = 3;
        public const int QuestWaitSeconds = 60 * 60;
        public const int LeagueStartLevel = 16;
        public const int LeagueTopType = 4;
        public const int AdCoinReward = 1;
        public const int TreasureStartLevel = 20;
        public const int TreasureLevelCount = 10;
        public const int TreasureSeconds = 3 * 24 * 60 * 60;
        public const int GachaPrice = 59;
        public const int GachaSalePrice = 30;
        public const int GachaFreeSeconds = 4 * 60 * 60;
        public const int ShareReward = 10;
        public const int DormantDays = 7;
        public const int AmazonStock = 50;

        private const string StateFile = "server_state.json";

        private delegate JObject Handler(Call call);

        private sealed class Command
        {
            public Handler handler;
            public bool needsUser;
        }

        /// <summary>One command of a request as the handlers see it.</summary>
        private sealed class Call
        {
            public string cmd;
            public JObject command;     // the whole command (offline sync keeps ca_uid beside params)
            public JObject p;           // params
            public UserData user;       // the user named by params.ca_uid, or null
        }

        private readonly object sync = new object();
        private readonly string dataFolder;
        private readonly Dictionary<string, Command> commands = new Dictionary<string, Command>();
        private readonly List<string> received = new List<string>();
        private readonly LevelTable levels = new LevelTable();
        private readonly LanguagePacks languages;
        private ServerData data;
        private HttpListener listener;
        private Thread thread;

        public GameServer(string dataFolder)
        {
            this.dataFolder = dataFolder;
            Directory.CreateDirectory(dataFolder);
            languages = new LanguagePacks(dataFolder);
            data = LoadState();

            LatestVersion = EnvInt("HEXA_SERVER_VERSION", 100);
            ForceUpdate = Environment.GetEnvironmentVariable("HEXA_SERVER_FORCE_UPDATE") == "1";
            GdprPolicy = EnvInt("HEXA_SERVER_GDPR_POLICY", 2);
            CoppaPolicy = EnvInt("HEXA_SERVER_COPPA_POLICY", 1);
            Country = Environment.GetEnvironmentVariable("HEXA_SERVER_COUNTRY") ?? "KR";
            NewUserState = Environment.GetEnvironmentVariable("HEXA_SERVER_NEW_USER");
            LeagueTermNotice = Environment.GetEnvironmentVariable("HEXA_SERVER_LEAGUE_NOTICE") == "1";
            AmazonChallenge = Environment.GetEnvironmentVariable("HEXA_SERVER_AMAZON_CHALLENGE") == "1";
            HardwareShare = EnvInt("HEXA_SERVER_HW_SHARE", 0);
            int daysAhead = EnvInt("HEXA_SERVER_DAYS_AHEAD", 0);
            Clock = () => DateTime.UtcNow.AddDays(daysAhead);
            InitSales();

            RegisterLogin();
            RegisterPlay();
            RegisterShop();
            RegisterSocial();
            InitContent();
        }

        /// <summary>Newest client version (check_version); a client below it is told an update exists.</summary>
        public int LatestVersion { get; set; }

        /// <summary>When set, a version above LatestVersion is out and required (check_version force = 1).</summary>
        public bool ForceUpdate { get; set; }

        public int GdprPolicy { get; set; }

        public int CoppaPolicy { get; set; }

        /// <summary>The player's country that the IP lookup (GET .../json/) answers (HEXA_SERVER_COUNTRY, default KR).</summary>
        public string Country { get; set; }

        /// <summary>JSON of UserData fields set on every new user, e.g. {"game_level": 25} (HEXA_SERVER_NEW_USER).</summary>
        public string NewUserState { get; set; }

        /// <summary>When set, league_check_reward tells the client the league term was shortened (notice_term_reduce Y).</summary>
        public bool LeagueTermNotice { get; set; }

        /// <summary>When set, the Amazon challenge runs this week (get_ev_amazon_info remain_time; else -1, over).</summary>
        public bool AmazonChallenge { get; set; }

        /// <summary>Above 0, the hardware share is on (hw_share_image_on 1, share_function_popup_level 1) and the success
        /// share popup comes after this many clears in a row (hw_share_success); 0 (default): those options are not sent.</summary>
        public int HardwareShare { get; set; }

        /// <summary>The server's clock (UTC; HEXA_SERVER_DAYS_AHEAD days ahead of the machine's); tests may set it.</summary>
        public Func<DateTime> Clock { get; set; }

        /// <summary>http://127.0.0.1:PORT/api.php once started.</summary>
        public string BaseUrl { get; private set; }

        /// <summary>The level table get_game / game_start answer from.</summary>
        public LevelTable Levels
        {
            get { return levels; }
        }

        /// <summary>The command names received so far, in order (a copy).</summary>
        public List<string> ReceivedCommands
        {
            get
            {
                lock (sync)
                {
                    return new List<string>(received);
                }
            }
        }

        /// <summary>Listens on 127.0.0.1:port (0 = a free port) and returns the api.php address.</summary>
        public string Start(int port = 0)
        {
            if (listener != null)
            {
                return BaseUrl;
            }
            for (int attempt = 0; ; attempt++)
            {
                int usePort = port != 0 ? port : FreePort();
                HttpListener candidate = new HttpListener();
                candidate.Prefixes.Add("http://127.0.0.1:" + usePort.ToString(CultureInfo.InvariantCulture) + "/");
                try
                {
                    candidate.Start();
                }
                catch (HttpListenerException)
                {
                    candidate.Close();
                    if (port != 0 || attempt >= 5)
                    {
                        throw;
                    }
                    continue;
                }
                listener = candidate;
                BaseUrl = "http://127.0.0.1:" + usePort.ToString(CultureInfo.InvariantCulture) + "/api.php";
                break;
            }
            HttpListener running = listener;
            thread = new Thread(() => Listen(running));
            thread.IsBackground = true;
            thread.Name = "GameServer";
            thread.Start();
            return BaseUrl;
        }

        public void Stop()
        {
            HttpListener running = listener;
            listener = null;
            if (running != null)
            {
                try
                {
                    running.Stop();
                    running.Close();
                }
                catch (ObjectDisposedException)
                {
                }
            }
            if (thread != null && thread != Thread.CurrentThread)
            {
                thread.Join(2000);
            }
            thread = null;
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>The saved state of one user as JSON, or null when the server does not know the ca_uid.</summary>
        public JObject UserState(string caUid)
        {
            lock (sync)
            {
                UserData user;
                if (caUid == null || !data.users.TryGetValue(caUid, out user))
                {
                    return null;
                }
                Refresh(user);
                return JObject.FromObject(user);
            }
        }

        /// <summary>Changes one user's saved state (a run or test sets its user up this way); false for an unknown ca_uid.</summary>
        public bool ChangeUser(string caUid, Action<UserData> change)
        {
            lock (sync)
            {
                UserData user;
                if (caUid == null || !data.users.TryGetValue(caUid, out user))
                {
                    return false;
                }
                change(user);
                SaveState();
                return true;
            }
        }

        /// <summary>Puts the game's level data in the level table, in place of the levels of the same gid (see LevelTable.Load).</summary>
        public void LoadLevels(string levelsJson)
        {
            lock (sync)
            {
                levels.Load(levelsJson);
            }
        }

        /// <summary>Puts a language pack (JSON array of [id, key, text]) in place; its version goes up.</summary>
        public void SetLanguagePack(string code, string packJson)
        {
            lock (sync)
            {
                languages.Set(code, packJson);
            }
        }

        /// <summary>Answers a commands text (one command or an array) as the HTTP service does.</summary>
        public string Handle(string commandsJson)
        {
            JToken parsed;
            try
            {
                parsed = JToken.Parse(commandsJson);
            }
            catch (JsonException)
            {
                return "[" + Error(0, "bad_request", "the commands are not JSON").ToString(Formatting.None) + "]";
            }
            JArray list = parsed as JArray ?? new JArray(parsed);
            JArray answers = new JArray();
            lock (sync)
            {
                for (int index = 0; index < list.Count; index++)
                {
                    answers.Add(Dispatch(list[index] as JObject, index));
                }
                SaveState();
            }
            return answers.ToString(Formatting.None);
        }

        // ---------------- HTTP ----------------

        private static readonly Regex LanguagePath = new Regex(@"/language/(?:real|dev)/([A-Za-z_\-]+)\.txt$");

        private void Listen(HttpListener running)
        {
            while (running.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = running.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            int status = 200;
            string contentType = "application/json; charset=utf-8";
            string body;
            byte[] picture = null;
            try
            {
                HttpListenerRequest request = context.Request;
                string path = request.Url.AbsolutePath;
                Match language = LanguagePath.Match(path);
                if (IsImagePath(path))
                {
                    contentType = "image/png";
                    picture = StandIn.Services.BlankPng.Make(4, 4);
                    body = string.Empty;
                }
                else if (language.Success)
                {
                    string pack;
                    lock (sync)
                    {
                        pack = languages.Get(language.Groups[1].Value);
                    }
                    contentType = "text/plain; charset=utf-8";
                    body = pack ?? "no language pack " + language.Groups[1].Value;
                    status = pack != null ? 200 : 404;
                }
                else if (path.EndsWith(AnalyticsPath, StringComparison.Ordinal))
                {
                    body = TakeAnalytics(request, out status);
                }
                else if (path.IndexOf("/mobile_xpromo/", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    body = CrossPromotionAnswer(path, request);
                }
                else if (path.EndsWith("/json/", StringComparison.Ordinal))
                {
                    // the IP lookup (ip-api.com) that the game asks for the player's country
                    body = new JObject { ["status"] = "success", ["countryCode"] = Country }.ToString(Formatting.None);
                }
                else if (path.EndsWith("/api.php", StringComparison.OrdinalIgnoreCase) || path == "/")
                {
                    string text;
                    using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    {
                        text = reader.ReadToEnd();
                    }
                    string commandsJson = CommandsText(text, request.ContentType, request.Url.Query);
                    if (commandsJson == null)
                    {
                        status = 400;
                        body = "[" + Error(0, "bad_request", "no commands in the request").ToString(Formatting.None) + "]";
                    }
                    else
                    {
                        body = Handle(commandsJson);
                    }
                }
                else
                {
                    status = 404;
                    contentType = "text/plain; charset=utf-8";
                    body = "not found: " + path;
                }
            }
            catch (Exception e)
            {
                status = 500;
                contentType = "text/plain; charset=utf-8";
                body = "server error: " + e.Message;
            }

            try
            {
                byte[] bytes = picture ?? Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = status;
                context.Response.ContentType = contentType;
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
                // the client went away
            }
        }

        // The commands JSON of a request: the form field "commands" (url-encoded body or query) or a raw JSON body.
        private static string CommandsText(string body, string contentType, string query)
        {
            string trimmed = body == null ? string.Empty : body.Trim();
            bool isForm = contentType != null && contentType.IndexOf("x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase) >= 0;
            if (!isForm && (trimmed.StartsWith("{") || trimmed.StartsWith("[")))
            {
                return trimmed;
            }
            string field = FormField(trimmed, "commands") ?? FormField((query ?? string.Empty).TrimStart('?'), "commands");
            if (field != null)
            {
                return field;
            }
            if (trimmed.StartsWith("{") || trimmed.StartsWith("["))
            {
                return trimmed;
            }
            return null;
        }

        private static string FormField(string form, string name)
        {
            foreach (string pair in form.Split('&'))
            {
                int eq = pair.IndexOf('=');
                string key = Uri.UnescapeDataString((eq < 0 ? pair : pair.Substring(0, eq)).Replace('+', ' '));
                if (key == name)
                {
                    return eq < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
                }
            }
            return null;
        }

        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        // ---------------- dispatcher ----------------

        private void Add(string cmd, Handler handler, bool needsUser = true)
        {
            commands[cmd] = new Command { handler = handler, needsUser = needsUser };
        }

        private JObject Dispatch(JObject command, int index)
        {
            if (command == null)
            {
                received.Add(string.Empty);
                return Error(index, "bad_command", "a command must be an object");
            }
            string cmd = Str(command, "cmd");
            int id = command["id"] != null ? Int(command, "id") : index;
            received.Add(cmd ?? string.Empty);

            Command entry;
            if (cmd == null || !commands.TryGetValue(cmd, out entry))
            {
                return Error(id, "unknown_command", "unknown command: " + cmd);
            }

            Call call = new Call();
            call.cmd = cmd;
            call.command = command;
            call.p = command["params"] as JObject ?? new JObject();
            string caUid = Str(call.p, "ca_uid") ?? Str(command, "ca_uid");
            if (IsUserId(caUid))
            {
                data.users.TryGetValue(caUid, out call.user);
            }
            if (entry.needsUser && call.user == null)
            {
                return Error(id, "no_user", IsUserId(caUid) ? "unknown ca_uid " + caUid : "no ca_uid");
            }
            if (call.user != null)
            {
                Refresh(call.user);
            }

            JObject answer;
            try
            {
                answer = entry.handler(call) ?? new JObject();
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is ArgumentException || e is OverflowException)
            {
                return Error(id, "bad_params", e.Message);
            }
            catch (Exception e)
            {
                return Error(id, "server_error", e.GetType().Name + ": " + e.Message);
            }
            JObject element = new JObject();
            element["id"] = id;
            element["success"] = answer["success"] ?? true;
            foreach (JProperty property in answer.Properties())
            {
                if (property.Name != "success" && property.Name != "id")
                {
                    element[property.Name] = property.Value;
                }
            }
            return element;
        }

        /// <summary>The answer to a command the server refuses: success false with the reason, no result.</summary>
        private static JObject Error(int id, string code, string message)
        {
            return new JObject { ["id"] = id, ["success"] = false, ["error"] = code, ["message"] = message };
        }

        /// <summary>A refusal from a handler (the dispatcher adds the id).</summary>
        private static JObject Fail(string code, string message)
        {
            return new JObject { ["success"] = false, ["error"] = code, ["message"] = message };
        }

        private static JObject Ok(JToken result)
        {
            return new JObject { ["result"] = result };
        }

        private static bool IsUserId(string caUid)
        {
            return !string.IsNullOrEmpty(caUid) && caUid != "none" && caUid != "off";
        }

        // ---------------- state ----------------

        private ServerData LoadState()
        {
            string path = Path.Combine(dataFolder, StateFile);
            if (File.Exists(path))
            {
                ServerData loaded = JsonConvert.DeserializeObject<ServerData>(File.ReadAllText(path));
                if (loaded != null)
                {
                    return loaded;
                }
            }
            return new ServerData();
        }

        private void SaveState()
        {
            string path = Path.Combine(dataFolder, StateFile);
            string temp = path + ".tmp";
            File.WriteAllText(temp, JsonConvert.SerializeObject(data, Formatting.Indented));
            File.Copy(temp, path, true);
            File.Delete(temp);
        }

        private long Now()
        {
            return new DateTimeOffset(Clock()).ToUnixTimeSeconds();
        }

        private int Today()
        {
            return (int)(Now() / 86400);
        }

        private int Week()
        {
            return (int)(Now() / (7 * 86400));
        }

        private long WeekEnd()
        {
            return (long)(Week() + 1) * 7 * 86400;
        }

        // Time-driven changes before a user is read: lives refill, ad counters reset a day, league weeks end.
        private void Refresh(UserData user)
        {
            long now = Now();
            if (user.life >= LifeMax)
            {
                user.life_time = now;
            }
            else if (now > user.life_time)
            {
                long gained = (now - user.life_time) / LifeSeconds;
                if (gained > 0)
                {
                    user.life = (int)Math.Min(LifeMax, user.life + gained);
                    user.life_time = user.life >= LifeMax ? now : user.life_time + gained * LifeSeconds;
                }
            }

            int today = Today();
            if (user.ad_day != today)
            {
                user.ad_day = today;
                user.ad_views.Clear();
                user.quest_cancel_left = QuestCancelPerDay;
            }

            if (user.league_week >= 0 && user.league_week < Week())
            {
                CloseLeagueWeek(user);
            }
        }

        private int LifeRemainTime(UserData user)
        {
            if (user.life >= LifeMax)
            {
                return 0;
            }
            return (int)Math.Max(0, LifeSeconds - (Now() - user.life_time));
        }

        private int AdLeft(UserData user, string kind)
        {
            int used;
            user.ad_views.TryGetValue(kind, out used);
            return Math.Max(0, Tables.AdLimits[kind] - used);
        }

        // Counts one view of an ad kind; false when none is left today.
        private bool UseAd(UserData user, string kind)
        {
            if (AdLeft(user, kind) <= 0)
            {
                return false;
            }
            int used;
            user.ad_views.TryGetValue(kind, out used);
            user.ad_views[kind] = used + 1;
            return true;
        }

        private static int ItemCount(UserData user, int iid)
        {
            int count;
            return user.items.TryGetValue(iid, out count) ? count : 0;
        }

        private static void AddItem(UserData user, int iid, int count)
        {
            user.items[iid] = Math.Max(0, ItemCount(user, iid) + count);
        }

        private static void CountLog(UserData user, string key)
        {
            if (user == null)
            {
                return;
            }
            int count;
            user.logs.TryGetValue(key, out count);
            user.logs[key] = count + 1;
        }

        /// <summary>Gives a reward of the server's reward types: coins, items, medals (honor), unlimited life minutes.</summary>
        private void GiveReward(UserData user, int type, int count)
        {
            if (type == Tables.RewardCoin)
            {
                user.coin += count;
            }
            else if (type == Tables.RewardMedal)
            {
                user.honor_point += count * 10;
            }
            else if (type == Tables.RewardUnlimitedLife || type == Tables.RewardUnlimitedLife + 1)
            {
                user.unlimited_life_until = Math.Max(user.unlimited_life_until, Now()) + count;
            }
            else if (type > 0 && count > 0 && type != Tables.RewardMedalBuff && type != Tables.RewardTurtleBuff)
            {
                AddItem(user, type, count);
            }
        }

        // ---------------- JSON helpers ----------------

        /// <summary>An int field given as a number or a numeric string; def when missing or empty.</summary>
        public static int Int(JToken obj, string key, int def = 0)
        {
            JToken value = obj == null ? null : obj[key];
            if (value == null || value.Type == JTokenType.Null)
            {
                return def;
            }
            if (value.Type == JTokenType.Integer || value.Type == JTokenType.Float)
            {
                return (int)(double)value;
            }
            if (value.Type == JTokenType.Boolean)
            {
                return (bool)value ? 1 : 0;
            }
            string text = ((string)value ?? string.Empty).Trim();
            if (text.Length == 0)
            {
                return def;
            }
            return (int)double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        public static string Str(JToken obj, string key)
        {
            JToken value = obj == null ? null : obj[key];
            if (value == null || value.Type == JTokenType.Null)
            {
                return null;
            }
            return value.Type == JTokenType.String ? (string)value : value.ToString(Formatting.None);
        }

        private static string S(int value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        private static int EnvInt(string name, int def)
        {
            int value;
            string text = Environment.GetEnvironmentVariable(name);
            return text != null && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : def;
        }
    }
}
