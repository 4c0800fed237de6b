// Stand-in for Unity's services the scripts call: Application, SystemInfo, Debug, Resources, TextAsset,
// WWW.EscapeURL, JsonUtility, GUILayout, SceneManager, Social (a sign-in service: kept on this machine) and
// the Android bridge (a device: it prints what it would do). Plain code, not Unity's.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { Arabic, Chinese, ChineseTraditional, English, French, German, Indonesian, Italian, Japanese, Korean, Polish, Portuguese, Russian, Spanish, Thai, Turkish, Vietnamese }

    public static class Application
    {
        public static string version = "1.0";
        /// <summary>
        /// Fixed at local-network reach in this stub; Unity reports the device's actual connection
        /// state, including NotReachable.
        /// </summary>
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>
        /// Only prints the address in this stub; Unity hands it to the browser or to the app that
        /// handles that scheme.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("[Application] OpenURL " + url);
        public static void Quit() { Console.WriteLine("[Application] Quit"); Engine.quit = true; }
        /// <summary>The machine's UI culture; English where none fits.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                var c = CultureInfo.CurrentUICulture;
                if (c.Name.StartsWith("zh", StringComparison.OrdinalIgnoreCase))
                    return c.Name.Contains("Hant") || c.Name.EndsWith("TW") || c.Name.EndsWith("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.Chinese;
                string english = c.TwoLetterISOLanguageName == "iv" ? "English" : new CultureInfo(c.TwoLetterISOLanguageName).EnglishName;
                // A language whose English name matches no member of this enum gives English here;
                // Unity has an Unknown member for a language it cannot place.
                return Enum.TryParse(english, out SystemLanguage l) ? l : SystemLanguage.English;
            }
        }
    }

    public static class SystemInfo
    {
        public static string deviceModel => Environment.MachineName;
        public static string operatingSystem => Environment.OSVersion.ToString();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        /// <summary>
        /// Draws nothing in this stub; Unity draws the ray as a line in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<string, Object> blanks = new Dictionary<string, Object>();
        static string Folder => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path) => Load<Object>(path);
        /// <summary>
        /// A TextAsset from the output's Resources folder, a registered prefab, or for art nobody
        /// registered a blank GameObject or Sprite named after the path.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) != typeof(Sprite) && prefabs.TryGetValue(path, out var prefab)) return prefab as T;
            if (typeof(T) == typeof(TextAsset) || typeof(T) == typeof(Object))
                foreach (var ext in new[] { ".csv", ".txt", ".json" })
                {
                    string file = Path.Combine(Folder, path + ext);
                    if (File.Exists(file)) return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) } as T;
                }
            // Unity's Resources.Load gives null for any path with no asset; this stub gives null
            // only for a TextAsset and otherwise hands back a blank Sprite or GameObject.
            if (typeof(T) == typeof(TextAsset)) return null;
            if (!blanks.TryGetValue(path, out var blank))
            {
                string name = path.Split('/').Last();
                if (typeof(T) == typeof(Sprite)) blank = new Sprite { name = name };
                else EngineDriver.RegisterPrefab("__blank/" + path, (GameObject)(blank = EngineDriver.Build(() => new GameObject(name))));
                blanks[path] = blank;
            }
            return blank as T;
        }
    }

    public static class WWW
    {
        /// <summary>Form encoding: a space becomes '+'.</summary>
        public static string EscapeURL(string s) => Uri.EscapeDataString(s).Replace("%20", "+");
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Writes public properties as well as fields through System.Text.Json; Unity's JsonUtility
        /// writes serializable fields only, never properties.
        /// </summary>
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj?.GetType() ?? typeof(object), new JsonSerializerOptions { IncludeFields = true });
    }

    /// <summary>Keeps this frame's labels, for the example's show; draws nothing.</summary>
    public static class GUILayout
    {
        internal static readonly List<string> labels = new List<string>();
        public static void Label(string text) => labels.Add(text);
    }

    public interface ILocalUser { string userName { get; } }

    /// <summary>Leaderboards and achievements: a sign-in service, not rebuilt; boards are kept on this machine.</summary>
    public static class Social
    {
        internal class Score : IScore
        {
            public string userID { get; set; }
            public long value { get; set; }
            public DateTime date { get; set; }
            public string formattedValue => value.ToString(CultureInfo.InvariantCulture);
        }
        static readonly Dictionary<string, Score> boards = new Dictionary<string, Score>();
        public static readonly Dictionary<string, double> progress = new Dictionary<string, double>();
        const string LocalUser = "local";

        /// <summary>Keeps the local user's best score on the board and answers true.</summary>
        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!boards.TryGetValue(board, out var s) || s.value < score)
                boards[board] = new Score { userID = LocalUser, value = score, date = DateTime.Now };
            callback?.Invoke(true);
        }
        public static void LoadScores(string board, Action<IScore[]> callback) =>
            callback?.Invoke(boards.TryGetValue(board, out var s) ? new IScore[] { s } : new IScore[0]);
        public static void ReportProgress(string id, double percent, Action<bool> callback)
        {
            progress[id] = Math.Max(percent, progress.TryGetValue(id, out var p) ? p : 0);
            callback?.Invoke(true);
        }
        public static void ShowLeaderboardUI()
        {
            Console.WriteLine("[Social] Leaderboard");
            foreach (var b in boards) Console.WriteLine("[Social]   " + b.Key + ": " + b.Value.userID + " " + b.Value.formattedValue);
        }
    }

    /// <summary>The Android bridge (a device, not rebuilt): fields answer their own names, calls give new objects, startActivity prints the intent.</summary>
    public class AndroidJavaObject
    {
        readonly string className;
        readonly Dictionary<string, object> extras = new Dictionary<string, object>();
        string action, type;
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }
        public T GetStatic<T>(string field) => typeof(T) == typeof(string) ? (T)(object)field : (T)(object)new AndroidJavaObject(className + "." + field);
        public T Call<T>(string method, params object[] args)
        {
            if (method == "setAction") action = (string)args[0];
            else if (method == "setType") type = (string)args[0];
            else if (method == "putExtra") extras[(string)args[0]] = args[1];
            return (T)(object)(method.StartsWith("set") || method == "putExtra" ? this : new AndroidJavaObject(method));
        }
        public void Call(string method, params object[] args)
        {
            if (method != "startActivity") return;
            var intent = args[0] as AndroidJavaObject;
            if (intent != null && intent.className == "createChooser" && intent.extras.TryGetValue("intent", out var inner)) intent = (AndroidJavaObject)inner;
            Console.WriteLine("[Android] startActivity " + intent?.action + " " + intent?.type + " " + string.Join(", ", intent?.extras.Select(e => e.Key + "=" + e.Value) ?? new string[0]));
        }
        public T CallStatic<T>(string method, params object[] args)
        {
            var result = new AndroidJavaObject(method);
            if (method == "createChooser" && args.Length > 0) result.extras["intent"] = args[0];
            return (T)(object)result;
        }
    }
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface IScore
    {
        string userID { get; }
        long value { get; }
        DateTime date { get; }
        string formattedValue { get; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal string sceneName;
        public string name => sceneName;
        public string path => string.IsNullOrEmpty(sceneName) ? "" : "Assets/Scenes/" + sceneName + ".unity";
        public int buildIndex => string.IsNullOrEmpty(sceneName) ? -1 : Engine.scenes.Keys.ToList().IndexOf(sceneName);
        public bool IsValid() => !string.IsNullOrEmpty(sceneName);
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;
        /// <summary>Loads at the end of the frame: the scene's objects are destroyed and the scene is built again.</summary>
        public static void LoadScene(string name) => Engine.pendingScene = name;
        public static Scene GetActiveScene() => new Scene { sceneName = Engine.activeScene };
        public static Scene GetSceneAt(int index) => index == 0 ? GetActiveScene() : throw new ArgumentException("Index " + index + " is out of range.");
        public static int sceneCount => string.IsNullOrEmpty(Engine.activeScene) ? 0 : 1;
        internal static void RaiseUnloaded(Scene old) { if (old.IsValid()) sceneUnloaded?.Invoke(old); }
        internal static void RaiseLoaded(Scene scene, Scene old)
        {
            activeSceneChanged?.Invoke(old, scene);
            sceneLoaded?.Invoke(scene, LoadSceneMode.Single);
        }
    }
}

namespace UnityEngine.UI { internal static class Namespace { } }
namespace UnityEngine.EventSystems { internal static class Namespace { } }
namespace UnityEngine.Networking { internal static class Namespace { } }
