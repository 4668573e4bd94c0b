/*
 * Reads Unity's legacy Input for mouse, first-touch, scroll and key state. It tracks one press at
 * a time to detect drags. Update starts tracking on a press, follows the pointer while it is held,
 * and stops one frame after release. IsDragging compares the start and current positions against
 * MinDragDistance.
 */
using UnityEngine;

namespace _Project._Scripts.Core
{
    public class InputWrapper : MonoBehaviour
    {
        #region PROPERTIES

        /// <summary>
        /// The distance in pixels the pointer must move before IsDragging is true. The test is
        /// strict: a press at (100,100) moved to (104,103) is exactly 5 and is not a drag, while
        /// (104,104), about 5.66, is.
        /// </summary>
        public int MinDragDistance = 5;

        public bool MouseUpOrTouchEnd => TouchEnd || Input.GetMouseButtonUp(0);

        public bool MouseDownOrTouchStart => TouchStart || Input.GetMouseButtonDown(0);

        /// <summary>
        /// Only the first touch is checked, so additional fingers never start or end a press.
        /// </summary>
        public bool TouchStart
        {
            get
            {
                var ret = false;
                if (Input.touchCount > 0)
                {
                    ret = Input.GetTouch(0).phase == TouchPhase.Began;
                }

                return ret;
            }
        }

        public bool TouchEnd
        {
            get
            {
                var ret = false;
                if (Input.touchCount > 0)
                {
                    ret = Input.GetTouch(0).phase == TouchPhase.Ended;
                }

                return ret;
            }
        }

        public bool IsDragging => _isClicked && Vector2.Distance(_dragStartPos, _dragCurrentPos) > MinDragDistance;

        public bool IsScrolling => Mathf.Abs(Input.mouseScrollDelta.y) > float.Epsilon;

        public float Scroll => Input.mouseScrollDelta.y;

        public bool EscPressed => Input.GetKeyDown(KeyCode.Escape);

        /// <summary>
        /// Left Control also counts here.
        /// </summary>
        public bool ShiftPressed => Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.LeftControl);
        public bool MinusPressed => Input.GetKey(KeyCode.KeypadMinus);
        public bool PlusPressed => Input.GetKey(KeyCode.KeypadPlus);

        public Vector2 PointerPos => Input.mousePosition;

        public bool EnterPressed => Input.GetKey(KeyCode.Return);

        #endregion

        #region MONO

        float _clickHoldDuration;
        Vector2 _dragStartPos;
        Vector2 _dragCurrentPos;
        
        bool _isDragging;
        bool _isClicked = false;
        
        /// <summary>
        /// On the press frame the method returns early, so the current position equals the start.
        /// On the release frame GetMouseButtonUp is still true, so the position updates once more
        /// and _isClicked clears only on the next frame. This lets callers still read IsDragging
        /// alongside MouseUpOrTouchEnd.
        /// </summary>
        void Update()
        {
            if (!_isClicked)
            {
                if (TouchStart || Input.GetMouseButtonDown(0))
                {
                    _isClicked = true;
                    _clickHoldDuration = 0f;
                    // A touch start takes precedence, and the mouse position is used otherwise.
                    _dragStartPos = TouchStart ? Input.GetTouch(0).position : new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                    _dragCurrentPos = _dragStartPos;
                    return;
                }
            }

            if (_isClicked)
            {
                if (Input.GetMouseButton(0) ||
                    Input.GetMouseButtonUp(0) ||
                    Input.touchCount > 0)
                {
                    _clickHoldDuration += Time.unscaledDeltaTime;
                    // Tracking continues while any finger is down, but the position always follows
                    // the first touch.
                    _dragCurrentPos = Input.touchCount > 0 ? Input.GetTouch(0).position : new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                }
                else
                {
                    _isClicked = false;
                    _clickHoldDuration = 0f;
                }
            }
        }

        #endregion

        /// <summary>
        /// Uses GetKey, so the result is true on every frame the key is held, not only on the frame
        /// it is pressed.
        /// </summary>
        public bool IsKeyDown(KeyCode keyCode)
        {
            return Input.GetKey(keyCode);
        }
    }
}
