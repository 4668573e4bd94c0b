// Stand-in for UnityEngine's player services: scenes (SceneManager, Scene, AsyncOperation), Time,
// Input (with the host face SetMousePosition, SetMouseButton, SetKey, SetScroll, SetAxis), Debug,
// Application, Screen, QualitySettings, Cursor, PlayerPrefs, Resources and JsonUtility. They keep
// what is set and nothing is rendered.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal SceneData Data;
        internal Scene(SceneData data) => Data = data;
        public string name => Data?.Name;
        public bool IsValid() => Data != null;
        internal bool IsLive => Data != null && Data.Loaded;
        public GameObject[] GetRootGameObjects()
        {
            var data = Data;
            return Engine.AllGameObjects().Where(g => g.transform.parent == null && g._scene.Data == data && data != null).ToArray();
        }
        public static bool operator ==(Scene a, Scene b) => a.Data == b.Data;
        public static bool operator !=(Scene a, Scene b) => a.Data != b.Data;
        public override bool Equals(object o) => o is Scene s && s.Data == Data;
        public override int GetHashCode() => Data?.GetHashCode() ?? 0;
    }

    internal class SceneData
    {
        public string Name;
        public bool Loaded = true;
    }

    public static class SceneManager
    {
        // As in the player, there is always an active scene: an untitled one until a load.
        private static Scene _active = new Scene(new SceneData { Name = "" });
        internal static Scene DontDestroyScene = new Scene(new SceneData { Name = "DontDestroyOnLoad" });

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => _active;

        /// <summary>
        /// Loads at once: the old scene's root objects are destroyed and sceneLoaded is raised
        /// before this returns, and any name is accepted. Unity finishes the load in the next frame
        /// and needs the scene in the build.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            BeginLoad(sceneName);
            EndLoad();
        }

        // The old scene goes and the new one is active; objects made now belong to it.
        internal static void BeginLoad(string sceneName)
        {
            var old = _active;
            if (old.Data != null)
            {
                foreach (var go in old.GetRootGameObjects()) Engine.DestroyNow(go);
                old.Data.Loaded = false;
            }
            _active = new Scene(new SceneData { Name = sceneName });
        }

        internal static void EndLoad() => sceneLoaded?.Invoke(_active, LoadSceneMode.Single);

        /// <summary>
        /// mode is ignored, so every load replaces the scene, and allowSceneActivation is not read.
        /// progress jumps from 0 to 1 after the next update, and a Reset before then cancels the
        /// load.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var op = new AsyncOperation();
            var generation = _generation;
            Engine.AfterUpdate += Load;
            return op;

            void Load()
            {
                Engine.AfterUpdate -= Load;
                if (generation != _generation) return;
                LoadScene(sceneName);
                op.isDone = true;
                op.progress = 1f;
            }
        }

        private static int _generation;

        internal static void Reset()
        {
            _generation++;
            _active = new Scene(new SceneData { Name = "" });
            DontDestroyScene = new Scene(new SceneData { Name = "DontDestroyOnLoad" });
            sceneLoaded = null;
        }
    }
}

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float smoothDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            // No smoothing is done: smoothDeltaTime simply equals deltaTime.
            smoothDeltaTime = deltaTime;
            time += deltaTime;
        }

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = smoothDeltaTime = time = 0;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    public enum KeyCode
    {
        None, Return, Escape, Space, KeypadPlus, KeypadMinus, LeftShift, RightShift, LeftControl,
        LeftArrow, RightArrow, UpArrow, DownArrow, A, D, S, W
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int fingerId { get; set; }
    }

    public static class Input
    {
        private static readonly HashSet<int> Buttons = new HashSet<int>(), ButtonsDown = new HashSet<int>(), ButtonsUp = new HashSet<int>();
        private static readonly HashSet<KeyCode> Keys = new HashSet<KeyCode>(), KeysDown = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
        private static readonly List<Touch> Touches = new List<Touch>();
        private static Vector2 _scroll, _pendingScroll;

        public static Vector3 mousePosition { get; private set; }
        public static Vector2 mouseScrollDelta => _scroll;
        public static int touchCount => Touches.Count;
        public static bool GetMouseButton(int button) => Buttons.Contains(button);
        public static bool GetMouseButtonDown(int button) => ButtonsDown.Contains(button);
        public static bool GetMouseButtonUp(int button) => ButtonsUp.Contains(button);
        public static bool GetKey(KeyCode key) => Keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => KeysDown.Contains(key);
        public static float GetAxis(string axisName) => Axes.TryGetValue(axisName, out var v) ? v : 0f;
        public static Touch GetTouch(int index) => Touches[index];

        // Host face: the state changes take effect at the start of the next frame.
        private static readonly List<Action> Pending = new List<Action>();

        public static void SetMousePosition(Vector3 pos) => mousePosition = pos;

        public static void SetMouseButton(int button, bool down) => Pending.Add(() =>
        {
            if (down && Buttons.Add(button)) ButtonsDown.Add(button);
            if (!down && Buttons.Remove(button)) ButtonsUp.Add(button);
        });

        public static void SetKey(KeyCode key, bool down) => Pending.Add(() =>
        {
            if (down && Keys.Add(key)) KeysDown.Add(key);
            if (!down) Keys.Remove(key);
        });

        public static void SetScroll(float y) => _pendingScroll = new Vector2(0, y);
        public static void SetAxis(string name, float value) => Axes[name] = value;
        public static void SetTouches(params Touch[] touches) { Touches.Clear(); Touches.AddRange(touches); }

        internal static void BeginFrame()
        {
            foreach (var a in Pending.ToArray()) a();
            Pending.Clear();
            _scroll = _pendingScroll;
            _pendingScroll = Vector2.zero;
        }

        internal static void EndFrame()
        {
            ButtonsDown.Clear(); ButtonsUp.Clear(); KeysDown.Clear();
        }

        internal static void Reset()
        {
            Pending.Clear(); Buttons.Clear(); Keys.Clear(); Axes.Clear(); Touches.Clear();
            EndFrame();
            _scroll = _pendingScroll = Vector2.zero;
            mousePosition = Vector3.zero;
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);

        private static void Write(LogType type, object message)
        {
            var text = message?.ToString() ?? "Null";
            Console.WriteLine(type == LogType.Log ? text : $"{type}: {text}");
            Application.RaiseLog(text, message is Exception e ? e.StackTrace : "", type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        private static string _streamingAssetsPath;

        public static bool isPlaying { get; set; } = true;
        public static bool isFocused { get; set; } = true;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static string companyName { get; set; } = "DefaultCompany";

        public static string streamingAssetsPath
        {
            get => _streamingAssetsPath ?? Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
            set => _streamingAssetsPath = value;
        }

        /// <summary>
        /// OpenURL and Quit only write a log line, while Unity opens the link and closes the
        /// player.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log($"OpenURL: {url}");
        public static void Quit() => Debug.Log("Application.Quit");

        internal static void RaiseLog(string text, string trace, LogType type) => logMessageReceived?.Invoke(text, trace, type);

        internal static void Reset()
        {
            logMessageReceived = null;
            _streamingAssetsPath = null;
            isPlaying = isFocused = true;
            runInBackground = false;
            targetFrameRate = -1;
            companyName = "DefaultCompany";
        }
    }

    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static bool fullScreen { get; set; }
        public static FullScreenMode fullScreenMode { get; set; }
        public static Resolution currentResolution { get; set; } = new Resolution { width = 1920, height = 1080 };

        /// <summary>
        /// preferredRefreshRate is ignored.
        /// </summary>
        public static void SetResolution(int w, int h, bool fullscreen, int preferredRefreshRate)
        {
            width = w;
            height = h;
            fullScreen = fullscreen;
        }

        internal static void Reset()
        {
            width = 1920;
            height = 1080;
            fullScreen = false;
            fullScreenMode = FullScreenMode.ExclusiveFullScreen;
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }

    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        public static Texture2D Current { get; private set; }
        /// <summary>
        /// hotspot and mode are ignored, and only the texture is kept.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode mode) => Current = texture;
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Only DeleteAll is offered, without Unity's getters and setters, so nothing is ever
        /// stored or saved to disk.
        /// </summary>
        private static readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        public static void DeleteAll() => Values.Clear();
    }

    public static class Resources
    {
        public static Object Load(string path) => Load<Object>(path);

        public static T Load<T>(string path) where T : Object
        {
            // Registered assets are checked first. Otherwise a file under Resources beside the
            // binary, matched by its path without extension, comes back as a TextAsset, so any
            // other T yields null where Unity would load that asset type.
            if (Engine.Assets.TryGetValue(path, out var asset)) return asset as T;
            var dir = Path.Combine(AppContext.BaseDirectory, "Resources");
            var file = Directory.Exists(dir)
                ? Directory.GetFiles(dir, "*", SearchOption.AllDirectories).FirstOrDefault(f =>
                    Path.ChangeExtension(Path.GetRelativePath(dir, f), null).Replace('\\', '/') == path)
                : null;
            return file == null ? null : new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) } as T;
        }

        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            var objects = Engine.AllGameObjects().Cast<Object>()
                .Concat(Engine.AllGameObjects().SelectMany(g => g.Components))
                .Concat(Engine.Assets.Values.OfType<Object>())
                .Where(type.IsInstanceOfType).Distinct().ToArray();
            var result = Array.CreateInstance(type, objects.Length);
            Array.Copy(objects, result, objects.Length);
            return (Object[])result;
        }

        public static void UnloadAsset(Object assetToUnload) { }
        /// <summary>
        /// Completes at once, while in Unity the unload is asynchronous.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true, progress = 1f };
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) => this.text = text;
        public string text { get; }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => (T)Serialization.Json.Read(json, typeof(T));
        public static string ToJson(object obj) => Serialization.Json.Write(obj);
    }
}
