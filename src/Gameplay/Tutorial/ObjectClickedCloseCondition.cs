/*
 * Closes a tutorial message on the frame an object is clicked, using the LevelController's input
 * manager found at Init.
 */
using UnityEngine;

namespace _Project._Scripts.Gameplay.Tutorial {
  public class ObjectClickedCloseCondition : TutorialCloseCondition {
    private InputManagerModule _inputManager;

    public override bool Check() => _inputManager.ObjectClickedThisFrame;

    public override void Init() {
      _inputManager = FindObjectOfType<LevelController>().InputManager;
    }
  }
}
