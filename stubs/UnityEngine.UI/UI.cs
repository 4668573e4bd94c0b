// Stand-in for Unity UI (UnityEngine.UI, UnityEngine.EventSystems): the controls keep their values
// and raise their events when a value changes (ScrollRect when its content moves); Button and
// Toggle answer OnPointerClick; a RectTransform's anchoredPosition places it in its parent;
// GraphicRaycaster returns the active raycast-target graphics of its canvas under the point.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
        public Vector2 position { get; set; }
        public int clickCount { get; set; } = 1;
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        private void Awake() => current = this;
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
    }
}

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        /// <summary>The pivot's place relative to where the anchors put it in the parent's rect.</summary>
        public Vector2 anchoredPosition
        {
            get => (Vector2)localPosition - AnchorReference;
            set
            {
                var p = value + AnchorReference;
                localPosition = new Vector3(p.x, p.y, localPosition.z);
            }
        }

        public Vector2 sizeDelta { get; set; }
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// The size here is sizeDelta whatever the anchors are; in Unity sizeDelta equals the size
        /// only when the anchors coincide.
        /// </summary>
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);

        // Between split anchors the reference point lies where the pivot puts it.
        private Vector2 AnchorReference
        {
            get
            {
                if (!(parent is RectTransform p)) return Vector2.zero;
                var r = p.rect;
                return new Vector2(r.x + r.width * Mathf.Lerp(anchorMin.x, anchorMax.x, pivot.x),
                    r.y + r.height * Mathf.Lerp(anchorMin.y, anchorMax.y, pivot.y));
            }
        }

        public void GetWorldCorners(Vector3[] corners)
        {
            var r = rect;
            corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
            corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
            corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
            corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
        }

        internal void CopyRect(RectTransform src)
        {
            sizeDelta = src.sizeDelta;
            anchorMin = src.anchorMin;
            anchorMax = src.anchorMax;
            pivot = src.pivot;
        }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class Canvas : Behaviour
    {
        public float referencePixelsPerUnit { get; set; } = 100f;
        public Camera worldCamera { get; set; }
        /// <summary>
        /// Empty in this stub, so nothing is rebuilt; in Unity this forces a pending canvas and
        /// layout update.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            var world = cam == null ? (Vector3)screenPoint : cam.ScreenToWorldPoint(screenPoint);
            localPoint = rect.InverseTransformPoint(world);
            // Always true in this stub; Unity returns false when the screen point's ray misses the
            // rectangle's plane.
            return true;
        }
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] private float _alpha = 1f;
        public float alpha { get => _alpha; set => _alpha = value; }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        [SerializeField] private Color _color = Color.white;
        [SerializeField] private bool _raycastTarget = true;
        [SerializeField] private Material _material;
        public virtual Color color { get => _color; set => _color = value; }
        public bool raycastTarget { get => _raycastTarget; set => _raycastTarget = value; }
        public virtual Material material { get => _material; set => _material = value; }
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite _sprite;
        public Sprite sprite { get => _sprite; set => _sprite = value; }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture _texture;
        public Texture texture { get => _texture; set => _texture = value; }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] private string _text;
        public string text { get => _text; set => _text = value; }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool _interactable = true;
        public bool interactable { get => _interactable; set => _interactable = value; }
        public static Selectable Selected { get; private set; }
        public virtual void Select() => Selected = this;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && interactable) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }
        private bool _isOn;
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public bool isOn
        {
            get => _isOn;
            set
            {
                if (_isOn == value) return;
                _isOn = value;
                onValueChanged.Invoke(value);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && interactable) isOn = !isOn;
        }
    }

    // Slider and Scrollbar: a value from 0 to 1 that raises onValueChanged when it changes.
    public abstract class UnitValueControl : Selectable
    {
        private float _value;
        public UnityEvent<float> onValueChanged { get; set; } = new UnityEvent<float>();

        public float value
        {
            get => _value;
            set
            {
                // Fixed to 0 to 1 here; Unity's Slider clamps to its own minValue and maxValue
                // instead.
                var v = Mathf.Clamp01(value);
                if (_value == v) return;
                _value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Slider : UnitValueControl { }

    public class Scrollbar : UnitValueControl { }

    /// <summary>Raises onValueChanged once a frame when its content has moved, as Unity does.</summary>
    public class ScrollRect : UIBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }
        private Vector2 _normalizedPosition;
        private Vector2 _contentPosition;
        public RectTransform content;
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        private void LateUpdate()
        {
            if (content == null || content.anchoredPosition == _contentPosition) return;
            _contentPosition = content.anchoredPosition;
            // Passes the last normalizedPosition that was set, not one worked out from the
            // content's place as in Unity.
            onValueChanged.Invoke(_normalizedPosition);
        }

        public Vector2 normalizedPosition
        {
            get => _normalizedPosition;
            set
            {
                // Unlike Unity, setting this does not move the content.
                if (_normalizedPosition == value) return;
                _normalizedPosition = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class LayoutElement : UIBehaviour
    {
        [SerializeField] private float _minWidth = -1;
        [SerializeField] private float _preferredWidth = -1;
        public float minWidth { get => _minWidth; set => _minWidth = value; }
        public float preferredWidth { get => _preferredWidth; set => _preferredWidth = value; }
    }

    /// <summary>
    /// Arranges no children in this stub, unlike Unity's layout groups.
    /// </summary>
    public class LayoutGroup : UIBehaviour { }
    public class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
        public TextAnchor childAlignment { get; set; }
        public bool childForceExpandWidth { get; set; } = true;
        public bool childForceExpandHeight { get; set; } = true;
    }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class GridLayoutGroup : LayoutGroup { }

    public class GraphicRaycaster : BaseRaycaster
    {
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            foreach (var g in GetComponentsInChildren<Graphic>())
            {
                if (!g.raycastTarget || !g.isActiveAndEnabled || !(g.transform is RectTransform rt)) continue;
                var corners = new Vector3[4];
                rt.GetWorldCorners(corners);
                var p = eventData.position;
                // The screen position is compared with world corners directly, with no camera.
                // Hits come in hierarchy order, not sorted front to back as in Unity.
                if (p.x >= corners[0].x && p.x <= corners[2].x && p.y >= corners[0].y && p.y <= corners[2].y)
                    resultAppendList.Add(new RaycastResult { gameObject = g.gameObject });
            }
        }
    }
}
