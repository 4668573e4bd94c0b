using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using UnityEngine.UI;
using _Project._Scripts.Core;

namespace _Project._Scripts.Gameplay.UI
{
    /// <summary>
    /// The panel for a level's collectables: a counter of how many remain, an icon built from the
    /// first collectable, and a hint popup that fades in when the panel is clicked and fades out on
    /// the next press. Init must be given a non-empty list, and it subscribes to each collectable's
    /// found event so the counter refreshes. When the count reaches zero the panel deactivates
    /// itself.
    /// </summary>
    public class CollectablesUI : MonoBehaviour, IPointerClickHandler, IUiMaterialSetter
    {
        public TextMeshProUGUI CollectablesCounter;
        public Transform ContentTransform;
        public RectTransform HintRect;
        public int SortingOrder = 300;

        private List<CollectableObject> _collectables;
        private LevelInterface _levelInterface;
        /// <summary>
        /// Holds the current hint fade tween. Update and ShowHint check whether it is still active
        /// before acting.
        /// </summary>
        private DG.Tweening.Core.TweenerCore<float,float,DG.Tweening.Plugins.Options.FloatOptions> _hintTweener;
        private string _hintTerm;

        public void Init(List<CollectableObject> collectables, LevelInterface levelInterface)
        {
            _levelInterface = levelInterface;
            _collectables = collectables;
            _collectables.ForEach(c => c.OnObjectFound.AddListener(OnCollectableFound));

            // The hint text term comes from the LevelController found in the scene, and the search
            // includes the inactive Localize component.
            HintRect.GetComponentInChildren<Localize>(true).SetTerm(FindObjectOfType<LevelController>().CollectablesHintTerm);

            // Only the first collectable is cloned as the panel icon. The first collider on the
            // clone supplies the bounds used for sizing.
            var collectable = collectables.First();

            var contentClone = LevelInterface.PrepareContentClone(collectable.gameObject, collectable.UiAnimationState);
            var sortingGroup = contentClone.GetComponent<SortingGroup>();
            if (sortingGroup)
            {
                // Raising the clone's SortingGroup order lets the sprite draw at the panel's
                // sorting level.
                sortingGroup.sortingOrder = SortingOrder;
            }
            contentClone.transform.SetParent(ContentTransform);
            contentClone.transform.localPosition = Vector3.zero;
            
            var cols = contentClone.GetComponentsInChildren<Collider2D>();
            var bounds = cols.First().bounds;
            
            var contentRectTransform = ContentTransform.GetComponent<RectTransform>();
            var heightContainer = contentRectTransform.rect.height;
            var widthContainer = contentRectTransform.rect.width;
            
            var heightScale = heightContainer / bounds.size.y;
            var widthScale = widthContainer / bounds.size.x;
            
            var absLocalTransformScaleX = Mathf.Abs(_levelInterface.ContentScale * collectable.transform.localScale.x);
            var absLocalTransformScaleY = Mathf.Abs(_levelInterface.ContentScale * collectable.transform.localScale.y);

            var maxWidthScale = Mathf.Min(widthScale, absLocalTransformScaleX);
            var maxHeightScale = Mathf.Min(heightScale, absLocalTransformScaleY);

            // The icon scale is the smallest of the fit-width scale, the fit-height scale and the
            // in-world scale, so the icon fits the container and never exceeds its in-world size.
            // For example, a 100×50 container, 20×20 bounds and a world scale of 3 give min(5,
            // 2.5, 3) = 2.5.
            var changedScale = Mathf.Min(maxWidthScale, maxHeightScale);

            contentClone.transform.localScale = new Vector3(changedScale, changedScale, 1);
            
            // Colliders are turned off only after their bounds have been read for sizing.
            cols.ToList().ForEach(c => c.enabled = false);

            // Called once with null to write the initial remaining count.
            OnCollectableFound(null);
        }

        public void OnPointerClick(PointerEventData eventData) {
            var gm = GameManager.Instance;
            // With cheats enabled and Shift held, the camera jumps to the first collectable not
            // yet found. The hint is shown either way.
            if (gm.Config.CheatsEnabled && gm.Input.ShiftPressed) {
                var nextNotFoundCollectable = _collectables.Find(c => !c.IsFound);
                if (nextNotFoundCollectable != null) {
                    FindObjectOfType<CameraControlsModule>().MoveInstantlyTo(nextNotFoundCollectable.transform.position);
                }
            }
            
            ShowHint();
        }

        private void Update(){
            // A press only hides the hint once no hint tween is active, so a click during the 0.2
            // s fade-in does not dismiss it.
            if(_hintTweener == null || !_hintTweener.IsActive()){
                if(GameManager.Instance.Input.MouseDownOrTouchStart){
                    HideHint();
                }
            }
        }
        private void ShowHint() {
            if(_hintTweener != null && _hintTweener.IsActive()) {
                _hintTweener.Kill();
                _hintTweener = null;
            }

            HintRect.gameObject.SetActive(true);
            var hintCanvasGroup = HintRect.GetComponent<CanvasGroup>();
            hintCanvasGroup.alpha = 0;
            // The alpha is reset to 0 and then faded to 1 over 0.2 s, so repeated clicks restart
            // the fade-in.
            _hintTweener = DOTween.To(() => hintCanvasGroup.alpha, x => hintCanvasGroup.alpha = x, 1, 0.2f);
        }

        private void HideHint(bool immediately = false) {
            if(immediately) {
                HintRect.gameObject.SetActive(false);
                return;
            }
            if(_hintTweener != null && _hintTweener.IsActive()) {
                _hintTweener.Kill();
                _hintTweener = null;
            }

            var hintCanvasGroup = HintRect.GetComponent<CanvasGroup>();
            // The object is deactivated only after the fade-out completes. Killing this tween
            // first skips that step.
            _hintTweener = DOTween.To(() => hintCanvasGroup.alpha, x => hintCanvasGroup.alpha = x, 0, 0.2f).OnComplete(() => {
                HintRect.gameObject.SetActive(false);
            });
        }

        private void OnCollectableFound(CollectableObject col) {
            var remainingCollectables = _collectables.Count(c => !c.IsFound);
            // For example, three unfound collectables show "3 X".
            CollectablesCounter.text = remainingCollectables + " X";
            if(remainingCollectables == 0) {
                gameObject.SetActive(false);
            }
        }

        public void SetMaterial(ColorSchemeData colorScheme) {
            // The true argument includes inactive images, such as the hidden hint.
            var imgs = GetComponentsInChildren<Image>(true);
            foreach (var image in imgs)
            {
                image.material = colorScheme.Material;
            }
        }
    }
}
