// Stand-in for the Unity engine's platform services (not the engine itself): the device,
// saved preferences, keyboard, web requests, cameras and Android's Java bridge.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;

namespace UnityEngine
{
    public enum RuntimePlatform { LinuxPlayer, Android }

    public static class Application
    {
        public static int targetFrameRate;
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        // Where preferences and screenshots are written; the DATA_DIR setting moves it.
        public static string persistentDataPath = Environment.GetEnvironmentVariable("DATA_DIR")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "melon-game");

        // The level is built at the end of the frame, as the engine does.
        public static void LoadLevel(string name) { Engine.pendingLevel = name; }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get { return Convert.ToHexString(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant(); }
        }
    }

    // Saved as "key<TAB>value" lines in prefs.txt under the data folder.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> prefs;
        static string loadedFrom;

        static string File { get { return Path.Combine(Application.persistentDataPath, "prefs.txt"); } }

        static Dictionary<string, string> Prefs
        {
            get
            {
                if (prefs == null || loadedFrom != Application.persistentDataPath)
                {
                    loadedFrom = Application.persistentDataPath;
                    prefs = System.IO.File.Exists(File)
                        ? System.IO.File.ReadAllLines(File).Select(l => l.Split('\t', 2)).ToDictionary(p => p[0], p => p[1])
                        : new Dictionary<string, string>();
                }
                return prefs;
            }
        }

        static string Get(string key) { return Prefs.TryGetValue(key, out var v) ? v : null; }

        public static float GetFloat(string key, float defaultValue = 0) { return Get(key) is string v ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue; }
        /// <summary>
        /// A stored value that is not a number makes int.Parse throw here, and float.Parse above
        /// does the same. Unity returns the default for a key saved under another type.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) { return Get(key) is string v ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Get(key) ?? defaultValue; }
        public static void SetFloat(string key, float value) { Prefs[key] = value.ToString("R", CultureInfo.InvariantCulture); }
        public static void SetInt(string key, int value) { Prefs[key] = value.ToString(CultureInfo.InvariantCulture); }
        public static void SetString(string key, string value) { Prefs[key] = value; }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            System.IO.File.WriteAllLines(File, Prefs.Select(p => p.Key + "\t" + p.Value));
        }
    }

    public enum KeyCode { LeftArrow, RightArrow, Space }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), before = new HashSet<KeyCode>();
        // Text typed since the last text field read it.
        public static string inputString = "";

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return held.Contains(key) && !before.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !held.Contains(key) && before.Contains(key); }

        // Host: presses or lets go of a key.
        public static void SetKey(KeyCode key, bool down) { if (down) held.Add(key); else held.Remove(key); }

        internal static void EndFrame() { before.Clear(); before.UnionWith(held); }
    }

    public static class GUI
    {
        /// <summary>
        /// Every call takes all text typed since the last read, whatever the position or focus.
        /// Unity's field edits only while it has keyboard focus.
        /// </summary>
        public static string TextField(Rect position, string text, int maxLength)
        {
            text += Input.inputString;
            Input.inputString = "";
            return text.Length > maxLength ? text.Substring(0, maxLength) : text;
        }
    }

    // A real HTTP GET (so the http_proxy setting applies), done before the constructor returns.
    public class WWW
    {
        public string text = "";
        public string error;

        public WWW(string url)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    var response = client.GetAsync(url).GetAwaiter().GetResult();
                    text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
    }

    public struct WebCamDevice
    {
        public string name { get; internal set; }
        public bool isFrontFacing { get; internal set; }
    }

    // This machine's stand-in cameras: one at the back, one at the front, both mounted at 90 degrees.
    public class WebCamTexture : Texture
    {
        public static WebCamDevice[] devices
        {
            get { return new[] { new WebCamDevice { name = "back" }, new WebCamDevice { name = "front", isFrontFacing = true } }; }
        }

        public string deviceName;
        public bool isPlaying;
        public int videoRotationAngle = 90;

        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight)
        {
            this.deviceName = deviceName; width = requestedWidth; height = requestedHeight;
        }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    // Android's Java bridge: no Java here, a call prints itself with its arguments.
    public class AndroidJavaObject
    {
        protected readonly string javaName;
        public AndroidJavaObject(string javaName) { this.javaName = javaName; }

        /// <summary>
        /// Any field name gives a new bridge object named after it, and a T other than
        /// AndroidJavaObject fails the cast. Unity reads the real Java static field.
        /// </summary>
        public T GetStatic<T>(string fieldName) { return (T)(object)new AndroidJavaObject(javaName + "." + fieldName); }

        public void Call(string methodName, params object[] args)
        {
            Console.WriteLine("android: " + javaName + "." + methodName + "(" + string.Join(", ", args.Select(a => "\"" + a + "\"")) + ")");
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
