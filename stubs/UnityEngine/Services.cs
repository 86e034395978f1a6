// Stand-in for UnityEngine (Debug, PlayerPrefs, Application, SystemInfo, Screen, Resources, Input), written from the game's calls.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>Messages of LogError/LogErrorFormat/LogException, in order.</summary>
        public static readonly List<string> Errors = new List<string>();

        /// <summary>
        /// Output goes to standard error only when the HEXA_LOG environment variable is set, unlike
        /// Unity, which writes every message to its log.
        /// </summary>
        static void Write(string level, object message)
        {
            if (Environment.GetEnvironmentVariable("HEXA_LOG") == null) return;
            Console.Error.WriteLine(level + message);
        }

        static void Error(string message)
        {
            lock (Errors) Errors.Add(message);
            Write("[error] ", message);
        }

        public static void Log(object message) { Write("", message); }
        public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }
        public static void LogWarning(object message) { Write("[warning] ", message); }
        public static void LogError(object message) { Error(message?.ToString()); }
        public static void LogErrorFormat(string format, params object[] args) { Error(string.Format(format, args)); }
        public static void LogException(Exception exception) { Error(exception?.ToString()); }
    }

    /// <summary>Key/value store kept in persistentDataPath/playerprefs.json, written on every change.</summary>
    public static class PlayerPrefs
    {
        static readonly object s_Lock = new object();
        static JObject s_Data;
        static string s_File;

        static JObject Data()
        {
            string file = Path.Combine(Application.persistentDataPath, "playerprefs.json");
            if (s_Data == null || s_File != file)
            {
                s_File = file;
                s_Data = null;
                try { if (File.Exists(file)) s_Data = JObject.Parse(File.ReadAllText(file)); }
                catch (Exception e) { Debug.LogException(e); }
                s_Data = s_Data ?? new JObject();
            }
            return s_Data;
        }

        /// <summary>
        /// Each change rewrites the whole file at once, unlike Unity, which keeps changes in memory
        /// until Save is called or the application quits.
        /// </summary>
        static void Set(string key, JToken value)
        {
            lock (s_Lock) { Data()[key] = value; Save(); }
        }

        static JToken Get(string key, JTokenType type)
        {
            lock (s_Lock)
            {
                JToken t = Data()[key];
                return t != null && t.Type == type ? t : null;
            }
        }

        public static void SetInt(string key, int value) { Set(key, new JValue(value)); }
        public static void SetFloat(string key, float value) { Set(key, new JValue((double)value)); }
        public static void SetString(string key, string value) { Set(key, new JValue(value ?? "")); }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { JToken t = Get(key, JTokenType.Integer); return t != null ? (int)t : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { JToken t = Get(key, JTokenType.Float); return t != null ? (float)t : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { JToken t = Get(key, JTokenType.String); return t != null ? (string)t : defaultValue; }

        public static bool HasKey(string key) { lock (s_Lock) return Data()[key] != null; }

        public static void DeleteKey(string key) { lock (s_Lock) { Data().Remove(key); Save(); } }

        public static void DeleteAll() { lock (s_Lock) { Data().RemoveAll(); Save(); } }

        public static void Save()
        {
            lock (s_Lock)
            {
                JObject data = Data();
                File.WriteAllText(s_File, data.ToString(Newtonsoft.Json.Formatting.None));
            }
        }
    }

    public enum RuntimePlatform { WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public enum SystemLanguage { English = 10, Korean = 23, Unknown = 42 }

    public static class Handheld
    {
        // A device's vibration: counted, nothing shakes here.
        public static int Vibrations { get; private set; }

        public static void Vibrate()
        {
            Vibrations++;
        }
    }

    public static class Application
    {
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        /// <summary>When true, internetReachability answers NotReachable.</summary>
        public static bool Offline;

        /// <summary>The last URL given to OpenURL (nothing is opened).</summary>
        public static string LastOpenedURL;

        /// <summary>Set by Quit.</summary>
        public static bool QuitRequested;

        /// <summary>
        /// The folder comes from HEXA_DATA_DIR, or else from a folder under the system temp path,
        /// unlike Unity's fixed per-platform folder.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("HEXA_DATA_DIR");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Path.GetTempPath(), "hexa-player");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }

        /// <summary>
        /// These are fixed answers, unlike Unity, which reports the running device's platform and
        /// language and the app's own version.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static string version { get { return "1.0.0"; } }
        public static bool isPlaying { get { return true; } }

        public static NetworkReachability internetReachability
        {
            get { return Offline ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        public static void OpenURL(string url) { LastOpenedURL = url; Debug.Log("[Application] OpenURL " + url); }

        /// <summary>
        /// Nothing exits here, unlike Unity's Quit, which closes the player; only the flag is set
        /// and OnApplicationQuit is broadcast.
        /// </summary>
        public static void Quit()
        {
            QuitRequested = true;
            World.Broadcast("OnApplicationQuit", null);
        }

        /// <summary>Answers on the frame loop with an id derived from SystemInfo.deviceUniqueIdentifier.</summary>
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod)
        {
            string id = Guid.ParseExact(SystemInfo.deviceUniqueIdentifier, "N").ToString("D");
            EngineLoop.Post(() => delegateMethod?.Invoke(id, true, ""));
            return true;
        }
    }

    public static class SystemInfo
    {
        static string s_Id, s_IdFile;

        public static string deviceModel { get { return "Generic Android Device"; } }
        public static string operatingSystem { get { return "Android OS 10 / API-29"; } }

        /// <summary>A GUID kept in persistentDataPath/device-id.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "device-id");
                if (s_Id != null && s_IdFile == file && File.Exists(file)) return s_Id;
                s_IdFile = file;
                if (File.Exists(file) && Guid.TryParseExact(File.ReadAllText(file).Trim(), "N", out var g)) s_Id = g.ToString("N");
                else
                {
                    s_Id = Guid.NewGuid().ToString("N");
                    File.WriteAllText(file, s_Id);
                }
                return s_Id;
            }
        }
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

    public static class Screen
    {
        /// <summary>
        /// These are fixed at 720 by 1280 at 320 dpi, unlike Unity, which reports the real display;
        /// setting orientation only stores the value and nothing rotates.
        /// </summary>
        public static int width { get { return 720; } }
        public static int height { get { return 1280; } }
        public static float dpi { get { return 320f; } }
        public static Resolution currentResolution { get { return new Resolution { width = 720, height = 1280, refreshRate = 60 }; } }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
    }

    public class TextAsset : Object
    {
        internal byte[] m_Bytes = new byte[0];

        public TextAsset() { }

        public TextAsset(string text) { m_Bytes = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }

        public string text { get { return System.Text.Encoding.UTF8.GetString(m_Bytes); } }
        public byte[] bytes { get { return m_Bytes; } }
    }

    public static class Resources
    {
        /// <summary>Folder that TextAssets are read from.</summary>
        public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>Makes the prefab for a path (set by the start); null: a blank GameObject.</summary>
        public static Func<string, GameObject> PrefabFactory;

        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        internal static void ClearCache()
        {
            foreach (var o in s_Cache.Values) World.DestroyNow(o);
            s_Cache.Clear();
        }

        public static Object Load(string path)
        {
            return FindFile(path) != null ? Load(path, typeof(TextAsset)) : Load(path, typeof(GameObject));
        }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        /// <summary>
        /// The request is already done when it is returned, unlike Unity, where loading can
        /// continue over later frames.
        /// </summary>
        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            var r = new ResourceRequest { m_Asset = Load<T>(path) };
            r.isDone = true;
            return r;
        }

        static string FindFile(string path)
        {
            string full = Path.Combine(Root, path.Replace('\\', '/'));
            string dir = Path.GetDirectoryName(full), stem = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            foreach (var f in Directory.GetFiles(dir))
                if (Path.GetFileNameWithoutExtension(f) == stem || Path.GetFileName(f) == stem) return f;
            return null;
        }

        // a prefab loaded while another was built (a prefab's link to a prefab) stays an asset
        static bool IsAsset(GameObject go)
        {
            foreach (var asset in s_Cache.Values)
                if (asset == go || (asset is Component c && c.gameObject == go)) return true;
            return false;
        }

        static Object Load(string path, Type type)
        {
            string key = type.FullName + ":" + path;
            if (s_Cache.TryGetValue(key, out var cached) && cached) return cached;
            string last = path.Substring(path.LastIndexOf('/') + 1);
            Object result;
            if (type == typeof(TextAsset))
            {
                string file = FindFile(path);
                if (file == null) return null;
                result = new TextAsset { m_Bytes = File.ReadAllBytes(file) };
            }
            else if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                // Objects made meanwhile are out of the scene (no messages), as a prefab asset is.
                GameObject go = null;
                int before = GameObject.s_Made;
                World.s_BuildingAssets++;
                try
                {
                    go = PrefabFactory?.Invoke(path);
                    // Unlike Unity, which returns null for a path it cannot find, a missing prefab
                    // here becomes a new blank GameObject named after the last part of the path.
                    if (go == null) go = new GameObject(last);
                }
                catch (Exception e) { Debug.LogException(e); }
                finally { World.s_BuildingAssets--; }
                if (go != null)
                {
                    go.m_Transform.SetParent(null, false);
                    go.m_OutOfScene = true;
                }
                foreach (var other in World.s_Objects.ToArray())
                {
                    if (other.m_Serial <= before || other == go || !other.m_OutOfScene || IsAsset(other)) continue;
                    other.m_OutOfScene = false;
                    if (other.m_Transform.m_Parent == null) World.RefreshTree(other);   // a root made on the side (a singleton...) is in the scene
                }
                if (go == null) return null;
                result = type == typeof(GameObject) ? (Object)go : go.GetComponent(type);
                if (result == null) return null;
            }
            else if (type.IsAbstract) return null;
            else result = (Object)Activator.CreateInstance(type, true);
            result.name = last;
            s_Cache[key] = result;
            return result;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    /// <summary>Mouse and keys come from SetMouse/SetKey (the start's commands); each queued change lands in one frame.</summary>
    public static class Input
    {
        static readonly Queue<KeyValuePair<Vector3, bool>> s_MouseQueue = new Queue<KeyValuePair<Vector3, bool>>();
        static readonly Dictionary<KeyCode, bool> s_PendingKeys = new Dictionary<KeyCode, bool>();
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>();
        static Vector3 s_MousePosition;
        static bool s_Pressed, s_PressedDown, s_PressedUp;

        public static bool multiTouchEnabled { get; set; } = true;
        /// <summary>
        /// This is always 0, unlike Unity, which counts the touches on the screen; only mouse
        /// button 0 can ever read as pressed.
        /// </summary>
        public static int touchCount { get { return 0; } }
        public static Vector3 mousePosition { get { return s_MousePosition; } }

        public static bool GetMouseButton(int button) { return button == 0 && s_Pressed; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_PressedDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && s_PressedUp; }
        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }

        /// <summary>Queues a mouse state (screen pixels); one queued state is applied per frame.</summary>
        public static void SetMouse(Vector3 screenPosition, bool pressed)
        {
            lock (s_MouseQueue) s_MouseQueue.Enqueue(new KeyValuePair<Vector3, bool>(screenPosition, pressed));
        }

        /// <summary>Presses or releases a key from the next frame on.</summary>
        public static void SetKey(KeyCode key, bool pressed)
        {
            lock (s_MouseQueue) s_PendingKeys[key] = pressed;
        }

        internal static void BeginFrame()
        {
            lock (s_MouseQueue)
            {
                s_PressedDown = s_PressedUp = false;
                if (s_MouseQueue.Count > 0)
                {
                    var m = s_MouseQueue.Dequeue();
                    s_MousePosition = m.Key;
                    s_PressedDown = m.Value && !s_Pressed;
                    s_PressedUp = !m.Value && s_Pressed;
                    s_Pressed = m.Value;
                }
                s_Down.Clear();
                foreach (var k in s_PendingKeys)
                {
                    if (k.Value && s_Held.Add(k.Key)) s_Down.Add(k.Key);
                    if (!k.Value) s_Held.Remove(k.Key);
                }
                s_PendingKeys.Clear();
            }
        }

        internal static void ResetState()
        {
            lock (s_MouseQueue)
            {
                s_MouseQueue.Clear();
                s_PendingKeys.Clear();
                s_Held.Clear();
                s_Down.Clear();
                s_Pressed = s_PressedDown = s_PressedUp = false;
                s_MousePosition = Vector3.zero;
            }
        }
    }

    public static class GUI
    {
        /// <summary>
        /// This always returns false and draws nothing, unlike Unity, which draws the button and
        /// returns true when it is clicked.
        /// </summary>
        public static bool Button(Rect position, string text) { return false; }
    }
}
