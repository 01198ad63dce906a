// Stand-in for the Unity engine (UnityEngine): Debug, PlayerPrefs, Application, Screen, Input, Handheld, Social, JsonUtility,
// Resources and SceneManager.
using System;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    /// <summary>Writes to Console.Out.</summary>
    public static class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine(message?.ToString() ?? "Null");
        public static void LogWarning(object message) => Console.Out.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Out.WriteLine("Error: " + message);
        /// <summary>"exception: Type: message", then the top frames of its stack, one a line.</summary>
        public static void LogException(Exception e)
        {
            Console.Out.WriteLine("exception: " + e.GetType().Name + ": " + e.Message);
            foreach (var frame in (e.StackTrace ?? "").Split('\n').Take(4))
                if (frame.Trim().Length > 0) Console.Out.WriteLine("  " + frame.Trim());
        }
    }

    /// <summary>Kept in a file under Application.persistentDataPath, written through on every change.</summary>
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.json";
        static Dictionary<string, object> values = new Dictionary<string, object>();
        static string FilePath => Path.Combine(Application.persistentDataPath, FileName);

        internal static void Load()
        {
            values = new Dictionary<string, object>();
            if (!File.Exists(FilePath)) return;
            var raw = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath));
            foreach (var kv in raw ?? new Dictionary<string, string[]>())
                values[kv.Key] = kv.Value[0] == "int" ? int.Parse(kv.Value[1], CultureInfo.InvariantCulture)
                    : kv.Value[0] == "float" ? float.Parse(kv.Value[1], CultureInfo.InvariantCulture) : (object)kv.Value[1];
        }
        static void Save()
        {
            var raw = new SortedDictionary<string, string[]>(StringComparer.Ordinal);
            foreach (var kv in values)
                raw[kv.Key] = new[] { kv.Value is int ? "int" : kv.Value is float ? "float" : "string", Convert.ToString(kv.Value, CultureInfo.InvariantCulture) };
            Directory.CreateDirectory(Application.persistentDataPath);
            string tmp = FilePath + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(raw, new JsonSerializerOptions { WriteIndented = true }));
            File.Move(tmp, FilePath, true);
        }
        static void Set(string key, object v) { values[key] = v; Save(); }

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static string GetString(string key) => values.TryGetValue(key, out var v) && v is string s ? s : "";
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void DeleteKey(string key) { if (values.Remove(key)) Save(); }
    }

    public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, Android = 11 }
    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        internal static string persistentDataPathValue = Path.Combine(Path.GetTempPath(), "standin-data");
        public static string persistentDataPath => persistentDataPathValue;
        /// <summary>
        /// These are fixed values in this stub. Unity reports the platform actually running, and
        /// the product name and identifier from the project's settings.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static string productName => "Block Puzzle";
        public static string identifier => "com.example.blockpuzzle";
        public static int targetFrameRate { get; set; } = -1;
        public static NetworkReachability internetReachability =>
            StandIn.InternetReachable ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
        public static void OpenURL(string url)
        {
            StandIn.OpenedUrls.Add(url);
            Console.Out.WriteLine("[Application] OpenURL " + url);
        }
        public static void Quit()
        {
            StandIn.QuitRequested = true;
            Console.Out.WriteLine("[Application] Quit");
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is a fixed 1080 by 1920 here, where Unity reports the current screen or
        /// window size.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public enum TouchPhase { Began, Moved, Ended }
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }
    public enum KeyCode
    {
        Escape = 27, N = 110, S = 115
    }

    /// <summary>Touches and keys fed by StandIn for the next frame.</summary>
    public static class Input
    {
        static readonly List<Touch> next = new List<Touch>();
        static readonly HashSet<KeyCode> nextKeys = new HashSet<KeyCode>();
        static Touch[] current = new Touch[0];
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

        public static bool multiTouchEnabled { get; set; } = true;
        public static Touch[] touches => (Touch[])current.Clone();
        /// <summary>
        /// All three key queries are true only for the frame a key was fed by PressKey. In Unity,
        /// GetKey stays true while a key is held, and GetKeyUp is true on the frame it is released.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        public static bool GetKeyUp(KeyCode key) => keys.Contains(key);
        public static bool GetKey(KeyCode key) => keys.Contains(key);

        internal static void SetTouch(int fingerId, Vector2 pos, TouchPhase phase)
        {
            next.RemoveAll(t => t.fingerId == fingerId);
            next.Add(new Touch { fingerId = fingerId, position = pos, phase = phase });
        }
        internal static void ClearTouches() => next.Clear();
        internal static void PressKey(KeyCode key) => nextKeys.Add(key);
        internal static void BeginFrame()
        {
            current = next.ToArray(); next.Clear();
            keys.Clear(); keys.UnionWith(nextKeys); nextKeys.Clear();
        }
        internal static void EndFrame() { current = new Touch[0]; keys.Clear(); }
        internal static void Clear() { ClearTouches(); nextKeys.Clear(); EndFrame(); }
    }

    public static class Handheld
    {
        /// <summary>
        /// Prints a line and nothing more, where Unity's Vibrate vibrates the device.
        /// </summary>
        public static void Vibrate() { Console.Out.WriteLine("[Handheld] Vibrate"); }
    }

    /// <summary>Sign-in and leaderboards: Authenticate signs a local player in; ReportScore keeps the best score per board.</summary>
    public static class Social
    {
        internal sealed class LocalUser : ILocalUser
        {
            public bool authenticated { get; internal set; }
            public void Authenticate(Action<bool> callback) { authenticated = true; callback?.Invoke(true); }
        }
        static LocalUser user = new LocalUser();
        static readonly SortedDictionary<string, long> best = new SortedDictionary<string, long>(StringComparer.Ordinal);

        internal static void Clear() { user = new LocalUser(); best.Clear(); }
        public static ILocalUser localUser => user;
        /// <summary>Best reported score per leaderboard id (stand-in view for tests).</summary>
        public static IReadOnlyDictionary<string, long> Scores => best;

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!user.authenticated) { callback?.Invoke(false); return; }
            if (!best.TryGetValue(board ?? "", out long b) || score > b) best[board ?? ""] = score;
            callback?.Invoke(true);
        }
        public static void ShowLeaderboardUI()
        {
            Console.Out.WriteLine("[Social] Leaderboards" + (user.authenticated ? ":" : ": not signed in"));
            foreach (var kv in best) Console.Out.WriteLine("[Social]   " + kv.Key + " " + kv.Value);
        }
    }

    /// <summary>Unity's rules: public and [SerializeField] fields, no properties.</summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { Modify } },
        };
        static void Modify(JsonTypeInfo ti)
        {
            if (ti.Kind != JsonTypeInfoKind.Object) return;
            for (int i = ti.Properties.Count - 1; i >= 0; i--)
            {
                var p = ti.Properties[i];
                if (p.AttributeProvider is PropertyInfo || p.AttributeProvider is FieldInfo f && (f.IsNotSerialized || f.IsInitOnly)) ti.Properties.RemoveAt(i);
            }
            for (Type t = ti.Type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsDefined(typeof(SerializeField), true)) continue;
                    var p = ti.CreateJsonPropertyInfo(f.FieldType, f.Name);
                    var field = f;
                    p.Get = o => field.GetValue(o);
                    p.Set = (o, v) => field.SetValue(o, v);
                    ti.Properties.Add(p);
                }
            Type type = ti.Type;
            if (!type.IsValueType && !type.IsAbstract)
                ti.CreateObject = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? () => Activator.CreateInstance(type, true) : () => RuntimeHelpers.GetUninitializedObject(type);
        }
        public static string ToJson(object obj) => obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static T FromJson<T>(string json) => string.IsNullOrEmpty(json) ? default : JsonSerializer.Deserialize<T>(json, options);
    }

    /// <summary>Registered prefabs (built once, as assets; null for a path with none, as in Unity); blank placeholder sprites,
    /// clips and textures for any path.</summary>
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> placeholders = new Dictionary<(string, Type), Object>();

        static Object Prefab(string path)
        {
            if (Engine.prefabs.TryGetValue(path, out var p) && !Object.IsNull(p)) return p;
            if (!Engine.prefabBuilders.TryGetValue(path, out var build)) return null;
            p = StandIn.Asset(build);
            Engine.prefabs[path] = p;
            return p;
        }

        public static Object Load(string path)
        {
            var p = Prefab(path);
            return p is Component c ? c.gameObject : p;
        }

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type type)
        {
            if (type == typeof(Sprite) || type == typeof(AudioClip) || type == typeof(Texture2D) || type == typeof(Texture))
            {
                if (placeholders.TryGetValue((path, type), out var o)) return o;
                string n = Path.GetFileName(path);
                // Any path gives a placeholder of these four types, made once per path and type
                // and then reused. Unity's Resources.Load gives null when no asset lies at the
                // path.
                o = type == typeof(Sprite) ? Sprite.Create(n) : type == typeof(AudioClip) ? AudioClip.Create(n) : (Object)new Texture2D(100, 100) { name = n };
                return placeholders[(path, type)] = o;
            }
            var p = Prefab(path);
            if (p == null) return null;
            GameObject go = Object.GameObjectOf(p);
            if (type == typeof(GameObject)) return go;
            if (typeof(Component).IsAssignableFrom(type)) return go?.GetComponent(type);
            return type.IsInstanceOfType(p) ? p : null;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    /// <summary>LoadScene: at the end of the frame every object not kept by DontDestroyOnLoad is destroyed and the registered scene is built.</summary>
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;
        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        /// <summary>
        /// Always empty here, while Unity's DownloadHandler gives the body received by the request.
        /// </summary>
        public string text => "";
        public byte[] data => new byte[0];
    }
    /// <summary>No network: a request completes at once with a connection error.</summary>
    public class UnityWebRequest : IDisposable
    {
        bool isDone;
        public bool isNetworkError => isDone;
        public bool isHttpError => false;
        public string error => isDone ? "Cannot connect to destination host" : null;
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();

        /// <summary>
        /// The uri is ignored and no request is made: SendWebRequest only marks it done with a
        /// network error, where Unity would contact the host.
        /// </summary>
        public static UnityWebRequest Get(string uri) => new UnityWebRequest();
        public AsyncOperation SendWebRequest()
        {
            isDone = true;
            return new AsyncOperation();
        }
        public void Dispose() { }
    }
}
