/*
 * Shows a dialog element by placing it 500 units below its target anchored position, activating it
 * and returning a DOTween tween that slides it back up over 0.5 seconds. The caller gets the tween
 * and decides how to play or chain it. Hide only sets a flag and deactivates the object.
 * PlayAnimation restarts a named Animator state and reports how long it lasts. SetMaterial gives
 * the color scheme material to every child SpriteRenderer, including inactive ones.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace _Project._Scripts.Gameplay.UI.Dialog
{
    public class DialogAnimatedElement : MonoBehaviour, IUiMaterialSetter
    {
        private static readonly int ShowAnimationYOffset = 500;
        private static readonly float ShowAnimationTime = 0.5f;
        
        public Animator Animator;
        public bool IsHidden { get; private set; }

        /// <summary>
        /// The start point is initialPos minus the offset on Y. For example, initialPos (0, 100)
        /// starts at (0, -400) and tweens to (0, 100). IsHidden is cleared before the tween starts.
        /// </summary>
        public TweenerCore<Vector2, Vector2, VectorOptions> Show(Vector2 initialPos)
        {
            IsHidden = false;
            
            RectTransform rect = GetComponent<RectTransform>();
            Vector2 initialAnimatedPos = initialPos + new Vector2(0, -ShowAnimationYOffset);
            rect.anchoredPosition = initialAnimatedPos;
            gameObject.SetActive(true);
            return DOTween.To(() => rect.anchoredPosition, x => rect.anchoredPosition = x, initialPos,
                ShowAnimationTime);
        }

        public void Hide()
        {
            IsHidden = true;
            gameObject.SetActive(false);
        }

        public float PlayAnimation(string animationName)
        {
            if (Animator == null)
            {
                return 0f;
            }

            // This restarts the state from time 0 on layer 0, even if it is already playing.
            Animator.Play(animationName, 0, 0f);
            // Evaluating the Animator at zero delta makes GetCurrentAnimatorStateInfo report the
            // state that was just played rather than the previous one. Without an Animator the
            // method returns 0, which callers can treat as a zero-length wait.
            Animator.Update(0f);
            return Animator.GetCurrentAnimatorStateInfo(0).length;
        }
        
        public void SetMaterial(ColorSchemeData colorScheme)
        {
            var spriteRenderers = GetComponentsInChildren<SpriteRenderer>(true);
            foreach (SpriteRenderer spriteRenderer in spriteRenderers)
            {
                spriteRenderer.material = colorScheme.Material;
            }
        }
    }
}
