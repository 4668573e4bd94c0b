// Stand-in for UnityEngine.Playables (PlayableDirector, PlayableGraph, Playable, ScriptPlayable,
// PlayableAsset, PlayableBehaviour, FrameData, PlayState, IPropertyPreview, IPropertyCollector)
// and for UnityEngine's ExposedReference and IExposedPropertyTable.
//
// A director plays its playableAsset (a TimelineAsset, see Timeline.cs) on a graph of its own,
// advanced each frame by Time.deltaTime while the director is active and enabled, or at once by
// playableGraph.Evaluate(dt). At each step the time moves first; then every clip whose
// [start, start + duration) holds the time gets its playable, created from its asset once, and
// its behaviour's ProcessFrame with the track's binding as playerData; a clip the time has left
// gets OnBehaviourPause. When the time reaches the duration, the playing clips get
// OnBehaviourPause, every created playable OnPlayableDestroy, the graph is done and the director
// is Paused. Exceptions thrown by behaviours are logged, as Unity does.
//
// Host face: playableAsset (set it to a TimelineAsset), SetGenericBinding(track, obj) (a
// GameObject bound to a track whose TrackBindingType is a component type stands for that
// component), SetReferenceValue(name, obj) for ExposedReference.exposedName, and
// ExposedReference's exposedName and defaultValue fields.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Timeline;

namespace UnityEngine
{
    public interface IExposedPropertyTable
    {
        Object GetReferenceValue(string id, out bool idValid);
    }

    [Serializable]
    public struct ExposedReference<T> where T : Object
    {
        public string exposedName;
        public Object defaultValue;

        /// <summary>The resolver's object for exposedName, else defaultValue.</summary>
        public T Resolve(IExposedPropertyTable resolver)
        {
            bool valid = false;
            var value = resolver != null && !string.IsNullOrEmpty(exposedName) ? resolver.GetReferenceValue(exposedName, out valid) : null;
            return (valid ? value : defaultValue) as T;
        }
    }
}

namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing }

    public struct FrameData
    {
        internal FrameData(float deltaTime, PlayState effectivePlayState)
        {
            this.deltaTime = deltaTime;
            this.effectivePlayState = effectivePlayState;
        }

        public float deltaTime { get; }
        public PlayState effectivePlayState { get; }
    }

    public abstract class PlayableBehaviour
    {
        public virtual void ProcessFrame(Playable playable, FrameData info, object playerData) { }
        public virtual void OnBehaviourPause(Playable playable, FrameData info) { }
        public virtual void OnPlayableDestroy(Playable playable) { }
    }

    internal sealed class PlayableNode
    {
        public double Time;
        public double Duration = double.PositiveInfinity;
        public PlayableBehaviour Behaviour;
    }

    public struct Playable
    {
        internal readonly PlayableNode Node;
        internal Playable(PlayableNode node) => Node = node;

        /// <summary>Seconds since the clip started.</summary>
        public double GetTime() => Node?.Time ?? 0;

        /// <summary>The clip's duration.</summary>
        public double GetDuration() => Node?.Duration ?? 0;
    }

    public struct ScriptPlayable<T> where T : PlayableBehaviour, new()
    {
        private readonly PlayableNode _node;
        private ScriptPlayable(PlayableNode node) => _node = node;

        public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount = 0) =>
            new ScriptPlayable<T>(new PlayableNode { Behaviour = new T() });

        public T GetBehaviour() => (T)_node?.Behaviour;

        public static implicit operator Playable(ScriptPlayable<T> playable) => new Playable(playable._node);
    }

    public abstract class PlayableAsset : ScriptableObject
    {
        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);

        /// <summary>Endless unless the asset says otherwise.</summary>
        public virtual double duration => double.PositiveInfinity;
    }

    public interface IPropertyCollector
    {
        void AddFromName<T>(string name) where T : Component;
    }

    public interface IPropertyPreview
    {
        void GatherProperties(PlayableDirector director, IPropertyCollector driver);
    }

    public struct PlayableGraph
    {
        internal readonly GraphRun Run;
        internal PlayableGraph(GraphRun run) => Run = run;

        /// <summary>The director, which holds the exposed references.</summary>
        public IExposedPropertyTable GetResolver() => Run?.Director;

        /// <summary>Advances the graph by deltaTime at once and processes the clips.</summary>
        public void Evaluate(float deltaTime) => Run?.Step(deltaTime);

        /// <summary>True once the graph reached its duration, and for a director that never played.</summary>
        public bool IsDone() => Run == null || Run.Done;
    }

    // A played graph: the time, the root playable and the timeline's clips.
    internal sealed class GraphRun
    {
        private class ClipState
        {
            public TrackAsset Track;
            public TimelineClip Clip;
            public PlayableNode Node;
            public bool Playing;
        }

        public readonly PlayableDirector Director;
        public double Time, Duration;
        public PlayableNode Root;
        public bool Done;
        private readonly List<ClipState> _clips = new List<ClipState>();

        public GraphRun(PlayableDirector director) => Director = director;

        public void AddClip(TrackAsset track, TimelineClip clip) => _clips.Add(new ClipState { Track = track, Clip = clip });

        public void Step(float deltaTime)
        {
            if (Done) return;
            Time += deltaTime;
            if (Root != null)
            {
                Root.Time = Time;
                var root = Root;
                if (root.Behaviour != null) Safe(() => root.Behaviour.ProcessFrame(new Playable(root), new FrameData(deltaTime, PlayState.Playing), null));
            }
            foreach (var c in _clips.ToArray())
            {
                bool active = Time >= c.Clip.start && Time < c.Clip.start + c.Clip.duration && Time < Duration;
                if (active)
                {
                    c.Node ??= Create(c.Clip);
                    c.Node.Time = Time - c.Clip.start;
                    c.Playing = true;
                    var data = Director.BindingFor(c.Track);
                    Safe(() => c.Node.Behaviour?.ProcessFrame(new Playable(c.Node), new FrameData(deltaTime, PlayState.Playing), data));
                }
                else if (c.Playing) Pause(c, deltaTime);
            }
            if (Time >= Duration) End();
        }

        public void End()
        {
            if (Done) return;
            Done = true;
            foreach (var c in _clips.Where(c => c.Playing)) Pause(c, 0f);
            foreach (var c in _clips.Where(c => c.Node != null))
                Safe(() => c.Node.Behaviour?.OnPlayableDestroy(new Playable(c.Node)));
            Director.OnGraphEnded(this);
        }

        private PlayableNode Create(TimelineClip clip)
        {
            var node = clip.asset != null ? clip.asset.CreatePlayable(new PlayableGraph(this), Director.gameObject).Node : null;
            node ??= new PlayableNode();
            node.Duration = clip.duration;
            return node;
        }

        private void Pause(ClipState c, float deltaTime)
        {
            c.Playing = false;
            c.Node.Time = Math.Clamp(Time - c.Clip.start, 0, c.Clip.duration);
            Safe(() => c.Node.Behaviour?.OnBehaviourPause(new Playable(c.Node), new FrameData(deltaTime, PlayState.Paused)));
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
    }

    public class PlayableDirector : Behaviour, IExposedPropertyTable
    {
        [Serializable]
        private class Pair
        {
            public string name;
            public Object key;
            public Object value;
        }

        private static readonly List<PlayableDirector> Playing = new List<PlayableDirector>();

        static PlayableDirector()
        {
            Engine.AfterUpdate += () =>
            {
                foreach (var d in Playing.ToArray())
                    if (d.isActiveAndEnabled && d._run != null) d._run.Step(Time.deltaTime);
            };
            Engine.OnReset += Playing.Clear;
        }

        [SerializeField] private PlayableAsset _playableAsset;
        [SerializeField] private List<Pair> _bindings = new List<Pair>();
        [SerializeField] private List<Pair> _references = new List<Pair>();
        private GraphRun _run;

        public PlayableAsset playableAsset { get => _playableAsset; set => _playableAsset = value; }
        public PlayState state { get; private set; }
        public double duration => _playableAsset != null ? _playableAsset.duration : 0;
        public PlayableGraph playableGraph => new PlayableGraph(_run);

        /// <summary>Builds a new graph for playableAsset and plays it from 0; does nothing while
        /// already playing or with no asset.</summary>
        public void Play()
        {
            if (state == PlayState.Playing || _playableAsset == null) return;
            _run?.End();
            _run = new GraphRun(this) { Duration = _playableAsset.duration };
            _run.Root = _playableAsset.CreatePlayable(new PlayableGraph(_run), gameObject).Node;
            state = PlayState.Playing;
            Playing.Add(this);
        }

        // Host face

        public void SetGenericBinding(Object key, Object value)
        {
            _bindings.RemoveAll(p => p.key == key);
            _bindings.Add(new Pair { key = key, value = value });
        }

        public void SetReferenceValue(string id, Object value)
        {
            _references.RemoveAll(p => p.name == id);
            _references.Add(new Pair { name = id, value = value });
        }

        public Object GetReferenceValue(string id, out bool idValid)
        {
            var pair = _references.FirstOrDefault(p => p.name == id);
            idValid = pair != null;
            return pair?.value;
        }

        internal object BindingFor(TrackAsset track)
        {
            var value = _bindings.FirstOrDefault(p => p.key == track)?.value;
            var type = track.GetType().GetCustomAttributes(typeof(TrackBindingTypeAttribute), true)
                .Cast<TrackBindingTypeAttribute>().FirstOrDefault()?.type;
            if (value is GameObject go && type != null && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return value;
        }

        internal void OnGraphEnded(GraphRun run)
        {
            if (run != _run) return;
            state = PlayState.Paused;
            Playing.Remove(this);
        }

        private void OnDestroy() => _run?.End();
    }
}
