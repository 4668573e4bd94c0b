// Stand-in for DOTween's entry points (DG.Tweening): DOTween.To over float, Vector2, Vector3 and
// Color, DOTween.Sequence, DOVirtual.DelayedCall, the Transform shortcuts src/ calls (DOMove,
// DOMoveY, DOLocalMove, DOLocalMoveY, DORotate, DOShakeRotation, DOJump) and the callback
// settings OnStart, OnUpdate, OnComplete and OnKill. Shortcut tweens are killed when their
// transform is destroyed.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static TweenerCore<float, float, FloatOptions> To(Func<float> getter, Action<float> setter, float endValue, float duration) =>
            new TweenerCore<float, float, FloatOptions>(getter, setter, endValue, duration, Mathf.Lerp);

        public static TweenerCore<Vector2, Vector2, VectorOptions> To(Func<Vector2> getter, Action<Vector2> setter, Vector2 endValue, float duration) =>
            new TweenerCore<Vector2, Vector2, VectorOptions>(getter, setter, endValue, duration, Vector2.Lerp);

        public static TweenerCore<Vector3, Vector3, VectorOptions> To(Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration) =>
            new TweenerCore<Vector3, Vector3, VectorOptions>(getter, setter, endValue, duration, Vector3.Lerp);

        public static TweenerCore<Color, Color, ColorOptions> To(Func<Color> getter, Action<Color> setter, Color endValue, float duration) =>
            new TweenerCore<Color, Color, ColorOptions>(getter, setter, endValue, duration, Color.Lerp);

        public static Sequence Sequence() => new Sequence();
    }

    /// <summary>
    /// DelayedCall here always runs in unscaled time. DOTween's own DelayedCall takes an
    /// ignoreTimeScale argument, which defaults to true.
    /// </summary>
    public static class DOVirtual
    {
        /// <summary>Calls back after the delay, in unscaled time.</summary>
        public static Tween DelayedCall(float delay, Action callback) => new DelayedCallTween(delay, callback);
    }

    public static class TweenSettingsExtensions
    {
        public static T OnStart<T>(this T tween, Action action) where T : Tween
        {
            tween.onStart = action;
            return tween;
        }

        public static T OnUpdate<T>(this T tween, Action action) where T : Tween
        {
            tween.onUpdate = action;
            return tween;
        }

        public static T OnComplete<T>(this T tween, Action action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }

        public static T OnKill<T>(this T tween, Action action) where T : Tween
        {
            tween.onKill = action;
            return tween;
        }
    }

    public static class ShortcutExtensions
    {
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration) =>
            On(target, DOTween.To(() => target.position, v => target.position = v, endValue, duration));

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
            On(target, DOTween.To(() => target.localPosition, v => target.localPosition = v, endValue, duration));

        /// <summary>Moves only the world y; x and z stay as they are at each step.</summary>
        public static Tweener DOMoveY(this Transform target, float endValue, float duration) =>
            On(target, DOTween.To(() => target.position.y, y =>
            {
                var p = target.position;
                target.position = new Vector3(p.x, y, p.z);
            }, endValue, duration));

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration) =>
            On(target, DOTween.To(() => target.localPosition.y, y =>
            {
                var p = target.localPosition;
                target.localPosition = new Vector3(p.x, y, p.z);
            }, endValue, duration));

        /// <summary>Turns the world euler angles to endValue, each axis the shorter way round.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = default, delta = default;
            return On(target, DOTween.To(() =>
            {
                from = target.eulerAngles;
                delta = new Vector3(DeltaAngle(from.x, endValue.x), DeltaAngle(from.y, endValue.y), DeltaAngle(from.z, endValue.z));
                return 0f;
            }, f => target.eulerAngles = from + delta * f, 1f, duration));
        }

        /// <summary>Shakes the local euler angles by up to strength degrees, vibrato times a second,
        /// fading out to the starting rotation.</summary>
        public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato)
        {
            Vector3 from = default;
            var tween = DOTween.To(() =>
            {
                from = target.localEulerAngles;
                return 0f;
            }, f =>
            {
                float phase = f * duration * vibrato * 2f * Mathf.PI, fade = 1f - f;
                // This shake is deterministic: three sines offset by 2.1 and 4.2 radians.
                // DOTween's DOShakeRotation picks random shake directions, controlled by its
                // randomness argument.
                var offset = new Vector3(strength.x * Mathf.Sin(phase), strength.y * Mathf.Sin(phase + 2.1f), strength.z * Mathf.Sin(phase + 4.2f));
                target.localEulerAngles = from + offset * fade;
            }, 1f, duration);
            tween.Linear = true;
            return On(target, tween);
        }

        /// <summary>Moves to endValue in a straight line while hopping numJumps times, each hop
        /// jumpPower high (world y).</summary>
        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            Vector3 from = default;
            int jumps = Math.Max(1, numJumps);
            var move = DOTween.To(() =>
            {
                from = target.position;
                return 0f;
            }, f =>
            {
                float hop = f * jumps - Mathf.Floor(f * jumps);
                if (f >= 1f) hop = 0f;
                target.position = Vector3.Lerp(from, endValue, f) + Vector3.up * (jumpPower * 4f * hop * (1f - hop));
            }, 1f, duration);
            move.Linear = true;
            return On(target, DOTween.Sequence().Append(On(target, move)));
        }

        private static T On<T>(Transform target, T tween) where T : Tween
        {
            tween.Target = target;
            return tween;
        }

        private static float DeltaAngle(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f) d -= 360f;
            if (d < -180f) d += 360f;
            return d;
        }
    }
}
