// Stand-in for the Unity 4 engine's services: Time, Debug, Application, Resources, PlayerPrefs,
// Input, Screen, LayerMask and WWW. Nothing reads the wall clock, so runs repeat exactly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    /// <summary>Each frame advances 1/60 s times timeScale; physics steps are 0.02 s.</summary>
    public sealed class Time
    {
        private const float FrameStep = 1f / 60f;
        private static float s_time;
        private static float s_deltaTime;
        private static float s_realtime;
        private static float s_timeScale = 1f;
        private static int s_frameCount;
        internal static float s_fixedTime;
        internal static bool s_inFixedStep;

        public static float time
        {
            get { return s_inFixedStep ? s_fixedTime : s_time; }
        }

        public static float deltaTime
        {
            get { return s_inFixedStep ? fixedDeltaTime : s_deltaTime; }
        }

        /// <summary>
        /// This stub fixes it at Unity's default of 0.02 with no setter, unlike Unity, where
        /// fixedDeltaTime can be set.
        /// </summary>
        public static float fixedDeltaTime
        {
            get { return 0.02f; }
        }

        /// <summary>
        /// It grows by 1/60 s each frame whatever timeScale is, unlike Unity, where it follows the
        /// real clock.
        /// </summary>
        public static float realtimeSinceStartup
        {
            get { return s_realtime; }
        }

        public static float timeScale
        {
            get { return s_timeScale; }
            set { s_timeScale = value; }
        }

        public static int frameCount
        {
            get { return s_frameCount; }
        }

        internal static void Advance()
        {
            s_deltaTime = FrameStep * s_timeScale;
            s_time += s_deltaTime;
            s_realtime += FrameStep;
            s_frameCount++;
        }

        internal static void Reset()
        {
            s_time = 0f;
            s_deltaTime = 0f;
            s_realtime = 0f;
            s_timeScale = 1f;
            s_frameCount = 0;
            s_fixedTime = 0f;
            s_inFixedStep = false;
        }
    }

    /// <summary>Logs go to standard output.</summary>
    public sealed class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        /// <summary>
        /// DrawRay draws nothing in this stub, unlike Unity, which shows the ray in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
        }
    }

    /// <summary>
    /// This stub has no isDone or progress, unlike Unity's AsyncOperation, so a caller of
    /// LoadLevelAsync cannot poll the load.
    /// </summary>
    public sealed class AsyncOperation
    {
    }

    public sealed class Application
    {
        internal static string s_loadedLevelName = string.Empty;

        public static string loadedLevelName
        {
            get { return s_loadedLevelName; }
        }

        public static string persistentDataPath
        {
            get { return Engine.DataPath; }
        }

        /// <summary>The scene changes at the end of the frame.</summary>
        public static void LoadLevel(string name)
        {
            Engine.s_pendingLevel = name;
        }

        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            Engine.s_pendingLevel = levelName;
            return new AsyncOperation();
        }

        /// <summary>
        /// This stub only logs the address, unlike Unity, which opens it in the browser.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
        }
    }

    /// <summary>Reads the asset table that the host fills with Engine.AddAsset.</summary>
    public sealed class Resources
    {
        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            foreach (KeyValuePair<string, Object> asset in Engine.Assets())
            {
                if (string.Equals(asset.Key, path.Trim('/'), StringComparison.OrdinalIgnoreCase) && systemTypeInstance.IsInstanceOfType(asset.Value))
                {
                    return asset.Value;
                }
            }
            return null;
        }

        public static Object[] LoadAll(string path)
        {
            return LoadAll(path, typeof(Object));
        }

        /// <summary>Every asset of the type in the folder and the folders below it.</summary>
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string folder = path.Trim('/');
            string prefix = folder.Length == 0 ? string.Empty : folder + "/";
            List<Object> found = new List<Object>();
            foreach (KeyValuePair<string, Object> asset in Engine.Assets())
            {
                if (asset.Key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && systemTypeInstance.IsInstanceOfType(asset.Value))
                {
                    found.Add(asset.Value);
                }
            }
            return found.ToArray();
        }
    }

    /// <summary>Kept in a file under Application.persistentDataPath, written at each change.</summary>
    public sealed class PlayerPrefs
    {
        internal static string s_loadedFrom;
        private static readonly Dictionary<string, string> s_values = new Dictionary<string, string>();

        private static string FilePath
        {
            get { return Path.Combine(Engine.DataPath, "PlayerPrefs.txt"); }
        }

        private static Dictionary<string, string> Values()
        {
            if (s_loadedFrom != FilePath)
            {
                s_loadedFrom = FilePath;
                s_values.Clear();
                if (File.Exists(FilePath))
                {
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0)
                        {
                            s_values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
                        }
                    }
                }
            }
            return s_values;
        }

        private static void Write()
        {
            Directory.CreateDirectory(Engine.DataPath);
            StringBuilder text = new StringBuilder();
            foreach (KeyValuePair<string, string> pair in s_values)
            {
                text.Append(Escape(pair.Key)).Append('\t').Append(Escape(pair.Value)).Append('\n');
            }
            File.WriteAllText(FilePath, text.ToString());
        }

        private static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n");
        }

        private static string Unescape(string s)
        {
            StringBuilder result = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    i++;
                    result.Append(s[i] == 't' ? '\t' : s[i] == 'n' ? '\n' : s[i]);
                }
                else
                {
                    result.Append(s[i]);
                }
            }
            return result.ToString();
        }

        public static bool HasKey(string key)
        {
            return Values().ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            if (Values().Remove(key))
            {
                Write();
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string value;
            int result;
            return Values().TryGetValue(key, out value) && int.TryParse(value, out result) ? result : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values()[key] = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            Write();
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string value;
            return Values().TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values()[key] = value;
            Write();
        }
    }

    /// <summary>Unity's key codes (numeric values as in the engine).</summary>
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Comma = 44,
        Minus = 45,
        Period = 46,
        Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Equals = 61,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325
    }

    /// <summary>Keys and mouse as the host queues them; a key queued down is down in the next frame.</summary>
    public sealed class Input
    {
        private static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        private static readonly List<KeyCode> s_down = new List<KeyCode>();
        private static readonly List<KeyValuePair<KeyCode, bool>> s_queue = new List<KeyValuePair<KeyCode, bool>>();
        private static readonly List<KeyCode> s_tapped = new List<KeyCode>();
        private static readonly List<int> s_mouseQueue = new List<int>();
        private static readonly List<int> s_mouseDown = new List<int>();
        private static Vector3 s_mousePosition = Vector3.zero;

        public static Vector3 mousePosition
        {
            get { return s_mousePosition; }
        }

        public static bool GetKey(KeyCode key)
        {
            return s_held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_down.Contains(key);
        }

        /// <summary>Unity's key names: "escape", "return", "space", "up", "a" ...</summary>
        public static bool GetKeyDown(string name)
        {
            // An unknown name becomes KeyCode.None here rather than throwing an ArgumentException
            // as Unity does. Enum.TryParse also reads numbers, so "5" gives the KeyCode with value
            // 5, not Alpha5.
            return GetKeyDown(KeyForName(name));
        }

        public static bool GetMouseButtonDown(int button)
        {
            return s_mouseDown.Contains(button);
        }

        internal static KeyCode KeyForName(string name)
        {
            switch (name.ToLowerInvariant())
            {
                case "escape": return KeyCode.Escape;
                case "return": return KeyCode.Return;
                case "space": return KeyCode.Space;
                case "backspace": return KeyCode.Backspace;
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "left shift": return KeyCode.LeftShift;
                case "right shift": return KeyCode.RightShift;
            }
            KeyCode key;
            return Enum.TryParse(name, true, out key) ? key : KeyCode.None;
        }

        internal static void Queue(KeyCode key, bool down, bool tap)
        {
            s_queue.Add(new KeyValuePair<KeyCode, bool>(key, down));
            if (tap)
            {
                s_tapped.Add(key);
            }
        }

        internal static void QueueMouse(int button, Vector3 position)
        {
            s_mouseQueue.Add(button);
            s_mousePosition = position;
        }

        internal static KeyCode FirstKeyDown()
        {
            return s_down.Count > 0 ? s_down[0] : KeyCode.None;
        }

        internal static void BeginFrame()
        {
            foreach (KeyValuePair<KeyCode, bool> e in s_queue)
            {
                if (e.Value)
                {
                    s_held.Add(e.Key);
                    s_down.Add(e.Key);
                }
                else
                {
                    s_held.Remove(e.Key);
                }
            }
            s_queue.Clear();
            s_mouseDown.AddRange(s_mouseQueue);
            s_mouseQueue.Clear();
        }

        internal static void EndFrame()
        {
            s_down.Clear();
            s_mouseDown.Clear();
            foreach (KeyCode key in s_tapped)
            {
                s_queue.Add(new KeyValuePair<KeyCode, bool>(key, false));
            }
            s_tapped.Clear();
        }

        internal static void Reset()
        {
            s_held.Clear();
            s_down.Clear();
            s_queue.Clear();
            s_tapped.Clear();
            s_mouseQueue.Clear();
            s_mouseDown.Clear();
            s_mousePosition = Vector3.zero;
        }
    }

    public sealed class Screen
    {
        private static int s_width = 1280;
        private static int s_height = 720;

        public static int width
        {
            get { return s_width; }
        }

        public static int height
        {
            get { return s_height; }
        }

        /// <summary>
        /// The fullscreen argument is ignored in this stub, unlike Unity, where it switches the
        /// fullscreen mode.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            s_width = width;
            s_height = height;
        }

        internal static void Reset()
        {
            s_width = 1280;
            s_height = 720;
        }
    }

    /// <summary>The project's layers: the engine's built-in ones and the editor's own.</summary>
    public struct LayerMask
    {
        private static readonly string[] s_layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "EditorObjects" };

        public static int NameToLayer(string layerName)
        {
            return Array.IndexOf(s_layers, layerName);
        }
    }

    /// <summary>
    /// Real HTTP through HttpClient. The standard http_proxy setting, read at each request, points
    /// the game's server host at the stand-in server.
    /// </summary>
    public sealed class WWW
    {
        private readonly System.Threading.Tasks.Task<HttpResponseMessage> m_request;
        private string m_text = string.Empty;
        private string m_error;
        private bool m_isDone;

        public WWW(string url) : this(url, (HttpContent)null)
        {
        }

        public WWW(string url, WWWForm form) : this(url, form.Content())
        {
        }

        private WWW(string url, HttpContent content)
        {
            HttpClientHandler handler = new HttpClientHandler();
            string proxy = Environment.GetEnvironmentVariable("http_proxy");
            if (!string.IsNullOrEmpty(proxy))
            {
                handler.Proxy = new WebProxy(proxy);
                handler.UseProxy = true;
            }
            HttpClient client = new HttpClient(handler);
            client.Timeout = TimeSpan.FromSeconds(20);
            m_request = content == null ? client.GetAsync(url) : client.PostAsync(url, content);
        }

        public string text
        {
            get
            {
                Wait();
                return m_text;
            }
        }

        public string error
        {
            get
            {
                Wait();
                return m_error;
            }
        }

        internal void Wait()
        {
            if (m_isDone)
            {
                return;
            }
            try
            {
                HttpResponseMessage response = m_request.GetAwaiter().GetResult();
                m_text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                if (!response.IsSuccessStatusCode)
                {
                    m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                m_error = e.GetBaseException().Message;
            }
            m_isDone = true;
        }

        public static string EscapeURL(string s)
        {
            // Uri.EscapeDataString writes a space as "%20", unlike Unity's EscapeURL, which writes
            // "+".
            return Uri.EscapeDataString(s);
        }
    }

    /// <summary>A form posted with WWW: fields and binary parts.</summary>
    public sealed class WWWForm
    {
        /// <summary>
        /// This stub always posts the form as multipart form data, unlike Unity, which sends
        /// URL-encoded form data when no binary part was added.
        /// </summary>
        private readonly MultipartFormDataContent m_content = new MultipartFormDataContent();

        public void AddField(string fieldName, string value)
        {
            m_content.Add(new StringContent(value), fieldName);
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            ByteArrayContent part = new ByteArrayContent(contents);
            part.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(mimeType);
            m_content.Add(part, fieldName, fileName);
        }

        internal HttpContent Content()
        {
            return m_content;
        }
    }
}
