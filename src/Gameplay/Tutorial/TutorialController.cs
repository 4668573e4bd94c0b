/*
 * Shows a level's tutorial at most until it is completed. Activate does nothing if the saved
 * progress marks the tutorial done. Otherwise a coroutine shows each message in list order,
 * waiting for each one to close.
 */
using System.Collections;
using System.Collections.Generic;
using _Project._Scripts.Core;
using UnityEngine;

namespace _Project._Scripts.Gameplay.Tutorial {
  public class TutorialController : MonoBehaviour {
    public List<TutorialMessage> TutorialMessages;

    private TutorialMessage _currentTutorialMessage;
    private GameManager _gm;

    private IEnumerator TutorialCoroutine() {
      for (var i = 0; i < TutorialMessages.Count; i++) {
        yield return TutorialMessages[i].ShowCoroutine();
      }

      var progress = _gm.ProfileService.GetLevelProgress(_gm.SceneService.CurrentLevelNumber);
      // The flag is saved only after the last message closes, so leaving the level midway shows
      // the tutorial again next time.
      progress.TutorialCompleted = true;
      _gm.ProfileService.SaveCurrentProfile();
    }

    public void Activate(LevelController lc) {
      _gm = GameManager.Instance;
      var progress = _gm.ProfileService.GetLevelProgress(_gm.SceneService.CurrentLevelNumber);

      if (progress.TutorialCompleted) {
        return;
      }

      StartCoroutine(TutorialCoroutine());
    }
  }
}
