/*
 * Closes a tutorial message as soon as the mouse wheel scrolls.
 */
using UnityEngine;

namespace _Project._Scripts.Gameplay.Tutorial {
  public class ZoomCloseCondition : TutorialCloseCondition {
    public override bool Check() => Mathf.Abs(Input.mouseScrollDelta.y) > float.Epsilon;
  }
}
