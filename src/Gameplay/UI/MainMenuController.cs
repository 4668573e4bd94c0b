/*
 * Runs the main menu: it gathers the level items from the level rails, keeps exactly one
 * highlighted, scrolls the rails with drag or wheel input, and animates between the level rails
 * and the cards rail. Awake collects and sorts the levels and wires the click and modal listeners.
 * Start launches the startup animation, which ends by selecting the latest accessible level. The
 * shared _state field gates input: transitions set it to Animation first and set a resting state
 * only after their waits, and Update ignores scrolling until then or while a modal is open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using _Project._Scripts.Core;
using DG.Tweening;
using UnityEngine;
using Input = UnityEngine.Input;

namespace _Project._Scripts.Gameplay.UI
{
    public class MainMenuController : MonoBehaviour
    {
        public float DragSpeed = 5f;
        public float ScrollSpeed = 100f;
        public float StartupSfxDelay = 2f;
        public float SwitchSfxDelay = 0.5f;

        public List<PathScroll> LevelsRail;
        public PathScroll CardsRail;
        public List<ModalWindow> ModalWindows;

        public GameObject MainMenuUi;
        public GameObject CardsGalleryUi;
        public List<RectTransform> DisabledDuringStartupAnimation;
        public List<RectTransform> AnimatedByStartupAnimation;

        public AudioClip CardsAnimationSfx;
        public AudioClip RailAnimationSfx;

        private List<MainMenuLevel> _levels = new List<MainMenuLevel>();

        public int MenuDefaultColorSchemeIndex = 3;

        public ModalWindow DemoWindow;
        
        private GameManager _gm;

        /// <summary>
        /// Holds LevelSelection, the enum default, until StartupAnimation switches it to Animation
        /// before its first yield.
        /// </summary>
        private MainMenuStates _state;
        enum MainMenuStates
        {
            LevelSelection,
            CardsCollection,
            Animation
        }

        private bool _isModalOpened;
        
        private int _selectedLvlIndex;
        /// <summary>
        /// Every assignment repaints the highlight, so the value must be a valid index into
        /// _levels; UpdateSelection indexes the list directly.
        /// </summary>
        private int SelectedLevelIndex
        {
            get => _selectedLvlIndex;
            set
            {
                _selectedLvlIndex = value;
                UpdateSelection();
            }
        }

        public void ShowCardsCollection()
        {
            if (_state == MainMenuStates.CardsCollection) return;
            StartCoroutine(TranslateToCardsCollectionCoroutine());
        }

        public void ShowLevelsSelection()
        {
            if (_state == MainMenuStates.LevelSelection) return;
            StartCoroutine(TranslateToLevelSelectionCoroutine());
        }

        IEnumerator TranslateToCardsCollectionCoroutine()
        {
            // Hiding the menu UI and entering Animation before the rails move keeps Update from
            // scrolling rails mid-transition.
            MainMenuUi.gameObject.SetActive(false);
            _state = MainMenuStates.Animation;
            
            // The first two rails are addressed by index, so LevelsRail needs at least two entries
            // and only those two are animated.
            StartCoroutine(LevelsRail[0].ScrollOutAnimation(1));
            StartCoroutine(LevelsRail[1].ScrollOutAnimation(1));

            // Sounds run on DOTween delayed calls, not on this coroutine: the rail sound plays
            // SwitchSfxDelay after the start, and the cards sound SwitchSfxDelay after the
            // half-second wait (1 s in total with the default 0.5).
            DOVirtual.DelayedCall(SwitchSfxDelay, () => _gm.SoundService.PlayOneShot(RailAnimationSfx));
            
            yield return new WaitForSeconds(0.5f);
            
            DOVirtual.DelayedCall(SwitchSfxDelay, () => _gm.SoundService.PlayOneShot(CardsAnimationSfx));

            StartCoroutine(CardsRail.ScrollInAnimation(1));
            
            // The resting state and gallery UI appear 1.5 s after the transition began.
            yield return new WaitForSeconds(1);
            _state = MainMenuStates.CardsCollection;
            CardsGalleryUi.gameObject.SetActive(true);
        }

        /// <summary>
        /// Mirrors the cards transition: the cards rail leaves first, and the level rails enter
        /// half a second later.
        /// </summary>
        IEnumerator TranslateToLevelSelectionCoroutine()
        {
            CardsGalleryUi.gameObject.SetActive(false);
            
            _state = MainMenuStates.Animation;
            
            StartCoroutine(CardsRail.ScrollOutAnimation(1));
            
            DOVirtual.DelayedCall(SwitchSfxDelay, () => _gm.SoundService.PlayOneShot(CardsAnimationSfx));
            
            yield return new WaitForSeconds(0.5f);
            
            StartCoroutine(LevelsRail[0].ScrollInAnimation(1));
            StartCoroutine(LevelsRail[1].ScrollInAnimation(1));
            
            DOVirtual.DelayedCall(SwitchSfxDelay, () => _gm.SoundService.PlayOneShot(RailAnimationSfx));
            
            yield return new WaitForSeconds(1);
            
            _state = MainMenuStates.LevelSelection;
            MainMenuUi.gameObject.SetActive(true);
        }

        IEnumerator StartupAnimation()
        {
            DisabledDuringStartupAnimation.ForEach(t => t.gameObject.SetActive(false));
            
            // Each transform is dropped 800 units below its layout position and tweened back over
            // 2 s; a panel at y = 100 starts at y = -700.
            AnimatedByStartupAnimation.ForEach(t=>
            {
                var initialPos = t.localPosition;
                var targetY = initialPos.y;
                t.localPosition = new Vector3(initialPos.x, targetY-800, initialPos.z);
                t.DOLocalMoveY(targetY, 2);
            });
            
            _state = MainMenuStates.Animation;

            // Snapping the rails out first makes the scroll-in start from the hidden position.
            LevelsRail[0].ScrollOutInstantly();
            LevelsRail[1].ScrollOutInstantly();
            
            StartCoroutine(LevelsRail[0].ScrollInAnimation(2));
            StartCoroutine(LevelsRail[1].ScrollInAnimation(2));
            
            DOVirtual.DelayedCall(StartupSfxDelay, () => _gm.SoundService.PlayOneShot(RailAnimationSfx));
            
            yield return new WaitForSeconds(2);

            // Selection waits until the rails have finished entering.
            SelectLatestAvailableLevel();

            var colorScheme = _gm.ColorSchemes.ColorSchemes_[MenuDefaultColorSchemeIndex];
            _gm.SetLoadingScreenColor(colorScheme.DefaultScheme);

            DisabledDuringStartupAnimation.ForEach(t => t.gameObject.SetActive(true));
            
            _state = MainMenuStates.LevelSelection;

            // demoWindowShown is static, so it survives scene reloads and the demo window opens
            // once per application run.
            if (_gm.IsDemo && !demoWindowShown)
            {
                DemoWindow.Open();
                demoWindowShown = true;
            }
        }

        public void QuitGame()
        {
            _gm.ApplicationQuit();
        }

        public void PlaySelected()
        {
            // Pads to two digits: level 7 becomes Level_07, level 12 stays Level_12.
            var number = _levels[SelectedLevelIndex].LevelNumber < 10 ? $"0{_levels[SelectedLevelIndex].LevelNumber}" : _levels[SelectedLevelIndex].LevelNumber.ToString();
            var name = $"Level_{number}";
            _gm.SceneService.SwitchScene(name, true);
        }

        private void UpdateSelection()
        {
            foreach (var item in _levels)
            {
                item.HideSelection();
            }
            _levels[SelectedLevelIndex].ShowSelection();
        }

        void Awake()
        {
            // GameManager.Instance must exist before this Awake; the listener is removed in
            // OnDestroy.
            _gm = GameManager.Instance;
            _gm.ProfileService.OnUserProfileChanged.AddListener(OnUserProfileChanged);
            ApplyColorScheme();

            _levels = new List<MainMenuLevel>();
            foreach (var rail in LevelsRail)
            {
                _levels.AddRange(rail.GetComponentsInChildren<MainMenuLevel>());
            }

            // Levels from all rails are merged and sorted by LevelNumber, so list order matches
            // level order regardless of rail placement.
            _levels = _levels.OrderBy(l => l.LevelNumber).ToList();

            for (int i = 0; i < _levels.Count; i++)
            {
                // Each closure captures its own copy; capturing i would make every listener see
                // the final loop value.
                var j = i;
                _levels[i].OnClick.AddListener(() =>
                {
                    // Clicks on locked levels leave the selection unchanged.
                    if (_levels[j].IsAccessible)
                    {
                        SelectedLevelIndex = j;
                    }
                });
            }

            for (int i = 0; i < ModalWindows.Count; i++)
            {
                // All windows share one flag, so each open sets it and each close clears it.
                ModalWindows[i].OnOpen.AddListener(()=> _isModalOpened = true);
                ModalWindows[i].OnClose.AddListener(()=> _isModalOpened = false);
            }
        }

        private void OnUserProfileChanged()
        {
            // ResetMe reruns each level's OnEnable, so accessibility reflects the new profile
            // before reselection.
            _levels.ForEach(l=>l.ResetMe());
            SelectLatestAvailableLevel();
        }

        /// <summary>
        /// Takes the first level unconditionally, then lets any higher-numbered accessible level
        /// replace it; with levels 1–5 and only 1–3 unlocked, level 3 wins. If none are accessible,
        /// the first one stays selected. An empty list gives index -1.
        /// </summary>
        void SelectLatestAvailableLevel()
        {
            MainMenuLevel latestLevel = null;
            for (int i = 0; i < _levels.Count; i++)
            {
                var level = _levels[i];
                if (latestLevel == null || (latestLevel.LevelNumber < level.LevelNumber && level.IsAccessible))
                {
                    latestLevel = level;
                }
            }
            
            SelectedLevelIndex = _levels.IndexOf(latestLevel);
        }

        void Start()
        {
            StartCoroutine(StartupAnimation());
        }

        public void ApplyColorScheme()
        {
            // Uses the menu's scheme index, choosing its night or default variant from the saved
            // dark-scheme setting.
            var colorScheme = _gm.ColorSchemes.ColorSchemes_[MenuDefaultColorSchemeIndex];
            var colors = _gm.ProfileService.CommonGameData.Settings.IsDarkColorScheme
                ? colorScheme.NightScheme
                : colorScheme.DefaultScheme;

            var scene = gameObject.scene;
            foreach (var rootObject in scene.GetRootGameObjects())
            {
                // Passing true also reaches inactive objects, so hidden panels are colored before
                // they appear.
                foreach (var setter in rootObject.GetComponentsInChildren<IUiMaterialSetter>(true))
                    setter.SetMaterial(colors);
            }
        }

        private static bool demoWindowShown;
        void Update()
        {
            if (_state == MainMenuStates.Animation || _isModalOpened) return;
            if (_gm.Input.IsDragging || _gm.Input.IsScrolling)
            {
                // Wheel input uses the input service's scroll times ScrollSpeed, and dragging uses
                // the horizontal mouse axis times DragSpeed; a Mouse X of 0.4 gives 0.4 × 5 = 2.
                var scroll = _gm.Input.IsScrolling?_gm.Input.Scroll*ScrollSpeed:UnityEngine.Input.GetAxis("Mouse X")*DragSpeed;
                // Zero movement skips the rail calls entirely.
                if (Mathf.Abs(scroll)<Single.Epsilon) return;
                
                if (_state == MainMenuStates.LevelSelection)
                {
                    foreach (var rail in LevelsRail)
                    {
                        // Both rails get the same amount, so they move in step.
                        rail.Scroll(scroll, true);
                    }
                }
                else if (_state == MainMenuStates.CardsCollection)
                {
                    CardsRail.Scroll(scroll, true);
                }
            }
        }

        private void OnDestroy()
        {
            // Unsubscribing stops the profile event from calling into a destroyed menu.
            _gm.ProfileService.OnUserProfileChanged.RemoveListener(OnUserProfileChanged);
        }
    }
}
