/*
 * Controls an orthographic game camera by mouse drag, WASD or arrow keys, and scroll-wheel zoom
 * toward the cursor. After every move it keeps the view inside a CameraBounds rectangle. Each
 * LateUpdate runs move, zoom, corner recalculation and clamping in that order, and these steps
 * share the cached view corners and bounds edges. Init must run before the first LateUpdate,
 * because it fills the input, camera and sound references and seeds the corner values that
 * MoveControl reads. Scroll zoom also sets the ambient volume from how far the camera is zoomed
 * out.
 */
using DG.Tweening;
using UnityEngine;
using _Project._Scripts.Core;
using _Project._Scripts.Utils;

namespace _Project._Scripts.Gameplay.UI {

    public class CameraControlsModule : MonoBehaviour {
        [SerializeField] private CameraBounds _bounds;
        [SerializeField] private ZoomBoundaries _zoomBoundaries;

        /// <summary>
        /// True when the visible width is at least the bounds width. In that case horizontal
        /// movement is zeroed and BoundsCheck centres the camera on X instead.
        /// </summary>
        private bool CameraWidthGteThenBoundsWidth => _cameraTopRight.x - _cameraBottomLeft.x - (_boundsMaxX - _boundsMinX) >= 0;

        private bool CameraHeightGteThenBoundsHeight => _cameraTopRight.y - _cameraBottomLeft.y - (_boundsMaxY - _boundsMinY) >= 0;

        public float ZoomSpeed;

        public float ZoomLevel
        {
            get => _gameCamera.orthographicSize;
            set 
            {
                // Every write, including the DOTween zoom in MoveAndZoomSmoothly, is clamped, so
                // orthographicSize stays inside MinZoomLevel..MaxZoomLevel. ZoomControl relies on
                // this when it tests for an exact match with either limit.
                value = Mathf.Clamp(value, _zoomBoundaries.MinZoomLevel, _zoomBoundaries.MaxZoomLevel);
                _gameCamera.orthographicSize = value;
            }
        }

        public float DragSpeed = 0.001f;
        public bool InverseDrag;
        /// <summary>
        /// The same condition MoveControl uses to choose drag over keyboard movement.
        /// </summary>
        public bool IsDragging => _input.IsDragging && !_inputManager.IsCursorOverUI();

        private Camera _gameCamera;
        private float _buttonMoveSpeed = 0.03f;
        private InputManagerModule _inputManager;
        private SoundService _soundService;
        private InputWrapper _input;
        private int _screenWidth;
        private int _screenHeight;
        private float _mouseAtScreenEdgeDuration;

        private float _absoluteZoomDelta;

        private Vector3 _cameraTopRight;
        private Vector3 _cameraBottomLeft;
        private float _boundsMaxX;
        private float _boundsMinX;
        private float _boundsMaxY;
        private float _boundsMinY;

        /// <summary>
        /// Position and zoom tween in parallel. BoundsCheck still runs every frame during the
        /// tween, so a target near an edge ends up clamped.
        /// </summary>
        public void MoveAndZoomSmoothly(Vector2 targetPos, float targetZoom, float duration = 0.5f) {
			_gameCamera.transform.DOMove(new Vector3(targetPos.x, targetPos.y, _gameCamera.transform.position.z), duration);
			DOTween.To(() => ZoomLevel, x => ZoomLevel = x, targetZoom, duration);
		}

		public void MoveInstantlyTo(Vector2 targetPos) {
			var cameraTransform = _gameCamera.transform;
			cameraTransform.position = new Vector3(targetPos.x, targetPos.y, cameraTransform.position.z);
		}

        /// <summary>
        /// Corners are recalculated after move and zoom so that BoundsCheck clamps against this
        /// frame's view rather than the previous one.
        /// </summary>
        private void LateUpdate() {
            MoveControl();
            ZoomControl();
            CalcCameraBounds();
            BoundsCheck();
        }

        private void MoveControl() {
            var anyMoveKeyPressed = _input.IsKeyDown(KeyCode.W) || _input.IsKeyDown(KeyCode.S) || _input.IsKeyDown(KeyCode.D) || _input.IsKeyDown(KeyCode.A) ||
                                _input.IsKeyDown(KeyCode.UpArrow) || _input.IsKeyDown(KeyCode.DownArrow) || _input.IsKeyDown(KeyCode.RightArrow) || _input.IsKeyDown(KeyCode.LeftArrow);
            if (_input.IsDragging && !_inputManager.IsCursorOverUI()) {
                // Drag distance is scaled by ZoomLevel so that panning feels the same at any zoom.
                // For example, Mouse X 10, DragSpeed 0.001 and zoom 5 give dx = -0.05.
                var dx = -Input.GetAxis("Mouse X") * DragSpeed;
                var dy = -Input.GetAxis("Mouse Y") * DragSpeed;

                dx *= ZoomLevel;
                dy *= ZoomLevel;
                
                if (InverseDrag) {
                    dx = -dx;
                    dy = -dy;
                }

                if (CameraWidthGteThenBoundsWidth) {
                    dx = 0;
                }
                if (CameraHeightGteThenBoundsHeight) {
                    dy = 0;
                }
                _gameCamera.transform.Translate(dx, dy, 0);
                // Dragging takes priority, so keys held during a drag are ignored.
                return;
            }

            if (anyMoveKeyPressed) {
                var dx = 0f;
                var dy = 0f;
                // When opposite keys are held together, right beats left and up beats down.
                if (_input.IsKeyDown(KeyCode.D) || _input.IsKeyDown(KeyCode.RightArrow)) {
                    dx = 1;
                } else if (_input.IsKeyDown(KeyCode.A) || _input.IsKeyDown(KeyCode.LeftArrow)) {
                    dx = -1;
                }

                if (_input.IsKeyDown(KeyCode.W) || _input.IsKeyDown(KeyCode.UpArrow)) {
                    dy = 1;
                } else if (_input.IsKeyDown(KeyCode.S) || _input.IsKeyDown(KeyCode.DownArrow)) {
                    dy = -1;
                }

                // This is a fixed step per frame scaled by zoom. For example, zoom 5 × 0.03 = 0.15
                // world units per frame.
                dx *= ZoomLevel * _buttonMoveSpeed;
                dy *= ZoomLevel * _buttonMoveSpeed;


                if (CameraWidthGteThenBoundsWidth) {
                    dx = 0;
                }
                if (CameraHeightGteThenBoundsHeight) {
                    dy = 0;
                }
                
                _gameCamera.transform.Translate(dx, dy, 0);
            }
        }

        private void ZoomControl() {
            var zoomDelta = -(Input.mouseScrollDelta.y) * ZoomSpeed;
            // Scrolling further out at max zoom, or further in at min zoom, is ignored. Exact
            // equality works here because the ZoomLevel setter clamps the size to those exact
            // limits.
            if (zoomDelta.Equals(0) || (zoomDelta > 0 && _gameCamera.orthographicSize.Equals(_zoomBoundaries.MaxZoomLevel)) ||
                (zoomDelta < 0 && _gameCamera.orthographicSize.Equals(_zoomBoundaries.MinZoomLevel))) {
                return;
            }

            if (_inputManager.IsCursorOverUI()) {
                return;
            }

            // The world point under the pointer is sampled before and after the zoom, and the
            // camera is shifted by the difference, so that point stays fixed under the cursor.
            var pos = _gameCamera.ScreenToWorldPoint(_input.PointerPos);
            ZoomLevel += zoomDelta;
            var newPos = _gameCamera.ScreenToWorldPoint(_input.PointerPos);
            var dt = pos - newPos;

            _gameCamera.transform.Translate(dt.x, dt.y, 0);

            // Ambient volume runs from 1 at min zoom down to 0 at max zoom. For example, min 2,
            // max 10 and zoom 6 give 1 − 4/8 = 0.5.
            var ambientVolume = 1f - ((ZoomLevel - _zoomBoundaries.MinZoomLevel) / _absoluteZoomDelta);
            _soundService.SetAmbientVolume(ambientVolume);
        }

        private void CalcCameraBounds() {
            _cameraTopRight = _gameCamera.ScreenToWorldPoint(new Vector3(
                _gameCamera.pixelWidth,
                _gameCamera.pixelHeight,
                -transform.position.z));
            _cameraBottomLeft = _gameCamera.ScreenToWorldPoint(new Vector3(
                0,
                0,
                -_gameCamera.transform.position.z));
            // The bounds rectangle runs from the CameraBounds object's position, as its
            // bottom-left, to its TopRightPoint.
            var boundsPos = _bounds.transform.position;
            _boundsMaxX = _bounds.TopRightPoint.x;
            _boundsMinX = boundsPos.x;
            _boundsMaxY = _bounds.TopRightPoint.y;
            _boundsMinY = boundsPos.y;
        }

        private void BoundsCheck() {
            if (CameraWidthGteThenBoundsWidth) {
                var pos = _gameCamera.transform.position;
                var x = (_boundsMinX + _boundsMaxX) / 2;
                _gameCamera.transform.position = new Vector3(x, pos.y, pos.z);
            }
            else {
                // When the view is narrower than the bounds, any overshoot is pushed back. For
                // example, a right edge at 12 with a bounds max of 10 translates the camera by −2.
                if (_cameraTopRight.x > _boundsMaxX) {
                    var dt = _cameraTopRight.x - _boundsMaxX;
                    _gameCamera.transform.Translate(-dt, 0, 0);
                }

                if (_cameraBottomLeft.x < _boundsMinX) {
                    var dt = _boundsMinX - _cameraBottomLeft.x;
                    _gameCamera.transform.Translate(dt, 0, 0);
                }
            }

            if (CameraHeightGteThenBoundsHeight) {
                var pos = _gameCamera.transform.position;
                var y = (_boundsMinY + _boundsMaxY) / 2;
                _gameCamera.transform.position = new Vector3(pos.x, y, pos.z);
            }
            else {
                if (_cameraTopRight.y > _boundsMaxY) {
                    var dt = _cameraTopRight.y - _boundsMaxY;
                    _gameCamera.transform.Translate(0, -dt, 0);
                }

                if (_cameraBottomLeft.y < _boundsMinY) {
                    var dt = _boundsMinY - _cameraBottomLeft.y;
                    _gameCamera.transform.Translate(0, dt, 0);
                }
            }
        }

        public void Init(LevelController levelController) {
            _input = GameManager.Instance.Input;
            _gameCamera = GetComponent<Camera>();
            _inputManager = levelController.InputManager;
            _soundService = GameManager.Instance.SoundService;
            // The zoom range is cached once here for the ambient-volume formula. Starting at
            // MinZoomLevel means the ambient volume level begins at its loudest end.
            _absoluteZoomDelta = _zoomBoundaries.MaxZoomLevel - _zoomBoundaries.MinZoomLevel;
            ZoomLevel = _zoomBoundaries.MinZoomLevel;
            CalcCameraBounds();
        }
    }

    [System.Serializable]
    public class ZoomBoundaries {
        public float MinZoomLevel;
        public float MaxZoomLevel;
    }
}
