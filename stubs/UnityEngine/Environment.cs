// Part of the stand-in for the Unity engine: Time, Input, Screen and Application as state the host sets, Resources, Debug and the attributes.
namespace UnityEngine
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    /// <summary>Frame time: deltaTime is the host's frame step (1/60 s by default) times timeScale.</summary>
    public static partial class Time
    {
        private const float DefaultStep = 1f / 60f;
        private static float step = DefaultStep;
        private static float scale = 1f;

        public static float deltaTime
        {
            get { return step * scale; }
            // deltaTime has a setter here, and it sets the unscaled frame step. In Unity,
            // deltaTime is read-only and measured from the real frame time.
            set { step = value; }
        }

        public static float unscaledDeltaTime
        {
            get { return step; }
        }

        public static float timeScale
        {
            get { return scale; }
            set { scale = value; }
        }

        public static float time { get; set; }

        /// <summary>
        /// Advance moves this only by the frame step, unless the host sets it. Unity reads it from
        /// the real clock, so here it does not move while code runs within a frame.
        /// </summary>
        public static float realtimeSinceStartup { get; set; }

        public static int frameCount { get; set; }

        internal static void Advance()
        {
            frameCount++;
            time += deltaTime;
            realtimeSinceStartup += step;
        }

        internal static void Reset()
        {
            step = DefaultStep;
            scale = 1f;
            time = 0f;
            realtimeSinceStartup = 0f;
            frameCount = 0;
        }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Clear = 12,
        Return = 13,
        Pause = 19,
        Escape = 27,
        Space = 32,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57,
        A = 97,
        B = 98,
        C = 99,
        D = 100,
        E = 101,
        F = 102,
        G = 103,
        H = 104,
        I = 105,
        J = 106,
        K = 107,
        L = 108,
        M = 109,
        N = 110,
        O = 111,
        P = 112,
        Q = 113,
        R = 114,
        S = 115,
        T = 116,
        U = 117,
        V = 118,
        W = 119,
        X = 120,
        Y = 121,
        Z = 122,
        Delete = 127,
        Keypad0 = 256,
        Keypad1 = 257,
        Keypad2 = 258,
        Keypad3 = 259,
        Keypad4 = 260,
        Keypad5 = 261,
        Keypad6 = 262,
        Keypad7 = 263,
        Keypad8 = 264,
        Keypad9 = 265,
        KeypadPeriod = 266,
        KeypadDivide = 267,
        KeypadMultiply = 268,
        KeypadMinus = 269,
        KeypadPlus = 270,
        KeypadEnter = 271,
        KeypadEquals = 272,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Insert = 277,
        Home = 278,
        End = 279,
        PageUp = 280,
        PageDown = 281,
        F1 = 282,
        F2 = 283,
        F3 = 284,
        F4 = 285,
        F5 = 286,
        F6 = 287,
        F7 = 288,
        F8 = 289,
        F9 = 290,
        F10 = 291,
        F11 = 292,
        F12 = 293,
        F13 = 294,
        F14 = 295,
        F15 = 296,
        Numlock = 300,
        CapsLock = 301,
        ScrollLock = 302,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        RightAlt = 307,
        LeftAlt = 308,
        RightCommand = 309,
        LeftCommand = 310,
        LeftWindows = 311,
        RightWindows = 312,
        AltGr = 313,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325,
        Mouse3 = 326,
        Mouse4 = 327,
        Mouse5 = 328,
        Mouse6 = 329,
    }

    /// <summary>Input state the host sets; a press or release reads as Down or Up until the end of the next frame.</summary>
    public static partial class Input
    {
        private static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> Pressed = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> Released = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; set; }

        /// <summary>The characters typed this frame.</summary>
        public static string inputString { get; set; }

        public static bool GetKey(KeyCode key) { return Held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return Pressed.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return Released.Contains(key); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

        /// <summary>Presses or releases a key, for the host.</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (down && Held.Add(key))
            {
                Pressed.Add(key);
            }
            else if (!down && Held.Remove(key))
            {
                Released.Add(key);
            }
        }

        public static void SetMouseButton(int button, bool down)
        {
            SetKey(KeyCode.Mouse0 + button, down);
        }

        internal static void EndFrame()
        {
            Pressed.Clear();
            Released.Clear();
            inputString = string.Empty;
        }

        internal static void Reset()
        {
            Held.Clear();
            EndFrame();
            mousePosition = Vector3.zero;
        }
    }

    public partial struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString() { return string.Format("{0} x {1} @ {2}Hz", this.width, this.height, this.refreshRate); }
    }

    /// <summary>The window's size and the resolutions on offer, which the host sets.</summary>
    public static partial class Screen
    {
        public static int width { get; set; }
        public static int height { get; set; }
        public static bool fullScreen { get; set; }

        private static int refreshRate;

        public static Resolution currentResolution
        {
            get { return new Resolution { width = width, height = height, refreshRate = refreshRate }; }
        }

        private static Resolution[] offered;

        /// <summary>The resolutions on offer: those the host sets, else the current one alone.</summary>
        public static Resolution[] resolutions
        {
            // With no list set, this gives only the current resolution. Unity lists the modes the
            // display supports.
            get { return offered ?? new[] { currentResolution }; }
            set { offered = value; }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            SetResolution(width, height, fullscreen);
            refreshRate = preferredRefreshRate;
        }

        internal static void Reset()
        {
            offered = null;
            // The screen starts as a fixed 1024 x 768 window at 60 Hz, whatever the display.
            SetResolution(1024, 768, false, 60);
        }

        static Screen()
        {
            Reset();
        }
    }

    /// <summary>The player's side of the application: always playing; its folders lie under the folder the host runs in.</summary>
    public static partial class Application
    {
        static Application()
        {
            targetFrameRate = -1;
        }

        /// <summary>True as in a player; the host sets it false to run the loop as the editor does outside play mode.</summary>
        public static bool isPlaying { get; set; } = true;

        public static bool isEditor
        {
            get { return false; }
        }

        public static int targetFrameRate { get; set; }

        public static string dataPath
        {
            // Data and PersistentData lie under the current directory on every platform. Unity
            // places them per platform: dataPath beside the player's executable and
            // persistentDataPath in a per-user folder.
            get { return Path.Combine(Environment.CurrentDirectory, "Data"); }
        }

        public static string persistentDataPath
        {
            get { return Path.Combine(Environment.CurrentDirectory, "PersistentData"); }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(dataPath, "StreamingAssets"); }
        }

        public static void LoadLevel(string name)
        {
            // The scene is built at once, inside this call, so code after the call already sees
            // the new objects. Unity completes a level load only after the current frame.
            EngineLoop.LoadScene(name, false);
        }

        public static void LoadLevelAdditive(string name)
        {
            EngineLoop.LoadScene(name, true);
        }

        /// <summary>The scene is built at the start of the next frame; the operation is done then. Null for a scene nothing registered.</summary>
        public static AsyncOperation LoadLevelAdditiveAsync(string name)
        {
            AsyncOperation operation = new AsyncOperation();
            return EngineLoop.LoadSceneNextFrame(name, operation) ? operation : null;
        }
    }

    public partial class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; private set; }

        public byte[] bytes
        {
            // The bytes are the text re-encoded as UTF-8. A binary file read into a TextAsset
            // therefore does not give back its own bytes, as Unity's bytes does.
            get { return System.Text.Encoding.UTF8.GetBytes(this.text); }
        }
    }

    /// <summary>Assets by path: objects the host registers (prefabs among them), else text files under Folder as TextAssets.</summary>
    public static partial class Resources
    {
        private static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        static Resources()
        {
            Reset();
        }

        /// <summary>The folder files are loaded from; Resources under the folder the host runs in by default.</summary>
        public static string Folder { get; set; }

        /// <summary>Registers an asset; a GameObject becomes a prefab: it stays out of the scene and only its clones run.</summary>
        public static void Register(string path, Object asset)
        {
            GameObject prefab = asset as GameObject;
            if (prefab != null)
            {
                bool wasActive = prefab.activeInHierarchy;
                prefab.IsAsset = true;
                EngineLoop.OnActivationChanged(prefab, wasActive);
            }

            Assets[Normalize(path)] = asset;
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset;
            if (Assets.TryGetValue(Normalize(path), out asset))
            {
                return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
            }

            string file = FindFile(Normalize(path));
            return file != null && systemTypeInstance.IsAssignableFrom(typeof(TextAsset)) ? new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) } : null;
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        /// <summary>Every asset of the type in that folder.</summary>
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string prefix = Normalize(path) + "/";
            List<Object> found = Assets.Where(pair => pair.Key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && systemTypeInstance.IsInstanceOfType(pair.Value)).Select(pair => pair.Value).ToList();
            string folder = Path.Combine(Folder, Normalize(path));
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)) && Directory.Exists(folder))
            {
                found.AddRange(Directory.GetFiles(folder).Select(file => (Object)new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) }));
            }

            return found.ToArray();
        }

        internal static void Reset()
        {
            Assets.Clear();
            Folder = Path.Combine(Environment.CurrentDirectory, "Resources");
        }

        private static string Normalize(string path)
        {
            return path.Replace('\\', '/').Trim('/');
        }

        /// <summary>The file at that path under Folder, its extension left out as the engine's paths do.</summary>
        private static string FindFile(string path)
        {
            string folder = Path.GetDirectoryName(Path.Combine(Folder, path));
            if (!Directory.Exists(folder))
            {
                return null;
            }

            string name = Path.GetFileName(path);
            // A name with its extension matches here as well as one without. Unity finds a
            // Resources asset only by the path without the extension.
            return Directory.GetFiles(folder).FirstOrDefault(file => Path.GetFileNameWithoutExtension(file) == name || Path.GetFileName(file) == name);
        }
    }

    /// <summary>The log, written to the console.</summary>
    public static partial class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        /// <summary>
        /// The context object is dropped. In Unity, it points the log entry at that object in the
        /// editor.
        /// </summary>
        public static void Log(object message, Object context)
        {
            Log(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogWarning(object message, Object context)
        {
            LogWarning(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        public static void LogError(object message, Object context)
        {
            LogError(message);
        }

        public static void LogException(Exception exception)
        {
            Console.WriteLine("Exception: " + exception);
        }

        public static void LogException(Exception exception, Object context)
        {
            LogException(exception);
        }

        public static void Assert(bool condition)
        {
            if (!condition)
            {
                LogError("Assertion failed");
            }
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition)
            {
                LogError("Assertion failed: " + message);
            }
        }

        /// <summary>Draws nothing: there is no renderer.</summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f)
        {
        }
    }

    public sealed partial class SerializeField : Attribute
    {
    }

    public sealed partial class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed partial class ExecuteInEditMode : Attribute
    {
    }

    /// <summary>The components AddComponent adds first where the object lacks them.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed partial class RequireComponent : Attribute
    {
        /// <summary>
        /// Only the one-type and two-type forms exist here. Unity also offers a three-type
        /// constructor.
        /// </summary>
        public RequireComponent(Type requiredComponent)
        {
            this.Types = new[] { requiredComponent };
        }

        public RequireComponent(Type requiredComponent, Type requiredComponent2)
        {
            this.Types = new[] { requiredComponent, requiredComponent2 };
        }

        internal Type[] Types { get; private set; }
    }
}
