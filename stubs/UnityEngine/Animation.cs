// Stand-in for UnityEngine's animation types: Animator (parameters, states that run for their
// length, StateMachineBehaviour callbacks), AnimatorStateInfo, AnimatorCullingMode,
// StateMachineBehaviour, the legacy Animation component, and AnimationCurve with Keyframe.
// Nothing is drawn or moved by an animation; states only keep time.
//
// Host face (Animator): SetStateLength(state, seconds) gives a state's length (1 s when not
// given); DefaultState is the state entered on first enable and on Rebind (set it before the
// object is activated); AddBehaviour(behaviour[, state]) attaches a StateMachineBehaviour to one
// state or, with no state, to every state; CurrentState and FiredTriggers show what is playing and
// which triggers were set; GetFloat and GetBool read parameters back. A trigger starts the state
// of the same name. Copies made by Instantiate keep the lengths, default state and behaviours
// (the behaviours are shared, not copied); parameters start empty.
// Host face (Animation): CurrentClip is the name last passed to Play.
// Host face (AnimationCurve): new AnimationCurve(keys) and Evaluate, for the curves assets hold.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }

    public struct AnimatorStateInfo
    {
        internal AnimatorStateInfo(float normalizedTime, float length)
        {
            this.normalizedTime = normalizedTime;
            this.length = length;
        }

        /// <summary>Time in the state over its length: 0 at the start, 1 at the end, then beyond.</summary>
        public float normalizedTime { get; }
        public float length { get; }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        [Serializable]
        private class StateLength
        {
            public string state;
            public float seconds;
        }

        [Serializable]
        private class StateBehaviour
        {
            public string state;
            public StateMachineBehaviour behaviour;
        }

        private static readonly List<Animator> Live = new List<Animator>();

        static Animator()
        {
            Engine.AfterUpdate += () =>
            {
                foreach (var a in Live.ToArray())
                    if (a.isActiveAndEnabled) a.Advance(Time.deltaTime);
            };
            Engine.OnReset += Live.Clear;
        }

        [SerializeField] private List<StateLength> _lengths = new List<StateLength>();
        [SerializeField] private List<StateBehaviour> _behaviours = new List<StateBehaviour>();
        [SerializeField] private string _defaultState = "";
        [SerializeField] private bool _keepStateOnDisable;
        [SerializeField] private AnimatorCullingMode _cullingMode;
        private readonly Dictionary<int, object> _parameters = new Dictionary<int, object>();
        private readonly List<string> _firedTriggers = new List<string>();
        private float _stateTime;
        private bool _initialized, _resetOnEnable;

        public AnimatorCullingMode cullingMode { get => _cullingMode; set => _cullingMode = value; }

        /// <summary>When false, deactivating the object returns the animator to its default state
        /// and empties its parameters on the next activation.</summary>
        public bool keepAnimatorControllerStateOnDisable { get => _keepStateOnDisable; set => _keepStateOnDisable = value; }

        // Host face

        public string DefaultState { get => _defaultState; set => _defaultState = value ?? ""; }
        public string CurrentState { get; private set; } = "";
        public IReadOnlyList<string> FiredTriggers => _firedTriggers;

        public void SetStateLength(string state, float seconds)
        {
            _lengths.RemoveAll(l => l.state == state);
            _lengths.Add(new StateLength { state = state, seconds = seconds });
        }

        public void AddBehaviour(StateMachineBehaviour behaviour, string state = null) =>
            _behaviours.Add(new StateBehaviour { state = state, behaviour = behaviour });

        public float GetFloat(string name) => _parameters.TryGetValue(StringToHash(name), out var v) && v is float f ? f : 0f;
        public bool GetBool(string name) => _parameters.TryGetValue(StringToHash(name), out var v) && v is bool b && b;

        // Parameters

        /// <summary>A stable hash of the name (FNV-1a); the same name always gives the same id.</summary>
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint h = 2166136261;
                foreach (char c in name ?? "") h = (h ^ c) * 16777619;
                return (int)h;
            }
        }

        public void SetFloat(string name, float value) => _parameters[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => _parameters[id] = value;
        public void SetBool(int id, bool value) => _parameters[id] = value;
        public void SetInteger(string name, int value) => _parameters[StringToHash(name)] = value;
        public int GetInteger(string name) => _parameters.TryGetValue(StringToHash(name), out var v) && v is int i ? i : 0;

        /// <summary>Starts the state named after the trigger, from its beginning.</summary>
        public void SetTrigger(string name)
        {
            _firedTriggers.Add(name);
            StartState(name, 0f);
        }

        // States

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);

        /// <summary>Starts the state at normalizedTime; with no time given, a state already playing
        /// goes on and another starts from 0. Only layer 0 exists.</summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (_initialized && CurrentState == stateName) return;
                normalizedTime = 0f;
            }
            StartState(stateName, normalizedTime);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => Info;

        /// <summary>Returns to the default state at its start and empties the parameters.</summary>
        public void Rebind()
        {
            _parameters.Clear();
            StartState(_defaultState, 0f);
        }

        /// <summary>Advances the current state by deltaTime, even while disabled.</summary>
        public void Update(float deltaTime) => Advance(deltaTime);

        private float LengthOf(string state) => _lengths.FirstOrDefault(l => l.state == state)?.seconds ?? 1f;

        private AnimatorStateInfo Info
        {
            get
            {
                float length = LengthOf(CurrentState);
                return new AnimatorStateInfo(length > 0 ? _stateTime / length : 1f, length);
            }
        }

        private IEnumerable<StateMachineBehaviour> BehavioursOf(string state) =>
            _behaviours.Where(b => b.behaviour != null && (b.state == null || b.state == state)).Select(b => b.behaviour).ToArray();

        private void StartState(string state, float normalizedTime)
        {
            _initialized = true;
            CurrentState = state ?? "";
            _stateTime = normalizedTime * LengthOf(CurrentState);
            foreach (var b in BehavioursOf(CurrentState))
                Safe(() => b.OnStateEnter(this, Info, 0));
        }

        private void Advance(float deltaTime)
        {
            if (!_initialized) StartState(_defaultState, 0f);
            _stateTime += deltaTime;
            foreach (var b in BehavioursOf(CurrentState))
                Safe(() => b.OnStateUpdate(this, Info, 0));
        }

        private static void Safe(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private void OnEnable()
        {
            if (!Live.Contains(this)) Live.Add(this);
            if (!_initialized || _resetOnEnable) Rebind();
            _resetOnEnable = false;
        }

        private void OnDisable()
        {
            Live.Remove(this);
            _resetOnEnable = !_keepStateOnDisable && !gameObject.activeInHierarchy;
        }
    }

    /// <summary>The legacy Animation component: remembers the clip it was asked to play.</summary>
    public class Animation : Behaviour
    {
        public string CurrentClip { get; private set; }

        public bool Play(string animation)
        {
            CurrentClip = animation;
            return true;
        }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    /// <summary>Keys sorted by time; Evaluate interpolates between them with cubic Hermite curves
    /// from the tangents (tangents equal to the slope give a straight line) and holds the first and
    /// last values outside the keys.</summary>
    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] private Keyframe[] _keys = new Keyframe[0];

        public AnimationCurve(params Keyframe[] keys) => this.keys = keys;

        public Keyframe[] keys
        {
            get => (Keyframe[])_keys.Clone();
            set => _keys = (value ?? new Keyframe[0]).OrderBy(k => k.time).ToArray();
        }

        public float Evaluate(float time)
        {
            if (_keys.Length == 0) return 0f;
            if (time <= _keys[0].time) return _keys[0].value;
            if (time >= _keys[_keys.Length - 1].time) return _keys[_keys.Length - 1].value;
            int i = 1;
            while (_keys[i].time < time) i++;
            Keyframe a = _keys[i - 1], b = _keys[i];
            float span = b.time - a.time;
            if (span <= 0f) return b.value;
            float s = (time - a.time) / span, s2 = s * s, s3 = s2 * s;
            return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * span * a.outTangent
                   + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * span * b.inTangent;
        }
    }
}
