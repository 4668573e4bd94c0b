/*
 * Shows and hides a masked area by tweening its scale between zero and the scale it had at Awake,
 * firing events at the start and end of each transition. Show activates the object, grows it, and
 * enables the child colliders only when the grow finishes. Hide disables the colliders at once,
 * shrinks the object, and deactivates it when the shrink ends. Each call first kills the running
 * tween, so an interrupted transition never runs its completion step.
 */
using System.Collections.Generic;
using _Project._Scripts.Core;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

namespace _Project._Scripts.Gameplay.DreamLayer
{
    public class DreamMask : MonoBehaviour
    {
        public const string DreamMaskColliderTag = "DreamMaskCollider";
        public UnityEvent OnHideStart;
        public UnityEvent OnHideEnd;
        public UnityEvent OnShowStart;
        public UnityEvent OnShowEnd;
        [SerializeField] private float _showHideDuration = 0.5f;

        private readonly List<SpriteMask> _spriteMasks = new List<SpriteMask>();
        private readonly List<Collider2D> _colliders = new List<Collider2D>();
        
        public bool IsVisible { get; private set; }
        [SerializeField] private bool _visibleOnStart;
        private Tweener _showHideTweener;
        private Vector3 _initialScale;
        
        private void Awake()
        {
            if (_visibleOnStart)
            {
                IsVisible = _visibleOnStart;
            }

            // The scale is captured once here, so Show always grows back to the scale set in the
            // scene, not to whatever scale an interrupted Hide left behind.
            _initialScale = transform.localScale;
            
            _colliders.AddRange(GetComponentsInChildren<Collider2D>(true));
            _spriteMasks.AddRange(GetComponentsInChildren<SpriteMask>(true));
        }

        public void Show()
        {
            IsVisible = true;
            gameObject.SetActive(true);
            // Show restarts from zero scale even when it is called partway through a Hide.
            transform.localScale = Vector3.zero;
            
            // DOTween's Kill does not run OnComplete by default, so a Hide killed here will not
            // deactivate the object after this Show.
            if (_showHideTweener != null && _showHideTweener.IsActive())
            {
                _showHideTweener.Kill();
                _showHideTweener = null;
            }

            _showHideTweener = DOTween.To(() => transform.localScale, x => transform.localScale = x, _initialScale, _showHideDuration);

            OnShowStart.Invoke();
            _showHideTweener.OnComplete(() =>
            {
                _colliders.ForEach(c => c.enabled = true);
                OnShowEnd.Invoke();
            });
        }
        
        public void Hide()
        {
            IsVisible = false;
            _colliders.ForEach(c => c.enabled = false);
            
            if (_showHideTweener != null && _showHideTweener.IsActive())
            {
                _showHideTweener.Kill();
                _showHideTweener = null;
            }
            _showHideTweener = DOTween.To(() => transform.localScale, x => transform.localScale = x, Vector3.zero, _showHideDuration);
            OnHideStart.Invoke();
            _showHideTweener.OnComplete(() =>
            {
                gameObject.SetActive(false);
                OnHideEnd.Invoke();
            });
        }
    }
}
