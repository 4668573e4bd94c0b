/*
 * A clickable UI container that forwards pointer clicks to its OnClick event and tints its bag
 * image green once SetFound is called.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace _Project._Scripts.Gameplay.UI
{
    public class CanvasSpriteRendererContainer : MonoBehaviour, IPointerClickHandler
    {
        public Transform ContentTransform;
        public Image BagImage;


        public void SetFound() {
            BagImage.color = Color.green;
        }

        public void OnPointerClick(PointerEventData eventData) {
            OnClick.Invoke();
        }

        public Transform GetContentTransform() {
            return ContentTransform;
        }

        /// <summary>
        /// The event is created once per instance and has no setter, so callers add listeners but
        /// cannot replace it.
        /// </summary>
        public UnityEvent OnClick {get;} = new UnityEvent();
    }
}
