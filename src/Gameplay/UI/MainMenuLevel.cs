/*
 * Represents one level on a menu rail: it shows the level's monitor, number, found-object count
 * and lock state, reports single clicks and opens the level on a double click. OnEnable, which
 * ResetMe reruns, loads the level's data and profile progress and decides accessibility. Level 1
 * and cheat mode are always open; otherwise the previous level must be completed in the current
 * profile. The selection highlight swaps the monitor sprite between a plain variant and an "all
 * collectables found" variant. In demo builds, levels above 3 are marked not included and stay
 * locked behind a tape overlay.
 */
using System.Collections;
using _Project._Scripts.Core;
using DG.Tweening;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace _Project._Scripts.Gameplay.UI
{
    public class MainMenuLevel : MonoBehaviour, IPointerClickHandler, IPathScrollItem
    {
        public int LevelNumber;

        public SpriteRenderer MonitorRenderer;
        public SpriteRenderer MonitorImageRenderer;
        public Color MonitorImageLockedColor;
        public SpriteRenderer MonitorScreenRenderer;
        public Sprite ScreenLockedSprite;
        public Sprite ScreenUnlockedSprite;
        public Sprite SelectedSprite;
        public Sprite DefaultSprite;
        public Sprite CollectablesFoundDefault;
        public Sprite CollectablesFoundSelected;
        public TextMeshPro LevelNumberText;
        public TextMeshPro FindablesCount;
        public GameObject LockMarker;
        public Transform CollectionHintTransform;
        /// <summary>
        /// Also set by Awake in demo builds; when true, the selection methods leave the sprite
        /// alone.
        /// </summary>
        public bool IsNotIncluded;
        public Sprite IsNotIncludedSprite;
        public GameObject NotIncludedTape;

        /// <summary>
        /// Filled in OnEnable; null until the first enable.
        /// </summary>
        private LevelData _levelData;
        private LevelProgressData _levelProgress;

        /// <summary>
        /// Raised only for single clicks on accessible levels.
        /// </summary>
        public UnityEvent OnClick = new UnityEvent();

        public void SetSelectedSprite(Sprite s)
        {
            SelectedSprite = s;
        }

        public void SetDefaultSprite(Sprite s)
        {
            DefaultSprite = s;
        }

        public void SetCollectablesFoundDefaultSprite(Sprite s)
        {
            CollectablesFoundDefault = s;
        }

        public void SetCollectablesFoundSelectedSprite(Sprite s)
        {
            CollectablesFoundSelected = s;
        }

        public Transform Transform => transform;
        
        private GameManager _gm;

        /// <summary>
        /// Part of IPathScrollItem; this class only stores the value.
        /// </summary>
        public float CurrentPathDistance { get; set; }

        /// <summary>
        /// Written only in OnEnable.
        /// </summary>
        public bool IsAccessible { get; private set; }

        void Awake()
        {
            _gm = GameManager.Instance;

            // Awake runs before OnEnable, so the flag is set before OnEnable reads it.
            if (_gm.IsDemo && LevelNumber >3)
            {
                IsNotIncluded = true; 
            }
        }

        public void HideSelection()
        {
            if (IsNotIncluded) return;

            // "Found" means progress exists and the found count has reached the total; 5 of 5
            // shows the found sprite, and 4 of 5 shows the default.
            var showFound = _levelProgress != null && _levelData.CollectablesCount <= _levelProgress.FoundCollectablesCount;
            MonitorRenderer.sprite = showFound ? CollectablesFoundDefault : DefaultSprite;
        }

        public void ShowSelection()
        {
            if (IsNotIncluded) return;
            
            var showFound = _levelProgress != null && _levelData.CollectablesCount <= _levelProgress.FoundCollectablesCount;
            MonitorRenderer.sprite = showFound ? CollectablesFoundSelected : SelectedSprite;
        }

        public void ResetMe()
        {
            OnEnable();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!IsAccessible)
            {
                // A locked level above 20 in the Bfg build shows the collection hint while level
                // 20 is uncompleted. The running flag allows only one hint animation at a time.
                if (_gm.IsBfg && LevelNumber > 20 && !_showHintCoroutineRunning)
                {
                     var level20Progress = _gm.ProfileService.GetLevelProgress(20);
                     if (!level20Progress.IsCompleted)
                     {
                         StartCoroutine(ShowHintCoroutine());
                         return;
                     }
                }
                
                return;   
            }

            // The first click of a double click already raised OnClick, so the level is selected
            // as well as opened. The scene name uses the same two-digit padding as the menu.
            if (eventData.clickCount == 2)
            {
                var number = LevelNumber < 10 ? $"0{LevelNumber}" : LevelNumber.ToString();
                var name = $"Level_{number}";
                GameManager.Instance.SceneService.SwitchScene(name, true);
            }
            else
            {
                OnClick.Invoke();
            }
        }

        bool _showHintCoroutineRunning;

        /// <summary>
        /// Shrinks the hint to zero, shows it one frame later, grows it to its stored scale over
        /// 0.5 s, holds 3 s, and shrinks it again. It then restores the scale while hidden, so the
        /// next run starts from the same target.
        /// </summary>
        IEnumerator ShowHintCoroutine()
        {
            _showHintCoroutineRunning = true;

            var targetScale = CollectionHintTransform.localScale;
            
            CollectionHintTransform.localScale = Vector3.zero;
            yield return null;
            CollectionHintTransform.gameObject.SetActive(true);
            
            var showTween = DOTween.To(()=>CollectionHintTransform.localScale,
                _ => CollectionHintTransform.localScale = _, targetScale, .5f);

            // A completed tween is no longer active, which ends the wait.
            while (showTween.IsActive() && showTween.IsPlaying())
            {
                yield return null;    
            }
            
            yield return new WaitForSeconds(3);
            
            var hideTween = DOTween.To(()=>CollectionHintTransform.localScale,
                _ => CollectionHintTransform.localScale = _, Vector3.zero, .5f);

            while (hideTween.IsActive() && hideTween.IsPlaying())
            {
                yield return null;    
            }
            
            CollectionHintTransform.gameObject.SetActive(false);
            CollectionHintTransform.localScale = targetScale;
            _showHintCoroutineRunning = false;
        }

        private void OnEnable()
        {
            // LevelNumber is 1-based: level data is indexed by LevelNumber - 1, while collection
            // screens and progress are looked up by LevelNumber itself.
            _levelData = _gm.LevelsData.LevelsData[LevelNumber - 1];
            _levelProgress = _gm.ProfileService.GetLevelProgress(LevelNumber);

            MonitorImageRenderer.sprite = _gm.CollectionData.LevelToCollectionScreen[LevelNumber];
            // Resets the monitor sprite first; the not-included branch below overrides it.
            HideSelection();
            LevelNumberText.text = LevelNumber.ToString();
            
            if (IsNotIncluded)
            {
                IsAccessible = false;
                FindablesCount.text = "";
                MonitorImageRenderer.color = MonitorImageLockedColor;
                MonitorScreenRenderer.enabled = false;
                MonitorRenderer.sprite = IsNotIncludedSprite;
                NotIncludedTape.gameObject.SetActive(true);
                // Skips the accessibility checks, so excluded levels stay locked.
                return;
            }
            else
            {
                // Shows found over total objects, for example 3/12.
                FindablesCount.text = $"{_levelProgress.FoundObjectsCount}/{_levelData.ObjectsCount}";
            }

            IsAccessible = _gm.Config.CheatsEnabled || LevelNumber == 1;
            
            if (!IsAccessible)
            {
                // Without a progress entry for the previous level, this level stays locked.
                var previousLevelName = _gm.SceneService.GetLevelName(LevelNumber - 1);
                if (_gm.ProfileService.CurrentProfile.Progress.ContainsKey(previousLevelName))
                {
                    IsAccessible =
                        _gm.ProfileService.CurrentProfile.Progress[previousLevelName].IsCompleted;
                }
            }

            MonitorImageRenderer.color = IsAccessible ? Color.white : MonitorImageLockedColor;
            MonitorScreenRenderer.sprite = IsAccessible ? ScreenUnlockedSprite : ScreenLockedSprite;
            LockMarker.SetActive(!IsAccessible);
        }
    }
}
