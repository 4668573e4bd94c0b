/*
 * Base class for minigames that take over the camera. StartMiniGame marks the game active, fires
 * the start event, saves the camera's zoom, and moves the camera onto this object at ZoomLevel
 * over 0.5 s. While the game is active, Escape ends it, and EndMiniGame restores only the saved
 * zoom, drops the camera reference and then fires the finish event.
 */
using _Project._Scripts.Gameplay.UI;
using UnityEngine;
using UnityEngine.Events;

namespace _Project._Scripts.Gameplay.Minigames
{
    public abstract class MiniGame : MonoBehaviour
    {
        public UnityEvent OnMiniGameFinished;
        public UnityEvent OnMiniGameStarted;
        public float ZoomLevel;
        
        protected bool IsActive;
        
        private CameraControlsModule _cameraControls;
        private float _cameraInitialZoom;
        
        public void StartMiniGame(CameraControlsModule cameraControls)
        {
            IsActive = true;
            // Start listeners run before the camera reference is stored.
            OnMiniGameStarted.Invoke();
            _cameraControls = cameraControls;
            _cameraInitialZoom = _cameraControls.ZoomLevel;
            TakeCameraControl();
        }

        protected void EndMiniGame()
        {
            IsActive = false;
            ReleaseCameraControl();
            OnMiniGameFinished.Invoke();
        }

        private void MiniGameControlCycle()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                EndMiniGame();
            }
        }
        private void TakeCameraControl()
        {
            _cameraControls.MoveAndZoomSmoothly(transform.position, ZoomLevel, 0.5f);
        }

        private void ReleaseCameraControl()
        {
            _cameraControls.ZoomLevel = _cameraInitialZoom; 
            _cameraControls = null;
        }

        private void Update()
        {
            if (!IsActive) return;
            MiniGameControlCycle();
        }
    }
}
