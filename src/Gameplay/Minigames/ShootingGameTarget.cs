/*
 * Pop-up target that rises to the position it had at Awake and sinks HideDeltaY below it; its
 * child collider being on marks it as hittable. A timed Show enables the collider once enough of
 * the target is visible, and Update then counts Lifetime down. When Lifetime reaches zero the
 * target sinks and reports a loss, while Execute, a hit, sinks it and reports the hit.
 */
using _Project._Scripts.Gameplay.ActivationResults;
using DG.Tweening;
using UnityEngine;

namespace _Project._Scripts.Gameplay.Minigames
{
    public class ShootingGameTarget : AbstractActivationResult
    {
        public bool IsHidden { get; private set; }
        public float ShowHideDuration = 1.0f;
        public float Lifetime { get; set; }
        public float EnableColliderNormalizedTime = 0.5f;
        public float HideDeltaY;
        public ShootingGameTargetDelegate OnTargetHit;
        public ShootingGameTargetDelegate OnTargetLost;

        private Collider2D _collider2D;
        private Vector3 _initialPos;
        private Tweener _showAnimation;
        private void Awake()
        {
            _collider2D = GetComponentInChildren<Collider2D>();
            
            _collider2D.enabled = false;
            _initialPos = transform.position;
        }

        private void Update()
        {
            if (_collider2D.enabled)
            {
                // Lifetime counts down only while the collider is on, so the time spent rising is
                // not counted.
                Lifetime -= Time.deltaTime;
                if (Lifetime <= 0)
                {
                    TargetLost();
                }
            }
        }

        public override void Execute()
        {
            if (_showAnimation != null)
            {
                _showAnimation.Kill();
                _showAnimation = null;
            }
            Hide();
            OnTargetHit.Invoke(this);
        }
        
        public void Show(float lifetime)
        {
            Lifetime = lifetime;
            IsHidden = false;
            
            _showAnimation = transform.DOMoveY(_initialPos.y, ShowHideDuration).OnUpdate(() =>
            {
                // The visible fraction is 1 - hiddenPart: with HideDeltaY 2 and the target 0.8
                // below its top, 0.6 is visible, which enables the collider at the default
                // threshold of 0.5.
                float hiddenPart = (_initialPos.y - transform.position.y) / HideDeltaY;
                if (Lifetime > 0 && 1 - hiddenPart >= EnableColliderNormalizedTime)
                {
                    _collider2D.enabled = true;
                }
            });
        }
        
        public void Show()
        {
            // Untimed show: the collider stays off, so the target is displayed but can be neither
            // hit nor lost.
            Lifetime = 0;
            IsHidden = false;
            _collider2D.enabled = false;
            transform.DOMoveY(_initialPos.y, ShowHideDuration);
        }

        public void Hide()
        {
            // Zeroing Lifetime keeps a timed Show that is still running from turning the collider
            // back on.
            Lifetime = 0;
            _collider2D.enabled = false;
            transform.DOMoveY(_initialPos.y - HideDeltaY, ShowHideDuration)
                .OnComplete(() =>
                {
                    // IsHidden becomes true only once the target is fully lowered, so ShowTarget
                    // picks it again only after it has sunk.
                    IsHidden = true;
                } );
        }

        private void TargetLost()
        {
            _collider2D.enabled = false;
            transform.DOMoveY(_initialPos.y - HideDeltaY, ShowHideDuration)
                .OnComplete(() =>
                {
                    IsHidden = true;
                    OnTargetLost.Invoke(this);
                } );
        }
    }
}
