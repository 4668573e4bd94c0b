/*
 * Plays the AnimationSO clips of its dictionary, by name or at random. Over a clip's AnimationTime
 * each PropertyAnimation's Curve, read at the seconds played so far, drives its property on the
 * transform at TransformPath below this object (an empty path is this object itself).
 */
using System.Linq;
using UnityEngine;

namespace _Project._Scripts.Utils
{
    public class ScriptableAnimator : MonoBehaviour
    {
        /// <summary>
        /// Clips are keyed by name; Play looks them up here and PlayRandom picks among these keys.
        /// </summary>
        public AnimationsDict Animations = new AnimationsDict();

        /// <summary>
        /// A null value means nothing is playing, and Update then does nothing.
        /// </summary>
        private AnimationSO _currentClip;
        /// <summary>
        /// Seconds played into the current clip; Update clamps it to the clip's AnimationTime.
        /// </summary>
        private float _time;

        public void Play(string clipName)
        {
            if (!Animations.TryGetValue(clipName, out var clip))
            {
                // An unknown name only logs an error; any clip already playing keeps playing.
                Debug.LogError($"ScriptableAnimator on {name} has no clip {clipName}");
                return;
            }

            _currentClip = clip;
            _time = 0f;
            // Applied at time 0 right away, so the clip's first pose shows before the next Update
            // advances it.
            Apply(_time);
        }

        public void PlayRandom()
        {
            if (Animations.Count == 0) return;
            // Random.Range with int bounds excludes the upper bound. With 3 clips the index is 0,
            // 1 or 2.
            Play(Animations.Keys.ElementAt(Random.Range(0, Animations.Count)));
        }

        private void Update()
        {
            if (_currentClip == null) return;

            // Clamping makes the last frame land exactly on the end. For example, at 0.95 s with a
            // 0.1 s frame and a 1 s clip, the time becomes 1, not 1.05.
            _time = Mathf.Min(_time + Time.deltaTime, _currentClip.AnimationTime);
            Apply(_time);
            // The end pose has already been applied, so clearing the clip leaves the properties at
            // their final values.
            if (_time >= _currentClip.AnimationTime) _currentClip = null;
        }

        private void Apply(float time)
        {
            foreach (var property in _currentClip.PropertyAnimations)
            {
                // The path is searched below this object with Transform.Find. A path with no
                // matching child is skipped, and the other properties still play.
                var target = string.IsNullOrEmpty(property.TransformPath) ? transform : transform.Find(property.TransformPath);
                if (target == null) continue;

                var value = property.Curve.Evaluate(time);
                if (property.IsTransformAnimation) SetTransformValue(target, property.Type, value);
                else SetObjectValue(target, property.Type, value);
            }
        }

        /// <summary>
        /// Reads all of position, rotation, scale and euler angles, then changes one axis. The
        /// LocalRot cases set a raw component of the quaternion, not an angle in degrees.
        /// </summary>
        private static void SetTransformValue(Transform target, AnimationPropertyType type, float value)
        {
            var position = target.localPosition;
            var rotation = target.localRotation;
            var scale = target.localScale;
            var euler = target.localEulerAngles;
            switch (type)
            {
                case AnimationPropertyType.LocalPosX: position.x = value; break;
                case AnimationPropertyType.LocalPosY: position.y = value; break;
                case AnimationPropertyType.LocalPosZ: position.z = value; break;
                case AnimationPropertyType.LocalRotX: rotation.x = value; break;
                case AnimationPropertyType.LocalRotY: rotation.y = value; break;
                case AnimationPropertyType.LocalRotZ: rotation.z = value; break;
                case AnimationPropertyType.LocalScaleX: scale.x = value; break;
                case AnimationPropertyType.LocalScaleY: scale.y = value; break;
                case AnimationPropertyType.LocalScaleZ: scale.z = value; break;
                // Euler cases write only localEulerAngles and return at once. Falling through
                // would write back the rotation read above, which would undo the new angles.
                case AnimationPropertyType.LocalEulerX: euler.x = value; target.localEulerAngles = euler; return;
                case AnimationPropertyType.LocalEulerY: euler.y = value; target.localEulerAngles = euler; return;
                case AnimationPropertyType.LocalEulerZ: euler.z = value; target.localEulerAngles = euler; return;
                // A type that is not a transform property changes nothing.
                default: return;
            }

            // All three are written back; the two that were not touched get the values they
            // already had.
            target.localPosition = position;
            target.localRotation = rotation;
            target.localScale = scale;
        }

        private static void SetObjectValue(Transform target, AnimationPropertyType type, float value)
        {
            switch (type)
            {
                case AnimationPropertyType.IsActive:
                    // The curve acts as a switch: 0.5 or more turns the object on, anything lower
                    // turns it off.
                    target.gameObject.SetActive(value >= 0.5f);
                    break;
                case AnimationPropertyType.ColliderEnabled:
                    var collider = target.GetComponent<Collider2D>();
                    // Objects without the component are skipped quietly; the same holds for the
                    // sprite renderer below.
                    if (collider) collider.enabled = value >= 0.5f;
                    break;
                case AnimationPropertyType.SpriteRendererAlpha:
                    var spriteRenderer = target.GetComponent<SpriteRenderer>();
                    if (!spriteRenderer) break;
                    var color = spriteRenderer.color;
                    // Only alpha is changed; the colour's RGB values stay as they are.
                    color.a = value;
                    spriteRenderer.color = color;
                    break;
            }
        }
    }
}
