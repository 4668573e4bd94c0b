/*
 * Closes a tutorial message once the level interface reports an active hint, using the
 * LevelInterface found at Init.
 */
using _Project._Scripts.Gameplay.UI;
using UnityEngine;

namespace _Project._Scripts.Gameplay.Tutorial {
  public class UiHintShownCloseCondition : TutorialCloseCondition {
    private LevelInterface _interface;

    public override bool Check() => _interface.HintActive;

    public override void Init() {
      _interface = FindObjectOfType<LevelInterface>();
    }
  }
}
