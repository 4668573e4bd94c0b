// Stand-in for the Unity player loop, and the host face that the example and the tests use:
// Boot, Frame, Run, Reset and AddAsset. Keeps every object, runs Start, Update, coroutines and
// LateUpdate each frame and destroys what was destroyed at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly List<GameObject> AllObjects = new List<GameObject>();
        private static readonly List<Behaviour> Live = new List<Behaviour>();
        private static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly List<(Object obj, float at)> DestroyQueue = new List<(Object, float)>();
        internal static readonly Dictionary<string, object> Assets = new Dictionary<string, object>();

        /// <summary>Called once a frame after LateUpdate, for the packages that tick with the engine.
        /// Reset keeps the subscriptions.</summary>
        public static event Action AfterUpdate;

        /// <summary>Called by Reset, for the stand-ins that keep static state.</summary>
        public static event Action OnReset;

        public static void Boot(string firstScene)
        {
            var methods = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic && a.GetReferencedAssemblies().Any(r => r.Name == typeof(Engine).Assembly.GetName().Name))
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Select(m => (m, attr: m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>()))
                .Where(p => p.attr != null)
                .ToList();
            SceneManager.BeginLoad(firstScene);
            foreach (var (m, _) in methods.Where(p => p.attr.LoadType == RuntimeInitializeLoadType.BeforeSceneLoad)) m.Invoke(null, null);
            SceneManager.EndLoad();
            // Every load type other than BeforeSceneLoad runs after the scene is loaded, while
            // Unity runs SubsystemRegistration, AfterAssembliesLoaded and BeforeSplashScreen
            // methods before the first scene loads.
            foreach (var (m, _) in methods.Where(p => p.attr.LoadType != RuntimeInitializeLoadType.BeforeSceneLoad)) m.Invoke(null, null);
        }

        public static void AddAsset(string path, object asset)
        {
            if (asset is GameObject go)
            {
                go._scene = default;
                go.SetActiveSilently(true);
            }
            Assets[path] = asset;
        }

        public static void Run(float seconds, float deltaTime = 1 / 60f)
        {
            for (float t = 0; t < seconds - 1e-5f; t += deltaTime) Frame(deltaTime);
        }

        public static void Frame(float deltaTime = 1 / 60f)
        {
            Time.Advance(deltaTime);
            Input.BeginFrame();
            foreach (var b in Live.ToArray())
                if (b is MonoBehaviour && b._isEnabledLive && !b._started)
                {
                    b._started = true;
                    if (Messages.Call(b, "Start") is IEnumerator e) ((MonoBehaviour)b).StartCoroutine(e);
                }
            Send("Update");
            StepCoroutines();
            Send("LateUpdate");
            AfterUpdate?.Invoke();
            FlushDestroyed();
            Input.EndFrame();
        }

        public static void Reset()
        {
            foreach (var go in AllObjects.ToArray()) DestroyNow(go);
            AllObjects.Clear();
            Live.Clear();
            Coroutines.Clear();
            DestroyQueue.Clear();
            Assets.Clear();
            SceneManager.Reset();
            Time.Reset();
            Input.Reset();
            Application.Reset();
            PlayerPrefs.DeleteAll();
            Random.Reset();
            U2D.SpriteAtlasManager.Reset();
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
            Screen.Reset();
            QualitySettings.vSyncCount = 0;
            var handlers = OnReset;
            handlers?.Invoke();
        }

        private static void Send(string message)
        {
            foreach (var b in Live.ToArray())
                if (b._isEnabledLive && b._started) Messages.Call(b, message);
        }

        internal static void Register(GameObject go) => AllObjects.Add(go);

        internal static void AddLive(Behaviour b)
        {
            if (!Live.Contains(b)) Live.Add(b);
        }

        internal static IEnumerable<GameObject> SceneObjects() =>
            AllObjects.Where(g => !g._destroyed && g.scene.IsLive).ToArray();

        internal static IEnumerable<GameObject> AllGameObjects() => AllObjects.Where(g => !g._destroyed).ToArray();

        // Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine(owner, routine);
            Coroutines.Add(c);
            c.Step();
            return c;
        }

        internal static void StopCoroutine(Coroutine c)
        {
            if (c == null) return;
            c.Done = true;
            Coroutines.Remove(c);
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var c in Coroutines.Where(c => c.Owner == owner && c.Root == routine).ToArray()) StopCoroutine(c);
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (var c in Coroutines.Where(c => ReferenceEquals(c.Owner, owner)).ToArray()) StopCoroutine(c);
        }

        private static void StepCoroutines()
        {
            foreach (var c in Coroutines.ToArray())
                if (!c.Done) c.Step();
            Coroutines.RemoveAll(c => c.Done);
        }

        // Destruction

        internal static void ScheduleDestroy(Object obj, float delay) => DestroyQueue.Add((obj, Time.time + delay));

        private static void FlushDestroyed()
        {
            foreach (var item in DestroyQueue.Where(d => d.at <= Time.time + 1e-5f).ToArray())
            {
                DestroyQueue.Remove(item);
                DestroyNow(item.obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj._destroyed) return;
            // A Transform given here destroys its whole GameObject, where Unity refuses to destroy
            // a Transform and logs an error instead.
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                foreach (var c in go.Components.ToArray().Reverse()) DestroyComponent(c);
                go._destroyed = true;
                go.transform.SetParentSilently(null);
                AllObjects.Remove(go);
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c) DestroyComponent(c);
            else obj._destroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            if (c._destroyed) return;
            if (c is Behaviour b)
            {
                bool wasLive = b._isEnabledLive;
                if (wasLive)
                {
                    b._isEnabledLive = false;
                    if (b is MonoBehaviour mb) mb.StopAllCoroutines();
                    Messages.Call(b, "OnDisable");
                }
                if (b._awoken) Messages.Call(b, "OnDestroy");
                Live.Remove(b);
            }
            else if (c._awoken) Messages.Call(c, "OnDestroy");
            c._destroyed = true;
            if (!(c is Transform)) c.gameObject.Components.Remove(c);
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Root;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private object _wait;
        private float _waitUntil;
        private int _frame = -1;
        internal bool Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            Root = routine;
            _stack.Push(routine);
        }

        private bool Waiting()
        {
            if (Time.frameCount == _frame) return true;
            switch (_wait)
            {
                case null: return false;
                case WaitForSeconds _: return Time.time < _waitUntil - 1e-5f;
                case CustomYieldInstruction cy: return cy.keepWaiting;
                case Coroutine co: return !co.Done;
                case AsyncOperation op: return !op.isDone;
                default: return false;
            }
        }

        internal void Step()
        {
            if (Done) return;
            if (Owner == null || !Owner.gameObject.activeInHierarchy) { Done = true; return; }
            if (Waiting()) return;
            _wait = null;
            while (_stack.Count > 0)
            {
                var top = _stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Done = true;
                    return;
                }
                if (Done) return;
                if (!moved) { _stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested) { _stack.Push(nested); continue; }
                if (y is Coroutine co && co.Done || y is AsyncOperation op && op.isDone) continue;
                _wait = y;
                _frame = Time.frameCount;
                if (y is WaitForSeconds ws) _waitUntil = Time.time + ws.Seconds;
                return;
            }
            Done = true;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) => Seconds = seconds;
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;
        public WaitWhile(Func<bool> predicate) => _predicate = predicate;
        public override bool keepWaiting => _predicate();
    }

}
