// Stand-in for DOTween's tween types (DG.Tweening Tween, Tweener, Sequence; DG.Tweening.Core
// TweenerCore; DG.Tweening.Plugins.Options): a tween runs from 0 to its duration, advanced once a
// frame after LateUpdate by Time.deltaTime (unscaled for the delayed calls of DOVirtual), calls
// OnStart, OnUpdate and OnComplete, then kills itself (OnKill). Value tweens read their start value
// when they first run and ease it to the end value with an out-quad curve; sequences and delayed
// calls run linearly. A value tween whose getter or setter throws, or whose target object was
// destroyed, is killed quietly. Engine.Reset drops every running tween.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal float Duration;
        internal float Elapsed;
        internal bool Unscaled;
        internal bool Linear;
        internal bool Nested;
        internal Object Target;
        internal Action onStart, onUpdate, onComplete, onKill;
        private bool _active = true, _started, _completed;

        internal Tween(float duration)
        {
            Duration = Math.Max(0f, duration);
            TweenManager.Add(this);
        }

        public bool IsActive() => _active;

        public bool IsPlaying() => _active && !_completed;

        public void Kill(bool complete = false)
        {
            if (!_active) return;
            if (complete && !_completed) Goto(Duration);
            if (!_active) return;
            _active = false;
            TweenManager.Remove(this);
            OnKilled();
            Call(onKill);
        }

        public void Complete()
        {
            if (_active && !Nested) Goto(Duration);
        }

        /// <summary>Moves the tween to the given time (only forward), starting it first if needed.</summary>
        internal void Goto(float time)
        {
            if (!_active || _completed) return;
            if (!_started)
            {
                _started = true;
                if (!Startup()) return;
                Call(onStart);
                if (!_active) return;
            }
            Elapsed = Math.Min(time, Duration);
            if (!ReferenceEquals(Target, null) && Target == null) { Kill(); return; }
            Apply(Elapsed);
            if (!_active) return;
            Call(onUpdate);
            if (!_active || Elapsed < Duration) return;
            _completed = true;
            Completed();
            Call(onComplete);
            if (!Nested) Kill();
        }

        internal virtual void Drop()
        {
            _active = false;
        }

        internal float Eased(float time)
        {
            float t = Duration > 0 ? Mathf.Clamp01(time / Duration) : 1f;
            return Linear ? t : t * (2f - t);
        }

        /// <summary>Reads the start values; false when the tween was killed doing so.</summary>
        internal virtual bool Startup() => true;

        internal abstract void Apply(float time);

        internal virtual void Completed() { }

        internal virtual void OnKilled() { }

        internal static void Call(Action callback)
        {
            if (callback == null) return;
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogWarning("DOTween: an error inside a tween callback was taken care of: " + e);
            }
        }
    }

    public abstract class Tweener : Tween
    {
        internal Tweener(float duration) : base(duration) { }
    }

    /// <summary>A tween that only waits, then calls its callback (DOVirtual.DelayedCall).</summary>
    internal sealed class DelayedCallTween : Tween
    {
        private readonly Action _callback;

        internal DelayedCallTween(float delay, Action callback) : base(delay)
        {
            _callback = callback;
            Linear = true;
            Unscaled = true;
        }

        internal override void Apply(float time) { }

        internal override void Completed() => Call(_callback);
    }

    public sealed class Sequence : Tween
    {
        private readonly List<(float at, Tween tween)> _items = new List<(float, Tween)>();
        private float _lastStart;

        internal Sequence() : base(0f)
        {
            Linear = true;
        }

        public Sequence Append(Tween tween)
        {
            _lastStart = Duration;
            return Insert(Duration, tween);
        }

        public Sequence Join(Tween tween) => Insert(_lastStart, tween);

        public Sequence AppendInterval(float interval)
        {
            Duration += Math.Max(0f, interval);
            return this;
        }

        private Sequence Insert(float at, Tween tween)
        {
            tween.Nested = true;
            TweenManager.Remove(tween);
            _items.Add((at, tween));
            Duration = Math.Max(Duration, at + tween.Duration);
            return this;
        }

        internal override void Apply(float time)
        {
            foreach (var (at, tween) in _items)
                if (time >= at) tween.Goto(time - at);
        }

        internal override void OnKilled()
        {
            foreach (var (_, tween) in _items) tween.Kill();
        }

        internal override void Drop()
        {
            base.Drop();
            foreach (var (_, tween) in _items) tween.Drop();
        }
    }

    /// <summary>Advances the top-level tweens once a frame and forgets them on Engine.Reset.</summary>
    internal static class TweenManager
    {
        private static readonly List<Tween> Running = new List<Tween>();

        static TweenManager()
        {
            Engine.AfterUpdate += Tick;
            Engine.OnReset += Clear;
        }

        internal static void Add(Tween tween) => Running.Add(tween);

        internal static void Remove(Tween tween) => Running.Remove(tween);

        private static void Tick()
        {
            foreach (var tween in Running.ToArray())
                tween.Goto(tween.Elapsed + (tween.Unscaled ? Time.unscaledDeltaTime : Time.deltaTime));
        }

        private static void Clear()
        {
            foreach (var tween in Running) tween.Drop();
            Running.Clear();
        }
    }
}

namespace DG.Tweening.Core
{
    /// <summary>A value tween: getter, setter and end value; the start value is read when it first runs.</summary>
    public sealed class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        private readonly Func<T1> _getter;
        private readonly Action<T1> _setter;
        private readonly T2 _endValue;
        private readonly Func<T1, T2, float, T1> _lerp;
        private T1 _startValue;

        internal TweenerCore(Func<T1> getter, Action<T1> setter, T2 endValue, float duration, Func<T1, T2, float, T1> lerp)
            : base(duration)
        {
            _getter = getter;
            _setter = setter;
            _endValue = endValue;
            _lerp = lerp;
        }

        internal override bool Startup()
        {
            try
            {
                _startValue = _getter();
                return true;
            }
            catch (Exception)
            {
                Kill();
                return false;
            }
        }

        internal override void Apply(float time)
        {
            try
            {
                _setter(_lerp(_startValue, _endValue, Eased(time)));
            }
            catch (Exception)
            {
                Kill();
            }
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions { }

    public struct VectorOptions { }

    public struct ColorOptions { }
}
