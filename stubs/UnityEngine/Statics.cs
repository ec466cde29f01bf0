// Stand-in for UnityEngine's static services: Debug (console), Time (simulated), Application, Screen (fixed portrait), Random (seedable), Input (keys from the host).
using System;
using System.Collections.Generic;
using System.IO;
namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception e) => Console.Error.WriteLine("Exception: " + e);
    }

    public static class Time
    {
        internal static double m_time, m_unscaled;
        internal static float m_delta, m_unscaledDelta, m_timeScale = 1;
        internal static int m_frame;
        public static float time => (float)m_time;
        public static float unscaledTime => (float)m_unscaled;
        public static float deltaTime => m_delta;
        public static float unscaledDeltaTime => m_unscaledDelta;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get => m_timeScale; set => m_timeScale = Math.Max(0, value); }
        public static int frameCount => m_frame;
        internal static void Reset() { m_time = m_unscaled = m_delta = m_unscaledDelta = 0; m_timeScale = 1; m_frame = 0; fixedDeltaTime = 0.02f; }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                var p = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                p = Path.GetFullPath(string.IsNullOrEmpty(p) ? "save" : p);
                Directory.CreateDirectory(p);
                return p;
            }
        }
        /// <summary>
        /// The platform is always Android and the version is fixed, whatever the host. Unity
        /// reports the running platform and the player's version.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static string version => "1.0";
        public static int targetFrameRate { get; set; } = -1;
        public static NetworkReachability internetReachability =>
            string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_WEB")) ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
        public static void OpenURL(string url) => Console.Out.WriteLine("OpenURL: " + url);
        /// <summary>
        /// Only OnApplicationQuit is sent and a line is printed, and the process keeps running. A
        /// Unity player quits.
        /// </summary>
        public static void Quit() { Engine.SendAll("OnApplicationQuit"); Console.Out.WriteLine("Application.Quit"); }
    }

    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
        public static Rect safeArea => new Rect(0, 0, width, height);
    }

    public static class Random
    {
        static System.Random rng;
        static System.Random R
        {
            get
            {
                if (rng == null)
                {
                    var s = Environment.GetEnvironmentVariable("GAME_SEED");
                    rng = int.TryParse(s, out int seed) ? new System.Random(seed) : new System.Random();
                }
                return rng;
            }
        }
        internal static void Reset() => rng = null;
        public static void InitState(int seed) => rng = new System.Random(seed);
        public static float value => (float)R.NextDouble();
        public static int Range(int min, int max) => max > min ? min + R.Next(max - min) : max < min ? min - R.Next(min - max) : min;
        /// <summary>
        /// Max is never returned here, because NextDouble stays below 1. Unity's float Range can
        /// return max.
        /// </summary>
        public static float Range(float min, float max) => min + (max - min) * (float)R.NextDouble();
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Quote = 39, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, Equals = 61,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9, KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        internal static void BeginFrame() { down.Clear(); down.UnionWith(pressed); pressed.Clear(); }
        internal static void Reset() { pressed.Clear(); down.Clear(); }
        public static bool GetKeyDown(KeyCode k) => down.Contains(k);
        /// <summary>
        /// GetKey is true only in the frame after PressKey, just like GetKeyDown. Unity keeps
        /// GetKey true for as long as the key is held.
        /// </summary>
        public static bool GetKey(KeyCode k) => down.Contains(k);
        public static bool GetMouseButtonDown(int b) => down.Contains(KeyCode.Mouse0 + b);
        public static bool GetMouseButton(int b) => down.Contains(KeyCode.Mouse0 + b);
        public static int touchCount => 0;
    }
}
