// Stand-in for UnityEngine's runtime services: Debug, Application, Screen, Cursor, SystemInfo
// (read from this machine), PlayerPrefs (a file under Application.persistentDataPath), Input (fed
// by the host) and the enums the scripts use.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor }
    public enum SystemLanguage { Arabic, Chinese, English, French, German, Hindi, Italian, Japanese, Korean, Portuguese, Russian, Spanish, Unknown }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum DeviceType { Unknown, Handheld, Console, Desktop }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine("Log: " + message);
        public static void LogException(Exception e) => Console.WriteLine("Exception: " + e);
    }

    public static class Application
    {
        /// <summary>
        /// Always LinuxPlayer here; Unity reports the platform the player or editor is actually
        /// running on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        /// <summary>This machine's network at the start: NotReachable when no interface is up. A test's own call may set it.</summary>
        public static NetworkReachability internetReachability { get; set; } = System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable()
            ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
        public static int targetFrameRate { get; set; } = -1;
        public static readonly List<string> openedURLs = new List<string>();
        public static bool quitRequested { get; private set; }

        public static string persistentDataPath => Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? "/tmp",
            ".config", "unity3d", "quabeTix Games", "Perspectrip");
        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Data");
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        static readonly Dictionary<string, SystemLanguage> languages = new Dictionary<string, SystemLanguage> {
            ["ar"] = SystemLanguage.Arabic, ["zh"] = SystemLanguage.Chinese, ["en"] = SystemLanguage.English,
            ["fr"] = SystemLanguage.French, ["de"] = SystemLanguage.German, ["hi"] = SystemLanguage.Hindi,
            ["it"] = SystemLanguage.Italian, ["ja"] = SystemLanguage.Japanese, ["ko"] = SystemLanguage.Korean,
            ["pt"] = SystemLanguage.Portuguese, ["ru"] = SystemLanguage.Russian, ["es"] = SystemLanguage.Spanish };

        /// <summary>The language of the machine's LANG setting.</summary>
        public static SystemLanguage systemLanguage =>
            languages.TryGetValue((Environment.GetEnvironmentVariable("LANG") ?? "").Split('_', '.', '@')[0], out var l) ? l : SystemLanguage.Unknown;

        public static void OpenURL(string url) { openedURLs.Add(url); Console.WriteLine("OpenURL: " + url); }
        /// <summary>
        /// Here Quit only sets quitRequested, and a later PlayerLoop.Quit does the quitting; in
        /// Unity, Application.Quit sends OnApplicationQuit and ends the player.
        /// </summary>
        public static void Quit() => quitRequested = true;
        /// <summary>
        /// Empty here, so a quit cannot be cancelled; in Unity this call stops a quit that is in
        /// progress.
        /// </summary>
        public static void CancelQuit() { }
        internal static void Clear() { openedURLs.Clear(); quitRequested = false; }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is a fixed 1280x720 that any code may set here, while Unity's Screen.width and
        /// height are read-only and report the actual window.
        /// </summary>
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
    }

    public static class Cursor { public static bool visible { get; set; } = true; }

    public static class SystemInfo
    {
        static string Read(string path) { try { return File.ReadAllText(path).Trim(); } catch (IOException) { return ""; } catch (UnauthorizedAccessException) { return ""; } }
        static string OsRelease(string key) => Read("/etc/os-release").Split('\n')
            .Where(l => l.StartsWith(key + "=")).Select(l => l.Substring(key.Length + 1).Trim('"')).FirstOrDefault() ?? "Linux";

        public static string deviceUniqueIdentifier => Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(
            Read("/etc/machine-id") + Environment.MachineName))).ToLowerInvariant();
        public static string deviceModel => Read("/sys/class/dmi/id/product_name") is string m && m != "" ? m : Environment.MachineName;
        public static DeviceType deviceType => DeviceType.Desktop;
        public static string operatingSystem =>
            $"Linux {Environment.OSVersion.Version.Major}.{Environment.OSVersion.Version.Minor} {OsRelease("PRETTY_NAME")} {(Environment.Is64BitOperatingSystem ? "64bit" : "32bit")}";
        /// <summary>
        /// This is the memory that the .NET garbage collector counts as available, which can be
        /// less than the machine's RAM under a container or GC limit; Unity reports physical memory
        /// in megabytes.
        /// </summary>
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        public static int processorCount => Environment.ProcessorCount;
        public static string processorType => Read("/proc/cpuinfo").Split('\n').Where(l => l.StartsWith("model name"))
            .Select(l => l.Substring(l.IndexOf(':') + 1).Trim()).FirstOrDefault() ?? "Unknown";
        // No graphics card: the values of a null graphics device.
        public static string graphicsDeviceName => "Null Device";
        public static int graphicsMemorySize => 0;
        public static int graphicsShaderLevel => 0;
        public static int maxTextureSize => 0;
        public static bool supportsAccelerometer => false;
        public static bool supportsGyroscope => false;
        public static bool supportsLocationService => false;
        public static bool supportsImageEffects => false;
        public static bool supportsShadows => false;
    }

    /// <summary>Settings kept in a text file: one "type key value" line each, \n escaped.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, (char type, string value)> prefs;
        static string FilePath => Path.Combine(Application.persistentDataPath, "prefs");

        static Dictionary<string, (char type, string value)> Prefs
        {
            get
            {
                if (prefs != null) return prefs;
                prefs = new Dictionary<string, (char type, string value)>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        string[] p = line.Split('\t');
                        if (p.Length == 3) prefs[Unescape(p[1])] = (p[0][0], Unescape(p[2]));
                    }
                return prefs;
            }
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\t", "\\t");
        static string Unescape(string s) => s.Replace("\\t", "\t").Replace("\\n", "\n").Replace("\\\\", "\\");
        internal static void Reload() => prefs = null;

        public static void SetInt(string key, int value) => Prefs[key] = ('i', value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Prefs[key] = ('f', value.ToString("R", CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Prefs[key] = ('s', value ?? "");
        public static int GetInt(string key, int defaultValue = 0) =>
            Prefs.TryGetValue(key, out var v) && v.type == 'i' ? int.Parse(v.value, CultureInfo.InvariantCulture) : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) =>
            Prefs.TryGetValue(key, out var v) && v.type == 'f' ? float.Parse(v.value, CultureInfo.InvariantCulture) : defaultValue;
        public static string GetString(string key, string defaultValue = "") =>
            Prefs.TryGetValue(key, out var v) && v.type == 's' ? v.value : defaultValue;

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllLines(FilePath, Prefs.Select(p => p.Value.type + "\t" + Escape(p.Key) + "\t" + Escape(p.Value.value)));
        }
    }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 deltaPosition;
    }

    /// <summary>Keyboard, mouse and pad state, fed by the host between frames.</summary>
    public static class Input
    {
        static readonly HashSet<string> held = new HashSet<string>(), down = new HashSet<string>(), up = new HashSet<string>();
        static Vector3 mouse, mouseDelta;
        static float scroll;
        static readonly List<string> pads = new List<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        /// <summary>
        /// A key name that was never set reads false here, and GetAxis returns 0 for an unknown
        /// axis; Unity throws an ArgumentException for a key or axis name it does not know.
        /// </summary>
        public static bool GetKey(string name) => held.Contains(name);
        public static bool GetKeyDown(string name) => down.Contains(name);
        public static bool GetKeyUp(string name) => up.Contains(name);
        public static bool GetMouseButton(int b) => held.Contains("mouse " + b);
        public static bool GetMouseButtonDown(int b) => down.Contains("mouse " + b);
        public static bool GetMouseButtonUp(int b) => up.Contains("mouse " + b);
        // The virtual button Action is the space key.
        static string Button(string name) => name == "Action" ? "space" : name;
        /// <summary>
        /// Any name other than Action is read here as a key name, while Unity throws an
        /// ArgumentException for a button that is not set up in the Input Manager.
        /// </summary>
        public static bool GetButton(string name) => GetKey(Button(name));
        public static bool GetButtonDown(string name) => GetKeyDown(Button(name));
        public static bool GetButtonUp(string name) => GetKeyUp(Button(name));
        public static bool anyKeyDown => down.Count > 0;
        public static Vector3 mousePosition => mouse;
        /// <summary>The pads that the host has plugged in.</summary>
        public static string[] GetJoystickNames() => pads.ToArray();

        /// <summary>Mouse X/Y follow the mouse's move in the frame, times 0.1 as Unity's default sensitivity;
        /// a pad's stick axes hold what the host set.</summary>
        public static float GetAxis(string name) => name switch
        {
            "Mouse X" => mouseDelta.x * 0.1f,
            "Mouse Y" => mouseDelta.y * 0.1f,
            "Mouse ScrollWheel" => scroll,
            _ => axes.GetValueOrDefault(name)
        };

        public static int touchCount => 0;
        public static Touch[] touches => new Touch[0];
        public static Touch GetTouch(int index) => touches[index];

        public static void SetKey(string name, bool pressed)
        {
            if (pressed && held.Add(name)) down.Add(name);
            if (!pressed && held.Remove(name)) up.Add(name);
        }
        public static void SetMouseButton(int button, bool pressed) => SetKey("mouse " + button, pressed);
        public static void MoveMouse(float x, float y) { mouseDelta += new Vector3(x, y, 0) - mouse; mouse = new Vector3(x, y, 0); }
        public static void Scroll(float amount) => scroll += amount;
        public static void PlugPad(string name) => pads.Add(name);
        public static void SetAxis(string name, float value) => axes[name] = value;

        internal static void EndFrame() { down.Clear(); up.Clear(); mouseDelta = Vector3.zero; scroll = 0; }
        internal static void Clear() { EndFrame(); held.Clear(); mouse = Vector3.zero; pads.Clear(); axes.Clear(); }
    }
}
