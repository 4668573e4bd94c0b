/*
 * Closes a tutorial message while the camera is being dragged. Init finds the scene's
 * CameraControlsModule, and Check reports its IsDragging flag.
 */
using System.Threading.Tasks;
using _Project._Scripts.Gameplay.UI;
using UnityEngine;

namespace _Project._Scripts.Gameplay.Tutorial {
  public class CameraMoveCloseCondition : TutorialCloseCondition {
    private CameraControlsModule _cameraControls;

    public override bool Check() => _cameraControls.IsDragging;

    public override void Init() {
      _cameraControls = FindObjectOfType<CameraControlsModule>();
    }

    public async Task Test() {
      await Task.Yield();
    }
  }
}
