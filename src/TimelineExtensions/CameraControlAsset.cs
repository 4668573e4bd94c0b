/*
 * Timeline clip asset for camera moves. When the graph is built, it creates a
 * CameraControlBehaviour and copies the clip's settings into it: the follow target, the zoom and
 * the mode flag. The behaviour then drives the CameraControlsModule bound to the track.
 */
using System;
using _Project._Scripts.Gameplay.UI;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace _Project._Scripts.TimelineExtensions
{
    [Serializable]
    public class CameraControlAsset : PlayableAsset, IPropertyPreview, ITimelineClipAsset
    {
        public ExposedReference<Transform> FollowTransform;

        public float TargetZoom;
        public bool FollowMode;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            var playable = ScriptPlayable<CameraControlBehaviour>.Create(graph, 0);
            var behavior = playable.GetBehaviour();

            // An exposed reference is stored in the director, not the asset, so the scene
            // Transform is looked up through the graph's resolver at build time.
            behavior.FollowTransform = FollowTransform.Resolve(graph.GetResolver());
            behavior.TargetZoom = TargetZoom;
            behavior.FollowMode = FollowMode;

            return playable;
        }

        /// <summary>
        /// Registers the local position and rotation of the object being processed, so Timeline's
        /// editor preview can restore them after scrubbing.
        /// </summary>
        public void GatherProperties(PlayableDirector director, IPropertyCollector driver)
        {
            driver.AddFromName<Transform>("m_LocalPosition.x");
            driver.AddFromName<Transform>("m_LocalPosition.y");
            driver.AddFromName<Transform>("m_LocalPosition.z");
            driver.AddFromName<Transform>("m_LocalRotation.x");
            driver.AddFromName<Transform>("m_LocalRotation.y");
            driver.AddFromName<Transform>("m_LocalRotation.z");
            driver.AddFromName<Transform>("m_LocalRotation.w");
        }

        /// <summary>
        /// Never assigned, so it always returns the enum's default, ClipCaps.None.
        /// </summary>
        public ClipCaps clipCaps { get; }
    }
}
