/*
 * One entry in the list of findable objects. Init clones the findable object into the entry's
 * content area and sizes it to fit. Clicking the entry scrolls the list to it and shows its hint,
 * and when the object is found the entry shows its found marker and scrolls into view. With cheats
 * enabled and Shift held, a click also moves the camera to the object.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using UnityEngine.UI;
using _Project._Scripts.Core;

namespace _Project._Scripts.Gameplay.UI
{
    public class FindableObjectUi : MonoBehaviour, IPointerClickHandler, IUiMaterialSetter
    {
        public RectTransform ContentTransform;
        public GameObject IsFoundMarker;
        
        private FindableObject _findableObject;
        private LevelInterface _levelInterface;

        public bool IsFindableFound => _findableObject.IsFound;

        public void Init(FindableObject findable, LevelInterface levelInterface)
        {
            _levelInterface = levelInterface;
            _findableObject = findable;
            // When the object is found, its listener updates this entry.
            _findableObject.OnFindableFound.AddListener(OnObjectFound);

            var contentClone = LevelInterface.PrepareContentClone(_findableObject.gameObject, _findableObject.UiAnimationState);
            contentClone.gameObject.SetActive(true);
            
            contentClone.transform.SetParent(ContentTransform);
            // The clone is offset inside the container by the findable's per-object UI offset.
            contentClone.transform.localPosition = new Vector2(findable.UiOffsetX, findable.UiOffsetY);
            
            var cols = contentClone.GetComponentsInChildren<Collider2D>();
            var bounds = cols.First().bounds;

            var tr = findable.transform;
            var lossyScale = tr.lossyScale;

            var contentRectTransform = ContentTransform.GetComponent<RectTransform>();

            var heightContainer = contentRectTransform.rect.height;
            var widthContainer = contentRectTransform.rect.width;

            var heightScale = heightContainer / bounds.size.y;
            var widthScale = widthContainer / bounds.size.x;

            // Lossy scale is used here, so the parent scale of the findable counts toward the size
            // cap.
            var absLocalTransformScaleX = Mathf.Abs(_levelInterface.ContentScale * lossyScale.x);
            var absLocalTransformScaleY = Mathf.Abs(_levelInterface.ContentScale * lossyScale.y);

            var maxWidthScale = Mathf.Min(widthScale, absLocalTransformScaleX);
            var maxHeightScale = Mathf.Min(heightScale, absLocalTransformScaleY);

            // This uses the same rule as the collectables panel: the icon fits the container and
            // is capped at its in-world size.
            var changedScale = Mathf.Min(maxWidthScale, maxHeightScale);
            
            contentClone.transform.rotation = _findableObject.transform.rotation;
            // The sign of the lossy scale is kept so that mirrored objects stay mirrored. For
            // example, a lossy scale of (−2, 1) with a fit scale of 1 gives (−1, 1), which is then
            // multiplied by UiScaleMultiplier.
            contentClone.transform.localScale = new Vector3(changedScale * Mathf.Sign(lossyScale.x), changedScale * Mathf.Sign(lossyScale.y), 1) * findable.UiScaleMultiplier;
            
            // Colliders are disabled only after their bounds have been used for sizing.
            cols.ToList().ForEach(c => c.enabled = false);
        }

        public void OnPointerClick(PointerEventData eventData) {
            _levelInterface.ScrollFindablesTo(GetComponent<RectTransform>());
            _levelInterface.ShowHint(_findableObject.HintMessage);

            if (GameManager.Instance.Config.CheatsEnabled && GameManager.Instance.Input.ShiftPressed) {
                FindObjectOfType<CameraControlsModule>().MoveInstantlyTo(_findableObject.transform.position);
            }
        }

        private void OnObjectFound(FindableObject obj) {
            IsFoundMarker.gameObject.SetActive(true);
            _levelInterface.ScrollFindablesTo(GetComponent<RectTransform>());
        }
        
        public void SetMaterial(ColorSchemeData colorScheme) {
            // The true argument includes the inactive found marker.
            var imgs = GetComponentsInChildren<Image>(true);
            foreach (var image in imgs)
            {
                image.material = colorScheme.Material;
            }
        }

        public string GetFindableHintTerm() => _findableObject.HintMessage;
    }
}
