/*
 * Slides a modal panel down into place on Open and back up on Close, raising OnOpen and OnClose so
 * other code knows when a modal is showing. Whether it is open is simply the GameObject's own
 * active flag. The rest position is captured on the first Open and reused for every later slide.
 * The file also declares a serializable toggle-to-content dictionary for the inspector.
 */
using System;
using System.Linq;
using DG.Tweening;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace _Project._Scripts.Gameplay.UI
{
    public class ModalWindow : MonoBehaviour
    {
        public UnityEvent OnOpen = new UnityEvent();
        public UnityEvent OnClose = new UnityEvent();
        public RectTransform WindowTransform;
        public TextMeshProUGUI MainText;
        public float AnimationTime = 0.5f;

        /// <summary>
        /// The hidden position is 1000 units above the rest position.
        /// </summary>
        private readonly Vector3 _modalAnimationOffset = new Vector3(0,1000,0);
        
        private Vector3 _initialPos;
        private bool _initialPosSet;
        private Sequence _closeAnimation;
        
        public bool IsOpened => gameObject.activeSelf;

        public void SetMainText(string text)
        {
            if (MainText!=null)
            {
                MainText.text = text;
            }
        }

        public void Open()
        {
            // Captured once, before any tween has moved the panel, so later opens return to the
            // same spot.
            if (!_initialPosSet && WindowTransform)
            {
                _initialPos = WindowTransform.localPosition;
                _initialPosSet = true;
            }
            
            if (!IsOpened)
            {
                if (WindowTransform)
                {
                    WindowTransform.localPosition = _initialPos+_modalAnimationOffset;
                    // Forces layout so the offset position is applied before the tween reads its
                    // start.
                    Canvas.ForceUpdateCanvases();
                    WindowTransform.DOLocalMove(_initialPos, AnimationTime);
                }

                gameObject.SetActive(true);
                OnOpen.Invoke();
            }
        }

        public void Close()
        {
            // A Close call during a running close sequence is ignored, so OnClose is not raised
            // twice.
            if (IsOpened && (_closeAnimation == null || !_closeAnimation.IsActive()))
            {
                if (WindowTransform)
                {
                    // The delayed call is joined at the sequence start, so OnClose fires halfway
                    // through the slide (0.25 s with the default) and deactivation happens at the
                    // end.
                    _closeAnimation = DOTween.Sequence()
                        .Append(WindowTransform.DOLocalMove(_initialPos+_modalAnimationOffset, AnimationTime))
                        .Join(DOVirtual.DelayedCall(AnimationTime/2, ()=>OnClose.Invoke()))
                        .OnComplete(()=>gameObject.SetActive(false));
                }
                else
                {
                    // Without a window transform, the panel closes at once.
                    gameObject.SetActive(false);
                    OnClose.Invoke();
                }
            }
        }
    }

    /// <summary>
    /// Serializable lets Unity store the toggle-to-content pairs set in the inspector.
    /// </summary>
    [Serializable]
    public class ButtonToContentDict : Utils.UnitySerializedDictionary<Toggle, GameObject>
    {
        
    }
}
