// Stand-in for Unity's small static services and attributes: Random, Time, Debug, Screen, SystemInfo, Application,
// Input, KeyCode and the inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }

    public class UnityException : Exception { public UnityException(string message) : base(message) { } }

    public static class Random
    {
        static System.Random rng = new System.Random();
        public static void InitState(int seed) { rng = new System.Random(seed); }
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
        /// <summary>
        /// The result never reaches max, since NextDouble stays below 1, while Unity's float Range
        /// can also return max.
        /// </summary>
        public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
    }

    public static class Time
    {
        public static float time { get { return (float)EngineLoop.gameTime; } }
        public static float deltaTime { get { return EngineLoop.FrameTime; } }
        /// <summary>
        /// Here fixedDeltaTime equals the frame step, but in Unity it is a separate setting.
        /// </summary>
        public static float fixedDeltaTime { get { return EngineLoop.FrameTime; } }
        public static float realtimeSinceStartup { get { return (float)EngineLoop.realTime; } }
    }

    public static class Debug
    {
        /// <summary>
        /// With no LogSink set, messages are dropped, whereas Unity always logs them.
        /// </summary>
        static void Write(string s) { Action<string> sink = EngineLoop.LogSink; if (sink != null) sink(s); }
        public static void Log(object message) { Write(message == null ? "Null" : message.ToString()); }
        public static void LogWarning(object message) { Write("Warning: " + message); }
        public static void LogError(object message) { Write("Error: " + message); }
        public static void LogException(Exception exception) { Write("Exception: " + exception); }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed at 1242 by 2208 pixels, while Unity reports the real screen.
        /// </summary>
        public static int width { get { return 1242; } }
        public static int height { get { return 2208; } }
        public static int sleepTimeout { get; set; }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                // The id is the lowercase hex SHA-1 of the full data path, so it changes with
                // EngineLoop.DataPath, whereas Unity's comes from the device.
                byte[] h = SHA1.HashData(Encoding.UTF8.GetBytes(Path.TrimEndingDirectorySeparator(Path.GetFullPath(EngineLoop.DataPath ?? ""))));
                return Convert.ToHexString(h).ToLowerInvariant();
            }
        }
        public static string deviceModel { get { return "Stand-in Device"; } }
        public static int systemMemorySize { get { return 4096; } }
        public static string operatingSystem { get { return "Android OS 9 / API-28 (stand-in)"; } }
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish,
        Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        public static string persistentDataPath
        {
            get { string p = EngineLoop.DataPath; Directory.CreateDirectory(p); return p; }
        }
        public static NetworkReachability internetReachability
        {
            get { return EngineLoop.NetworkOn ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
        }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static string version { get { return "1.0"; } }
        public static int targetFrameRate { get; set; } = -1;
        public static void OpenURL(string url)
        {
            // The URL is only recorded and logged and nothing is opened, unlike Unity.
            EngineLoop.OpenedUrls.Add(url);
            Debug.Log("Application.OpenURL: " + url);
        }
        public static void Quit()
        {
            // Quit only sets QuitRequested and logs, whereas in a built Unity player it closes the
            // application.
            EngineLoop.QuitRequested = true;
            Debug.Log("Application.Quit");
        }
    }

    public enum KeyCode
    {
        None = 0, Escape = 27, A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public TouchPhase phase;
    }

    public static class Input
    {
        enum Kind { Press, Move, Release, Key }
        static readonly Queue<(Kind kind, Vector2 pos, KeyCode key)> queue = new Queue<(Kind, Vector2, KeyCode)>();
        static bool held, down, up;
        static KeyCode keyDown;
        static Vector3 mouse;

        internal static void Enqueue(int kind, Vector2 pos, KeyCode key) { lock (queue) queue.Enqueue(((Kind)kind, pos, key)); }
        internal static void ResetState() { lock (queue) queue.Clear(); held = down = up = false; keyDown = KeyCode.None; mouse = Vector3.zero; }

        // One queued event is applied per frame, so a press, moves and a release are seen in order; the UI
        // gets them too, as the EventSystem would (a drag on a ScrollRect's view scrolls it).
        internal static void BeginFrame()
        {
            down = up = false;
            keyDown = KeyCode.None;
            (Kind kind, Vector2 pos, KeyCode key) e;
            lock (queue) { if (queue.Count == 0) return; e = queue.Dequeue(); }
            switch (e.kind)
            {
                case Kind.Press: mouse = e.pos; held = down = true; UI.ScrollRect.PointerPress(e.pos); break;
                case Kind.Move: mouse = e.pos; UI.ScrollRect.PointerDrag(e.pos, false); break;
                case Kind.Release: mouse = e.pos; held = false; up = true; UI.ScrollRect.PointerDrag(e.pos, true); break;
                case Kind.Key: keyDown = e.key; break;
            }
        }

        public static Vector3 mousePosition { get { return mouse; } }
        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetMouseButton(int button) { return button == 0 && held; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
        public static bool GetKeyDown(KeyCode key) { return key != KeyCode.None && keyDown == key; }
        public static int touchCount { get { return 0; } }
        public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
    }

    public static partial class EngineLoop
    {
        public static void Press(Vector2 screen) { Input.Enqueue(0, screen, KeyCode.None); }
        public static void Move(Vector2 screen) { Input.Enqueue(1, screen, KeyCode.None); }
        public static void Release(Vector2 screen) { Input.Enqueue(2, screen, KeyCode.None); }
        public static void KeyDown(KeyCode k) { Input.Enqueue(3, Vector2.zero, k); }
    }
}
