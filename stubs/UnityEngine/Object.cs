// Stand-in for UnityEngine.Object: names, fake null after Destroy, Instantiate (serialized fields
// copied, references into the copied hierarchy pointed at the copies), Destroy at the end of the
// frame, DontDestroyOnLoad and FindObjectOfType(s).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextId;
        private readonly int _id = ++_nextId;
        internal bool _destroyed;

        public string name { get; set; }

        public int GetInstanceID() => _id;

        /// <summary>
        /// Gives only the name, whereas Unity appends the type in parentheses, as in "Cube
        /// (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => name;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => _id;

        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o._destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public static T Instantiate<T>(T original) where T : Object => (T)Copier.Instantiate(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Copier.Instantiate(original, parent);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Instantiate(original, position, rotation, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            var copy = (T)Copier.Instantiate(original, parent, position, rotation);
            return copy;
        }

        public static Object Instantiate(Object original) => Copier.Instantiate(original, null);

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Engine.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            // Moves the root of the target's hierarchy even when the target is a child, whereas
            // Unity only warns and leaves a non-root object in place.
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            go.transform.root.gameObject.MoveToScene(SceneManagement.SceneManager.DontDestroyScene);
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();

        /// <summary>
        /// Only components are collected, so asking for GameObject finds nothing here, whereas
        /// Unity returns the active GameObjects.
        /// </summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (var go in Engine.SceneObjects().Where(g => g.activeInHierarchy))
                found.AddRange(go.Components.Where(c => type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)));
            return found.ToArray();
        }
    }

    // Copies GameObject hierarchies and ScriptableObjects the way Instantiate does.
    internal static class Copier
    {
        public static Object Instantiate(Object original, Transform parent, Vector3? position = null, Quaternion? rotation = null)
        {
            if (original is ScriptableObject so)
            {
                var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                var clone = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                map[so] = clone;
                CopyFields(so, clone, map);
                clone.name = so.name + "(Clone)";
                clone.RunAwake();
                return clone;
            }

            var srcGo = original as GameObject ?? ((Component)original).gameObject;
            var mapping = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var copyGo = CreateShell(srcGo, mapping);
            foreach (var pair in mapping.ToList())
                if (pair.Key is Component sc && !(sc is Transform))
                    CopyFields(sc, pair.Value, mapping);
                else if (pair.Key is Transform st)
                    ((Transform)pair.Value).CopyLocal(st);
            copyGo.name = srcGo.name + "(Clone)";
            if (parent != null) copyGo.transform.SetParent(parent, false);
            if (position.HasValue) copyGo.transform.position = position.Value;
            if (rotation.HasValue) copyGo.transform.rotation = rotation.Value;
            copyGo.MoveToScene(parent != null ? parent.gameObject.scene : SceneManagement.SceneManager.GetActiveScene());
            copyGo.RefreshActivity();
            return original is GameObject ? copyGo : (Object)mapping[original];
        }

        private static GameObject CreateShell(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, false);
            if (src.transform is RectTransform) go.AddComponentSilently(src.transform.GetType());
            go.SetActiveSilently(src.activeSelf);
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.Components.Where(c => !(c is Transform)))
            {
                var nc = go.AddComponentSilently(c.GetType());
                map[c] = nc;
            }
            foreach (Transform child in src.transform)
            {
                var cgo = CreateShell(child.gameObject, map);
                cgo.transform.SetParentSilently(go.transform);
            }
            return go;
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type t)
        {
            for (; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Skipping compiler-generated fields drops auto-properties marked [field:
                    // SerializeField], which Unity serializes and so copies on Instantiate.
                    if (f.IsInitOnly || f.IsNotSerialized || f.IsDefined(typeof(CompilerGeneratedAttribute))) continue;
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField))) yield return f;
                }
        }

        internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            (src as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            foreach (var f in SerializedFields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), map));
            (dst as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }

        private static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (v is Object uo) return map.TryGetValue(uo, out var m) ? m : uo;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is Delegate) return v;
            if (v is Array arr)
            {
                var na = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) na.SetValue(CopyValue(arr.GetValue(i), map), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)v) nl.Add(CopyValue(item, map));
                return nl;
            }
            if (t.IsValueType && !t.IsDefined(typeof(SerializableAttribute))) return v;
            if (t.IsDefined(typeof(SerializableAttribute)) || v is Events.UnityEventBase)
            {
                var copy = t.IsValueType ? Activator.CreateInstance(t) : RuntimeHelpers.GetUninitializedObject(t);
                if (!t.IsValueType)
                {
                    var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                    if (ctor != null) copy = ctor.Invoke(null);
                }
                if (v is Events.UnityEventBase ev) { ((Events.UnityEventBase)copy).CopyFrom(ev, o => CopyValue(o, map)); return copy; }
                object boxed = copy;
                CopyFields(v, boxed, map);
                return boxed;
            }
            // Values of types Unity does not serialize, such as delegates, dictionaries and
            // classes without [Serializable], come back as the same reference, so the clone shares
            // them with the original; Unity's Instantiate does not carry such fields over.
            return v;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            so.RunAwake();
            return so;
        }

        /// <summary>
        /// Only Awake runs here; in Unity, CreateInstance and Instantiate of a ScriptableObject
        /// also call OnEnable.
        /// </summary>
        internal void RunAwake() => Messages.Call(this, "Awake");
    }

    // Finds and calls the message methods of any access by name.
    internal static class Messages
    {
        private static readonly Dictionary<(Type, string), MethodInfo> Cache = new Dictionary<(Type, string), MethodInfo>();

        public static MethodInfo Find(Type t, string name)
        {
            if (Cache.TryGetValue((t, name), out var m)) return m;
            for (var k = t; k != null && m == null; k = k.BaseType)
                m = k.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return Cache[(t, name)] = m;
        }

        public static object Call(object target, string name)
        {
            var m = Find(target.GetType(), name);
            if (m == null) return null;
            try
            {
                return m.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute { public RequireComponent(Type type) { } public RequireComponent(Type type, Type type2) { } }
    [AttributeUsage(AttributeTargets.Class)] public class CreateAssetMenuAttribute : Attribute { public string fileName; public string menuName; public int order; }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class DisallowMultipleComponent : Attribute { }
    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad }
    [AttributeUsage(AttributeTargets.Method)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeOnLoadMethodAttribute() { }
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { LoadType = loadType; }
        public RuntimeInitializeLoadType LoadType { get; } = RuntimeInitializeLoadType.AfterSceneLoad;
    }
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }
}

namespace UnityEngine.Serialization
{
    /// <summary>
    /// The old name is ignored here, and Copier and Json match fields by their current name only,
    /// unlike Unity, which loads data saved under the old name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}
