/*
 * Moves the track's bound object under another transform with a two-half effect. In the first
 * half, the object shrinks toward half size while particles ramp up. At the midpoint, it is
 * reparented under the endpoint. In the second half, it grows back while the particles fade. Scale
 * and parent recorded on the first frame serve the rest of the clip, and the parent is restored
 * when the playable is destroyed.
 */
using System;
using _Project._Scripts.Gameplay.Path;
using UnityEngine;
using UnityEngine.Playables;

namespace _Project._Scripts.TimelineExtensions
{
    [Serializable]
    public class TeleportBehaviour : PlayableBehaviour
    {
        public Transform ObjectToTeleport;
        public Transform EndpointTransform;
        public ParticleSystem TeleportationParticlesAsset;

        private Vector3 _initialScale;

        private ParticleSystem _teleportationParticles;

        private bool _isTeleported;

        private Transform _initialParent;

        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            var time = playable.GetTime();
            var duration = playable.GetDuration();

            // The target size at the midpoint; z stays 1, so only x and y shrink.
            var finalScale = new Vector3(0.5f, 0.5f, 1);

            float evaluationNormalizedTime;
            
            // First frame only: takes the bound Transform from the track and records its scale and
            // parent for later frames and OnPlayableDestroy.
            if (ObjectToTeleport == null)
            {
                ObjectToTeleport = playerData as Transform;
                _initialScale = ObjectToTeleport.localScale;
                _initialParent = ObjectToTeleport.parent;
                
                var wp = ObjectToTeleport.GetComponent<WaypointsFollower>();
                // A WaypointsFollower on the object gets its Speed zeroed and its coroutines
                // stopped before the effect starts.
                if (wp != null)
                {
                    wp.Speed = 0;
                    wp.StopAllCoroutines();
                }
            }

            // Particles are spawned only in play mode, as a child of the object so they travel
            // with it through the reparenting.
            if (_teleportationParticles == null && Application.isPlaying)
            {
                _teleportationParticles =
                    UnityEngine.Object.Instantiate(TeleportationParticlesAsset.gameObject, ObjectToTeleport)
                        .GetComponent<ParticleSystem>();
                // The particles reuse the sprite's material, so the object or a child needs a
                // SpriteRenderer.
                _teleportationParticles.GetComponent<ParticleSystemRenderer>().sharedMaterial
                    = ObjectToTeleport.GetComponentInChildren<SpriteRenderer>().sharedMaterial;

                _teleportationParticles.Play();
            }
            
            // Maps each half of the clip to 0..1. With duration 2, time 0.5 gives 0.5*2/2 = 0.5,
            // and time 1.5 gives (3-2)/2 = 0.5.
            evaluationNormalizedTime = time < duration / 2
                ? (float) (time * 2 / duration)
                : (float) ((2 * time - duration) /
                           duration);

            if (_teleportationParticles != null)
            {
                var emission = _teleportationParticles.emission;
                // Emission rises from 0 to 30 per second at the midpoint, then falls back to 0 at
                // the end.
                emission.rateOverTime = time < duration / 2
                    ? Mathf.Lerp(0, 30, evaluationNormalizedTime)
                    : Mathf.Lerp(30, 0, evaluationNormalizedTime);
            }

            if (time < duration / 2)
            {
                //Sequence ascend
                ObjectToTeleport.localScale = Vector3.Lerp(_initialScale, finalScale, evaluationNormalizedTime);
            }
            else if (time >= duration / 2)
            {
                //Sequence descend
                if (!_isTeleported)
                {
                    // This runs once. SetParent keeps the world position, so zeroing localPosition
                    // afterwards snaps the object onto the endpoint.
                    ObjectToTeleport.SetParent(EndpointTransform);
                    ObjectToTeleport.localPosition = Vector3.zero;
                    _isTeleported = true;
                }

                // Grows from the half size back to the recorded scale over the second half.
                ObjectToTeleport.localScale = Vector3.Lerp(finalScale, _initialScale, evaluationNormalizedTime);
            }
        }

        /// <summary>
        /// Puts the object back under its original parent; the world position is kept, so it stays
        /// where the teleport left it.
        /// </summary>
        public override void OnPlayableDestroy(Playable playable)
        {
            if (ObjectToTeleport != null && _initialParent != null)
            {
                ObjectToTeleport.SetParent(_initialParent);
            }
        }
        
        public override void OnBehaviourPause(Playable playable, FrameData info)
        {
            base.OnBehaviourPause(playable, info);
            // The particles are destroyed only when the effective play state is Paused; clearing
            // the field lets a later frame spawn a fresh copy.
            if (info.effectivePlayState == PlayState.Paused)
            {
                if (_teleportationParticles != null)
                {
                    _teleportationParticles.Stop();
                    UnityEngine.Object.Destroy(_teleportationParticles.gameObject);
                    _teleportationParticles = null;
                }
            }
        }
    }
}
