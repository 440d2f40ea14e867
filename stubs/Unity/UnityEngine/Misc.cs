// Stand-in for the Unity engine: Application, Screen, Input, Time, Debug, math and colour types,
// TouchScreenKeyboard, SceneManager.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum KeyCode { None = 0, Escape = 27 }

    public static class Application
    {
        static string s_DataPath = Path.Combine(Path.GetTempPath(), "quiz-game-data");

        // Settable by the host; the folder exists whenever it is read, as on a device.
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(s_DataPath); return s_DataPath; }
            set { s_DataPath = value; }
        }
        public static string version { get; set; } = "1.0.0";
        public static string identifier { get; set; } = "com.example.quiz";
        public static bool runInBackground { get; set; }
        public static NetworkReachability internetReachability { get { return Engine.s_Reachability; } }
        /// <summary>
        /// Only prints the link, where Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { Engine.Out.WriteLine("OpenURL: " + url); }
        /// <summary>
        /// Only raises a flag for the host to read, where Unity shuts the player down.
        /// </summary>
        public static void Quit() { Engine.QuitRequested = true; }
    }

    public struct Resolution
    {
        public int width, height;
    }

    public static class Screen
    {
        public static int width { get; set; } = 750;
        public static int height { get; set; } = 1334;
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) { return Engine.s_KeysDown.Contains(key); }
    }

    public static class Time
    {
        /// <summary>
        /// Always one fixed frame of 1/30 s, unlike Unity, where this is the measured time of the
        /// last frame.
        /// </summary>
        public static float deltaTime { get { return Engine.FrameTime; } }
    }

    public class Logger
    {
        public bool logEnabled = true;
    }

    public static class Debug
    {
        public static Logger logger { get; } = new Logger();
        public static void Log(object message) { Write(message); }
        public static void LogError(object message) { Write("Error: " + message); }
        public static void LogException(Exception exception) { Write(exception); }

        static void Write(object message)
        {
            if (logger.logEnabled) Engine.Out.WriteLine(message == null ? "Null" : message.ToString());
        }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
    }

    public static class Random
    {
        // Seeded, and reseeded by Engine.Reset, so that a run can be replayed.
        internal static System.Random s_Random = new System.Random(1);
        public static int Range(int min, int max) { return max <= min ? min : s_Random.Next(min, max); }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white { get { return new Color(1, 1, 1); } }
        public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f); } }
    }

    public static class ColorUtility
    {
        // Reads "#RGB", "#RGBA", "#RRGGBB" or "#RRGGBBAA".
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(0, 0, 0, 1);
            // Named colours such as "red" are rejected here, though Unity accepts them. With a
            // '#', "#F80" widens to "FF8800FF", giving r 1, g 136/255, b 0 and a 1.
            if (htmlString == null || !htmlString.StartsWith("#")) return false;
            var hex = htmlString.Substring(1);
            if (hex.Length == 3 || hex.Length == 4)
            {
                var wide = "";
                foreach (var ch in hex) wide += new string(ch, 2);
                hex = wide;
            }
            if (hex.Length == 6) hex += "FF";
            if (hex.Length != 8 || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var v)) return false;
            color = new Color((v >> 24) / 255f, ((v >> 16) & 0xFF) / 255f, ((v >> 8) & 0xFF) / 255f, (v & 0xFF) / 255f);
            return true;
        }
    }

    // One keyboard is open at a time; the host types into it with Engine.Type.
    public class TouchScreenKeyboard
    {
        internal static TouchScreenKeyboard s_Open;
        bool m_Active;

        public string text { get; set; }
        public bool done { get; internal set; }
        public bool active
        {
            get { return m_Active; }
            set
            {
                m_Active = value;
                if (value) s_Open = this;
                else if (s_Open == this) s_Open = null;
            }
        }

        public static TouchScreenKeyboard Open(string text)
        {
            if (s_Open != null) s_Open.active = false;
            return new TouchScreenKeyboard { text = text, active = true };
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        // Switches at the end of the current frame.
        public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName); }
        public static Scene GetActiveScene() { return new Scene { name = Engine.s_ActiveScene }; }
    }
}

namespace UnityEngine.Networking
{
    // The game imports this namespace but uses nothing from it.
    class NamespaceHolder { }
}
