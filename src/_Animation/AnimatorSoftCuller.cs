/*
 * Culls animation Behaviours by renderer visibility like a per-object culler, but spreads out
 * re-enabling them. Each culler counts its visible child renderers. When the count falls to zero
 * the Behaviour is disabled at once. When the count rises above zero the culler is pushed onto one
 * shared ActivatorController. That controller's LateUpdate pops cullers and enables at most
 * maxActivatesInFrame animators per frame, so a burst of newly visible objects is spread over
 * several frames. Cullers can only be created through SetToAll, because Init is private and
 * SetToAll is what creates the controller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace _Project._Scripts._Animation
{
  public class AnimatorSoftCuller : MonoBehaviour
  {
    public delegate bool AdditionalSettings<TAnimator>(TAnimator animator) where TAnimator : Behaviour;

    private Behaviour _animator;
    private ActivatorController _controller;
    private int _count;
    private bool isAnimatorActive;
    private bool isNeedToActivate;

    private int _visibleRendererCount
    {
      get => _count;
      // Clamped at zero so extra invisible callbacks cannot make the count negative.
      set => _count = Math.Max(0, value);
    }

    public static void SetToAll<TAnimator>(AdditionalSettings<TAnimator> additionalSettings, GameObject controller,
      int maxActivatesInFrame) where TAnimator : Behaviour
    {
      // One controller is added per SetToAll call and shared by every culler that call creates.
      ActivatorController activatorController = controller.AddComponent<ActivatorController>();
      activatorController.Initialize(maxActivatesInFrame);
      TAnimator[] animators = FindObjectsOfType<TAnimator>();

      foreach (TAnimator t in animators)
      {
        bool apply = additionalSettings.Invoke(t);

        if (!apply) continue;

        AnimatorSoftCuller culler = t.gameObject.AddComponent<AnimatorSoftCuller>();
        culler.Init(t, activatorController);
      }
    }

    private void Init(Behaviour animator, ActivatorController activator)
    {
      _animator = animator;
      isAnimatorActive = _animator.enabled;
      _controller = activator;
      Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>(true);

      foreach (Renderer ren in renderers)
      {
        VisibleEventCacher cacher = ren.gameObject.AddComponent<VisibleEventCacher>();
        cacher.Initialize(this, ren);
      }
    }

    private void Update()
    {
      bool modified = isAnimatorActive != _visibleRendererCount > 0;

      if (!modified) return;

      isAnimatorActive = _visibleRendererCount > 0;
      // The pending flag keeps stale stack entries harmless: if an object turns visible and then
      // invisible before it is popped, the flag is false again, so the later pop does nothing.
      isNeedToActivate = isAnimatorActive;

      if (isAnimatorActive)
      {
        _controller.Add(this);
      }
      else
      {
        _animator.enabled = false;
      }
    }

    private bool ActivateAnimator()
    {
      // Returns false for entries already handled or cancelled, for example a second push after
      // visible, invisible and visible again, so they do not use up the per-frame quota.
      if (!isNeedToActivate) return false;

      isNeedToActivate = false;
      _animator.enabled = true;

      return true;
    }

    private class VisibleEventCacher : MonoBehaviour
    {
      private AnimatorSoftCuller _parent;

      private void OnBecameVisible()
      {
        _parent._visibleRendererCount++;
      }

      private void OnBecameInvisible()
      {
        _parent._visibleRendererCount--;
      }

      public void Initialize(AnimatorSoftCuller parent, Renderer renderer)
      {
        _parent = parent;

        if (renderer.isVisible) OnBecameVisible();
      }
    }

    private class ActivatorController : MonoBehaviour
    {
      /// <summary>
      /// Default value, replaced by Initialize.
      /// </summary>
      private int ActivateInFrame = 10;
      private Stack<AnimatorSoftCuller> stack;

      public void Initialize(int max)
      {
        // The initial capacity is 30 times the per-frame limit, for example 300 for a limit of 10;
        // the Stack grows past that if needed.
        int maxStackMultiplicator = 30;
        ActivateInFrame = max;
        stack = new Stack<AnimatorSoftCuller>(max * maxStackMultiplicator);
      }


      internal void Add(AnimatorSoftCuller culler)
      {
        stack.Push(culler);
      }

      private void LateUpdate()
      {
        int activatedCount = 0;

        // LIFO order enables the most recently visible animators first. Skipped entries keep the
        // loop running, so each frame enables up to ActivateInFrame real activations, and the rest
        // wait for later frames.
        while (stack.Count > 0 && activatedCount < ActivateInFrame)
        {
          bool activated = stack.Pop().ActivateAnimator();

          if (!activated) continue;

          activatedCount++;
        }
      }
    }
  }
}
