/*
 * Timeline clip asset for teleports. It creates a TeleportBehaviour and passes it the destination
 * Transform, resolved from the director, and the particle prefab.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace _Project._Scripts.TimelineExtensions
{
    [Serializable]
    public class TeleportAsset : PlayableAsset, ITimelineClipAsset
    {
        public ExposedReference<Transform> EndpointTransform;
        public ParticleSystem TeleportationParticles;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            var playable = ScriptPlayable<TeleportBehaviour>.Create(graph, 0);
            var teleportBehavior = playable.GetBehaviour();

            teleportBehavior.EndpointTransform = EndpointTransform.Resolve(graph.GetResolver());
            // This is a plain prefab reference, not an exposed one; the behaviour clones it rather
            // than using it directly.
            teleportBehavior.TeleportationParticlesAsset = TeleportationParticles;

            return playable;
        }

        public ClipCaps clipCaps => ClipCaps.None;
    }
}
