// Stand-in for UnityEngine.Timeline: TimelineAsset, TrackAsset, TimelineClip, ITimelineClipAsset,
// ClipCaps, TrackClipTypeAttribute and TrackBindingTypeAttribute. A timeline holds tracks of clips
// with a start, a duration and a PlayableAsset; PlayableDirector (Playables.cs) plays it.
//
// Host face: ScriptableObject.CreateInstance<TimelineAsset>(), timeline.CreateTrack<T>(),
// track.CreateClip(asset, start, duration); tracks, clips and the clip's start, duration and asset
// can be read back.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    [Flags]
    public enum ClipCaps { None = 0 }

    public interface ITimelineClipAsset
    {
        ClipCaps clipCaps { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class TrackClipTypeAttribute : Attribute
    {
        public readonly Type inspectedType;
        public TrackClipTypeAttribute(Type clipClass) => inspectedType = clipClass;
    }

    /// <summary>The type of object bound to the track; see PlayableDirector.SetGenericBinding.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TrackBindingTypeAttribute : Attribute
    {
        public readonly Type type;
        public TrackBindingTypeAttribute(Type type) => this.type = type;
    }

    [Serializable]
    public class TimelineClip
    {
        [SerializeField] private PlayableAsset _asset;
        [SerializeField] private double _start, _duration;

        internal TimelineClip(PlayableAsset asset, double start, double duration)
        {
            _asset = asset;
            _start = start;
            _duration = duration;
        }

        public PlayableAsset asset => _asset;
        public double start => _start;
        public double duration => _duration;
    }

    public class TrackAsset : ScriptableObject, IPropertyPreview
    {
        [SerializeField] private List<TimelineClip> _clips = new List<TimelineClip>();

        public IReadOnlyList<TimelineClip> clips => _clips;

        public TimelineClip CreateClip(PlayableAsset asset, double start, double duration)
        {
            var clip = new TimelineClip(asset, start, duration);
            _clips.Add(clip);
            return clip;
        }

        /// <summary>Passes the collector to the clip assets that preview properties.</summary>
        public virtual void GatherProperties(PlayableDirector director, IPropertyCollector driver)
        {
            foreach (var clip in _clips)
                (clip.asset as IPropertyPreview)?.GatherProperties(director, driver);
        }
    }

    public class TimelineAsset : PlayableAsset
    {
        [SerializeField] private List<TrackAsset> _tracks = new List<TrackAsset>();

        public IReadOnlyList<TrackAsset> tracks => _tracks;

        /// <summary>The end of the last clip.</summary>
        public override double duration =>
            _tracks.SelectMany(t => t.clips).Select(c => c.start + c.duration).DefaultIfEmpty(0).Max();

        public T CreateTrack<T>() where T : TrackAsset
        {
            var track = ScriptableObject.CreateInstance<T>();
            _tracks.Add(track);
            return track;
        }

        /// <summary>Hands the tracks' clips to the graph, which creates their playables as they
        /// become active, and returns the timeline's own playable, which keeps its time.</summary>
        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            foreach (var track in _tracks)
                foreach (var clip in track.clips)
                    graph.Run?.AddClip(track, clip);
            return new Playable(new PlayableNode { Duration = duration });
        }
    }
}
