/*
 * A tutorial popup driven by ShowCoroutine. After Delay it grows from zero scale over half a
 * second. It stays until VisibilityTimeout runs out, a click sets the close flag, or an attached
 * close condition passes (after which it lingers ConditionCloseDelay). It then shrinks and
 * deactivates.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace _Project._Scripts.Gameplay.Tutorial {
  public class TutorialMessage : MonoBehaviour, IPointerClickHandler {
    public float VisibilityTimeout = 5;
    public float Delay;

    public bool CloseOnCLick = true;

    public float ConditionCloseDelay = 1;

    private float _currentShowTime;

    private bool _closeFlag;
    
    public IEnumerator ShowCoroutine() {
      if (Delay > 0) {
        yield return new WaitForSeconds(Delay);
      }

      _currentShowTime = VisibilityTimeout;
      // The scale set in the scene is used as the shown size. The object is activated at zero
      // scale and grows from there.
      var targetScale = transform.localScale;
      transform.localScale = Vector3.zero;

      yield return null;

      gameObject.SetActive(true);

      var showTween = DOTween.To(() => transform.localScale, x => transform.localScale = x, targetScale, 0.5f);

      while (showTween.IsActive() && showTween.IsPlaying()) {
        yield return null;
      }

      ITutorialCloseCondition closeCondition;

      // Without a close condition component, only the timeout or a click ends the message.
      if (TryGetComponent(out closeCondition)) {
        closeCondition.Init();
      }

      while (_currentShowTime > 0) {
        if (_closeFlag) {
          break;
        }

        if (closeCondition != null && closeCondition.Check()) {
          yield return new WaitForSeconds(ConditionCloseDelay);
          break;
        }

        _currentShowTime -= Time.deltaTime;
        yield return null;
      }

      closeCondition?.Cleanup();
      var hideTween = DOTween.To(() => transform.localScale, x => transform.localScale = x, Vector3.zero, 0.5f);

      while (hideTween.IsActive() && hideTween.IsPlaying()) {
        yield return null;
      }

      gameObject.SetActive(false);
    }

    public void OnPointerClick(PointerEventData eventData) {
      if (CloseOnCLick) {
        _closeFlag = true;
      }
    }
  }
}
