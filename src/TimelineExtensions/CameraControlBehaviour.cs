/*
 * Per-frame camera logic for a camera clip. It does nothing in edit mode or while the level is
 * still initializing. Otherwise it either issues one smooth move-and-zoom that lasts the clip's
 * duration, or snaps the camera to the target every frame.
 */
using System;
using _Project._Scripts.Gameplay;
using _Project._Scripts.Gameplay.UI;
using UnityEngine;
using UnityEngine.Playables;

namespace _Project._Scripts.TimelineExtensions
{
    [Serializable]
    public class CameraControlBehaviour : PlayableBehaviour
    {
        /// <summary>
        /// TargetZoom is used only when FollowMode is false.
        /// </summary>
        public Transform FollowTransform;
        public float TargetZoom;

        public bool FollowMode;

        /// <summary>
        /// Set after the one-shot smooth move so it is not reissued each frame.
        /// </summary>
        private bool _isExecuted;
        private LevelController _levelController;

        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            // Looked up once and cached; the state check below needs it.
            if (!_levelController)
            {
                _levelController = UnityEngine.Object.FindObjectOfType<LevelController>();
            }

            if (!Application.isPlaying || _isExecuted ||
                _levelController.CurrentLevelState == LevelController.LevelState.Initialization)
                return;

            // playerData is the track's binding, a CameraControlsModule.
            var cameraControlsModule = playerData as CameraControlsModule;
            if (cameraControlsModule == null)
            {
                Debug.LogError("CameraControlBehaviour - missing CameraControlsModule");
                return;
            }

            if (!FollowMode)
            {
                // The module is handed the whole clip length as the move time, so one call covers
                // the clip.
                cameraControlsModule.MoveAndZoomSmoothly(FollowTransform.position, TargetZoom,
                    (float) playable.GetDuration());
                _isExecuted = true;
                return;
            }

            // Follow mode keeps running every frame; only x and y are passed, so depth is left to
            // the module.
            var position = FollowTransform.position;
            cameraControlsModule.MoveInstantlyTo(new Vector2(position.x, position.y));
        }
    }
}
