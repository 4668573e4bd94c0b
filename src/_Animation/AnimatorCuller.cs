/*
 * Turns an animation Behaviour off while none of its GameObject's child renderers are visible and
 * back on once any becomes visible. SetToAll attaches a culler to each matching Behaviour in the
 * scene, and Init attaches a nested listener to every child renderer. Those listeners share the
 * culler's visible-renderer count through Unity's OnBecameVisible and OnBecameInvisible callbacks.
 * Update compares the count with the cached enabled state and writes enabled only when the two
 * differ.
 */
using UnityEngine;

namespace _Project._Scripts._Animation
{
  public class AnimatorCuller : MonoBehaviour
  {
    /// <summary>
    /// Filter passed to SetToAll; returning false for an animator leaves it without a culler.
    /// </summary>
    public delegate bool AdditionalSettings<TAnimator>(TAnimator animator) where TAnimator : Behaviour;

    private Behaviour _animator;
    private int _count;
    private bool isAnimatorActive;

    private int _visibleRendererCount
    {
      get => _count;
      // Clamped at zero so an unmatched invisible callback cannot drive the count negative: 0
      // decremented stays 0.
      set => _count = Mathf.Max(0, value);
    }

    public static void SetToAll<TAnimator>(AdditionalSettings<TAnimator> additionalSettings)
      where TAnimator : Behaviour
    {
      TAnimator[] animators = FindObjectsOfType<TAnimator>();

      foreach (TAnimator t in animators)
      {
        bool apply = additionalSettings.Invoke(t);

        if (!apply) continue;

        AnimatorCuller culler = t.gameObject.AddComponent<AnimatorCuller>();
        culler.Init(t);
      }
    }

    public void Init(Behaviour animator)
    {
      _animator = animator;
      isAnimatorActive = _animator.enabled;
      Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>(true);

      foreach (Renderer ren in renderers)
      {
        VisibleEventCacher cacher = ren.gameObject.AddComponent<VisibleEventCacher>();
        cacher.Initialize(this);
      }
    }

    private void Update()
    {
      // Example: with two renderers visible and the animator on, nothing changes; once both report
      // invisible the count is 0 and the animator is disabled.
      bool modified = isAnimatorActive != _visibleRendererCount > 0;

      if (!modified) return;

      isAnimatorActive = _visibleRendererCount > 0;
      _animator.enabled = isAnimatorActive;
    }

    private class VisibleEventCacher : MonoBehaviour
    {
      public AnimatorCuller _parent;

      private void OnBecameInvisible()
      {
        _parent._visibleRendererCount--;
      }

      private void OnBecameVisible()
      {
        _parent._visibleRendererCount++;
      }

      internal void Initialize(AnimatorCuller parent)
      {
        _parent = parent;

        // Seeds the count for renderers that are already visible, since no OnBecameVisible
        // callback would otherwise arrive for them.
        if (GetComponent<Renderer>().isVisible) OnBecameVisible();
      }
    }
  }
}
