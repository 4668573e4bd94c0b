/*
 * Timeline clip asset for walking a character. When the graph is built, it creates a
 * MoveControlBehaviour and gives it the target point and the character's Animator. The Animator is
 * resolved from the director's exposed references.
 */
using System;
using _Project._Scripts.Gameplay.Path;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace _Project._Scripts.TimelineExtensions
{
    [Serializable]
    public class MoveControlAsset : PlayableAsset, IPropertyPreview, ITimelineClipAsset
    {
        /// <summary>
        /// The point is in 2D world coordinates and is compared with the animator transform's x and
        /// y.
        /// </summary>
        public Vector2 EndPoint;
        public ExposedReference<Animator> CharacterAnimator;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            var playable = ScriptPlayable<MoveControlBehaviour>.Create(graph, 0);
            var behaviour = playable.GetBehaviour();

            behaviour.EndPoint = EndPoint;
            // This is resolved per graph because an exposed reference lives in the director, not
            // the asset.
            behaviour.CharacterAnimator = CharacterAnimator.Resolve(graph.GetResolver());

            return playable;
        }

        /// <summary>
        /// Registers local position and rotation so the editor preview can restore the character
        /// after scrubbing.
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
        /// Never assigned, so it returns ClipCaps.None.
        /// </summary>
        public ClipCaps clipCaps { get; }
    }
}
