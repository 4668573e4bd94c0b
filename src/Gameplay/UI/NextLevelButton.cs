/*
 * Drives the level's next-level button, which is clickable only when the level's completion
 * requirements are met. While locked, the button shows either the remaining object count or a
 * star, and a click on it fades in a hint. Init must run before anything else: it finds the
 * LevelController, subscribes to find and set-completion events, and sets the initial state. Each
 * event recomputes the state only once the level is back in MainGameplay. Update fades the hint
 * out on the next press once any fade has finished.
 */
using System.Collections;
using System.Linq;
using _Project._Scripts.Core;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace _Project._Scripts.Gameplay.UI
{
    public class NextLevelButton : MonoBehaviour, IPointerClickHandler
    { 
        [SerializeField] private float _hintShowHideDuration = .5f;
        
        public Button Button;
        public TextMeshProUGUI ObjectsCount;
        public Image SetStar;
        public CanvasGroup HintUi;
        public string HintMinObjectsKey;
        public string HintTargetObjectsKey;
        
        private LevelController _lc;
        private GameManager _gm;
        /// <summary>
        /// One tween handles both fade-in and fade-out, and it is killed before a new one starts.
        /// </summary>
        private TweenerCore<float, float, FloatOptions> _hintTweener;

        public void Init()
        {
            _gm = GameManager.Instance;
            _lc = FindObjectOfType<LevelController>();
            _lc.AllFindableObjects.ForEach(findable=>findable.OnFindableFound.AddListener(OnFindableFound));
            _lc.FindableSets.ForEach(set=>set.OnSetCompleted.AddListener(OnSetCompleted));
            
            UpdateButtonState();
        }

        private void OnSetCompleted()
        {
            StartCoroutine(UpdateStateAfterAnimationLockOver());
        }

        private IEnumerator UpdateStateAfterAnimationLockOver()
        {
            //give animation time to start
            yield return null;
            // Polls every frame until the level leaves its animation state.
            while (_lc.CurrentLevelState != LevelController.LevelState.MainGameplay)
            {
                yield return null;
            }
            
            UpdateButtonState();
        }

        private void OnFindableFound(FindableObject findable)
        {
            StartCoroutine(UpdateStateAfterAnimationLockOver());
        }

        /// <summary>
        /// In count mode, 10 required and 7 found shows "3" and disables the button; 10 found
        /// enables it. Otherwise every required set and object must be done.
        /// </summary>
        void UpdateButtonState()
        {
            ObjectsCount.enabled = false;
            SetStar.enabled = false;
            var requirements = _lc.CompletionRequirements;
            
            if (requirements.MinObjectsCount > 0)
            {
                var foundCount = _lc.AllFindableObjects.Count(o=>o.IsFound);
                if (_lc.CompletionRequirements.MinObjectsCount-foundCount>0)
                {
                    var count = _lc.CompletionRequirements.MinObjectsCount-foundCount;
                    ObjectsCount.text = count.ToString();
                    ObjectsCount.enabled = true;
                    Button.interactable = false;
                    return;
                }
                else
                {
                    Button.interactable = true;
                    return;
                }
            }
            
            // Empty requirement lists count as complete.
            var completed = !requirements.RequiredSets.Exists(s => !s.IsComplete) &&
                            !requirements.RequiredObjects.Exists(o => !o.IsFound);

            // The star marks an incomplete level.
            SetStar.enabled = !completed;
            Button.interactable = completed;
        }

        private void Update()
        {
            // Presses are ignored while a fade runs, so a fade-in finishes before a press can
            // start the fade-out.
            if (_hintTweener!=null && _hintTweener.IsActive()) return;
            if (_gm.Input.MouseDownOrTouchStart)
            {
                HideHint();
            }
        }
        
        public void OnPointerClick(PointerEventData eventData)
        {
            ShowHint();
        }

        public void ShowHint()
        {
            // The hint is shown only while the button is locked.
            if(Button.interactable)return;
            
            if (_hintTweener!=null && _hintTweener.IsActive())
            {
                _hintTweener.Kill();
                _hintTweener = null;
            }
            
            var requirements = _lc.CompletionRequirements;
            // The hint text and the scroll target both follow the same requirement mode.
            var hintKey = requirements.MinObjectsCount > 0 ? HintMinObjectsKey : HintTargetObjectsKey;
            HintUi.gameObject.SetActive(true);
            HintUi.GetComponentInChildren<Localize>().SetTerm(hintKey);
            HintUi.alpha = 0;
            
            _hintTweener = DOTween.To(()=>HintUi.alpha, _=>HintUi.alpha = _, 1, _hintShowHideDuration);
            
            if (requirements.MinObjectsCount > 0)
            {
                GetComponentInParent<LevelInterface>().ScrollToFirstActiveFindable();
            }
            else
            {
                GetComponentInParent<LevelInterface>().ScrollToFirstSetFindable();    
            }
        }

        private void HideHint(bool immediately = false)
        {
            if (immediately)
            {
                HintUi.gameObject.SetActive(false);
                return;
            }

            if (_hintTweener!=null && _hintTweener.IsActive())
            {
                _hintTweener.Kill();
                _hintTweener = null;
            }
            
            // Fades from the current alpha and deactivates the hint at the end.
            _hintTweener = DOTween.To(()=>HintUi.alpha, _=>HintUi.alpha = _, 0, _hintShowHideDuration)
                .OnComplete(()=>HintUi.gameObject.SetActive(false));
        }
    }
}
