/*
 * Drives the in-level HUD. Init takes the level controller and records the shown and hidden slide
 * positions of the bottom panel and the tutorial button. It then subscribes to level-state and
 * pause-menu events and builds a scrolling strip of entries: one per findable set, one per single
 * findable, plus the collectables panel. Every scroll of the strip switches off the renderers,
 * images and texts of entries outside a visibility rectangle, and points a localized hint at the
 * entry nearest the strip's parent. Update and OnScroll read the game manager and level controller
 * that Init stores, so Init must run first. Hint fade-in and fade-out share two tweeners, so
 * starting one can cancel the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _Project._Scripts.Core;
using _Project._Scripts.Gameplay.Path;
using _Project._Scripts.Utils;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace _Project._Scripts.Gameplay.UI
{
    public class LevelInterface : MonoBehaviour,IUiMaterialSetter
    {
        [SerializeField] private CollectablesUI _collectablesUI;
        
        [SerializeField] private RectTransform _bgRect;
        [SerializeField] private RectTransform _findablesParent;
        [SerializeField] private RectTransform _hintRect;
        [SerializeField] private RectTransform _objectsVisibilityRect;
        
        [SerializeField] private NextLevelButton NextLevelButton;
        [SerializeField] private FindableObjectUi _singleObjectUiPrefab;
        [SerializeField] private SetUi _setUiPrefab;
        [SerializeField] private ModalWindow _pauseMenu;

        [SerializeField] private CardFoundUi _cardFoundUi;
        [SerializeField] private CollectablesFoundUi _collectablesFoundUi;
        
        [SerializeField] private ModalWindow _allObjectsFoundModal;

        [SerializeField] private RectTransform _howToPlayButton;
        [SerializeField] private RectTransform _demoInfoButton;
        [SerializeField] private ModalWindow _tutorialWindow;
        
        [SerializeField] private float _scrollToDuration=0.5f;
        [SerializeField] private float _showHideDuration=0.5f;
        [SerializeField] private float _hintShowHideDuration=0.5f;
        
        public CardFoundUi CardFoundUi => _cardFoundUi;
        public CollectablesFoundUi CollectablesFoundUi => _collectablesFoundUi;
        public ModalWindow AllObjectsFoundModal => _allObjectsFoundModal;
        
        public ModalWindow TutorialModal => _tutorialWindow;

        /// <summary>
        /// The canvas reference pixels per unit divided by the strip's x scale: with 100 pixels per
        /// unit and a scale of 2, this gives 50. _canvas is only assigned in InitUi, so this is
        /// valid only after Init.
        /// </summary>
        public float ContentScale => _canvas.referencePixelsPerUnit/_findablesParent.transform.localScale.x;

        private GameManager _gm;
        private LevelController _levelController;
        private readonly List<SetUi> _setsUi=new List<SetUi>();
        private readonly List<FindableObjectUi> _singleObjectsUi=new List<FindableObjectUi>();
        /// <summary>
        /// Set once in Init. Show and Hide tween the panel between these two positions instead of
        /// reading its current layout.
        /// </summary>
        private Vector2 _hiddenAnchoredPos;
        private Vector2 _shownAnchoredPos;
        private Vector2 _hiddenTutorialButtonAnchoredPos;
        private Vector2 _shownTutorialButtonAnchoredPos;
        private ScrollRect _scrollRect;
        public bool HintActive => _hintRect.gameObject.activeSelf;

        /// <summary>
        /// Kept so ShowHint can cancel a running fade-out and HideHint can cancel a running
        /// fade-in. Update also checks the hide tween to avoid restarting a fade that is already
        /// under way.
        /// </summary>
        private Tweener _showHintTweener;
        private Tweener _hideHintTweener;
        private Canvas _canvas;
        

        /// <summary>
        /// Sorting layer that PrepareContentClone puts clones on, so that they draw with the
        /// interface.
        /// </summary>
        private const string InterfaceSortingLayerName = "Interface";

        private void Update()
        {
            // While a fade-out is still active, taps are ignored. Otherwise a tap or click that
            // lands outside any UI starts hiding the hint.
            if (_hideHintTweener==null || !_hideHintTweener.IsActive())
            {
                if (_gm.Input.MouseDownOrTouchStart && !_levelController.InputManager.IsCursorOverUI())
                {
                    HideHint();
                }
            }

            // Esc opens the menu only during main gameplay while it is closed, and closes it only
            // in the Pause state while it is open. In every other state Esc does nothing.
            if (_gm.Input.EscPressed)
            {
                if (_levelController.CurrentLevelState == LevelController.LevelState.MainGameplay &&
                    !_pauseMenu.IsOpened)
                {
                    _pauseMenu.Open();
                }
                else if (_levelController.CurrentLevelState == LevelController.LevelState.Pause &&
                         _pauseMenu.IsOpened)
                {
                    _pauseMenu.Close();
                }
            }
        }

        /// <summary>
        /// The target is the strip's pivot minus the child's position, both in the scroll rect's
        /// local space. It is not added to the current offset. For example, if the pivot sits at x
        /// -100 and the child at x 200, the strip tweens to x -300. ForceUpdateCanvases runs first
        /// so the layout positions are current.
        /// </summary>
        public void ScrollFindablesTo(RectTransform childRect)
        {
            Canvas.ForceUpdateCanvases();
            Vector2 newAnchoredPos = (Vector2)_scrollRect.transform.InverseTransformPoint(_findablesParent.position) 
                                     - (Vector2)_scrollRect.transform.InverseTransformPoint(childRect.position);

            DOTween.To(() =>
                    _findablesParent.anchoredPosition,
                (x) => _findablesParent.anchoredPosition = x,
                newAnchoredPos, _scrollToDuration);

        }

        /// <summary>
        /// A fade-out in progress is killed and the hint switched off, so the fade-in below can
        /// restart from zero. The term is always updated. If the hint is already fading in or
        /// already visible, only the text changes.
        /// </summary>
        public void ShowHint(string hintTerm)
        {
            if (_hideHintTweener!=null && _hideHintTweener.IsActive())
            {
                _hideHintTweener.Kill();
                _hideHintTweener = null;
                _hintRect.gameObject.SetActive(false);
            }

            SetHintTerm(hintTerm);
            
            if (_showHintTweener!=null && _showHintTweener.IsActive())
            {
                return;
            }

            if (_hintRect.gameObject.activeSelf)
            {
                return;
            }
            
            _hintRect.gameObject.SetActive(true);
            // _hintRect must carry a CanvasGroup. Alpha is forced to 0 so the fade always starts
            // from invisible.
            CanvasGroup cg = _hintRect.GetComponent<CanvasGroup>();
            cg.alpha = 0;
            
            _showHintTweener = DOTween.To(() => cg.alpha,
                x => cg.alpha = x, 1, _hintShowHideDuration);
        }

        private void SetHintTerm(string hintTerm)
        {
            // Sets the term on the first Localize component found under the hint rect.
            _hintRect.GetComponentInChildren<Localize>().SetTerm(hintTerm);
        }

        public void PauseGameClick()
        {
            _pauseMenu.Open();
        }

        public void SetMaterial(ColorSchemeData colorScheme)
        {
            // GetComponentsInChildren also returns this object's own component, so it is excluded.
            // Otherwise this method would call itself without end. Inactive children are included
            // too.
            var childSetMaterialsList = GetComponentsInChildren<IUiMaterialSetter>(true).Except(new[] {this}).ToList();
            for (var i = 0; i < childSetMaterialsList.Count; i++)
            {
                childSetMaterialsList[i].SetMaterial(colorScheme);
            }
        }

        /// <summary>
        /// The immediate path only deactivates the object and leaves alpha and the tweeners
        /// untouched. The animated path kills any fade-in and fades from the current alpha to 0.
        /// The object is deactivated only when that fade completes, so until then it still counts
        /// as active for ShowHint and HintActive.
        /// </summary>
        private void HideHint(bool immediately=false)
        {
            if (immediately)
            {
                _hintRect.gameObject.SetActive(false);
                return;
            }
            if (_showHintTweener!=null && _showHintTweener.IsActive())
            {
                _showHintTweener.Kill();
                _showHintTweener = null;
            }

            CanvasGroup cg = _hintRect.GetComponent<CanvasGroup>();
            _hideHintTweener = DOTween.To(() => cg.alpha,
                    x => cg.alpha = x, 0, _hintShowHideDuration)
                .OnComplete((() => { _hintRect.gameObject.SetActive(false); }));
        }

        /// <summary>
        /// _levelController must be assigned before InitUi, which reads its findable lists,
        /// collectables and colour scheme index.
        /// </summary>
        public void Init(LevelController levelController)
        {
            _gm = GameManager.Instance;
            _scrollRect = GetComponentInChildren<ScrollRect>();
            _hiddenAnchoredPos = _bgRect.anchoredPosition;
            // The panel is shown by raising it by its own height. For example, hidden y -200 with
            // height 200 gives shown y 0.
            _shownAnchoredPos = new Vector2(_hiddenAnchoredPos.x,
                _hiddenAnchoredPos.y + _bgRect.rect.height);

            if (_gm.IsDemo)
            {
                // In demo builds the demo info button replaces the how-to-play button for all
                // later slides and interactable toggling.
                _howToPlayButton = _demoInfoButton;
            }
            _hiddenTutorialButtonAnchoredPos = _howToPlayButton.anchoredPosition;
            // Unlike the panel, the tutorial button moves down by its own height when shown.
            _shownTutorialButtonAnchoredPos = new Vector2(_hiddenTutorialButtonAnchoredPos.x, 
                _hiddenTutorialButtonAnchoredPos.y - _howToPlayButton.rect.height);
           
            _levelController = levelController;
            _levelController.OnLevelStateChange.AddListener(OnLevelStateChange);
            // The pause menu's open and close events drive level pausing, whether the menu was
            // opened by Esc or by PauseGameClick.
            _pauseMenu.OnOpen.AddListener(() =>
            {
                _levelController.Pause();
            });
            _pauseMenu.OnClose.AddListener(() =>
            {
                _levelController.Pause(false);
            });
            
            
            InitUi();
        }

        /// <summary>
        /// Sets are created first, then single findables, so the strip lists them in that order.
        /// Entries are indexed by their creation order.
        /// </summary>
        private void InitUi()
        {
            _canvas = GetComponent<Canvas>();
            InitSets(_levelController.FindableSets);
            InitSingleObjects(_levelController.FindableObjectsNoSet);
            InitCollectables(_levelController.CollectableObjects);
            HideHint(true);
            
            // OnScroll is called once with a dummy value because it ignores its argument. This
            // applies visibility and picks the initial hint before any scrolling happens.
            _scrollRect.onValueChanged.AddListener(OnScroll);
            OnScroll(Vector2.zero);
            
            // Both margin children must exist under the strip, because Find returns null
            // otherwise. They are moved around the freshly created entries after instantiation.
            _findablesParent.transform.Find("margin_left").SetAsFirstSibling();
            _findablesParent.transform.Find("margin_right").SetAsLastSibling();
            
            // The colour scheme pair is picked by the level's index, and its default scheme is
            // pushed to every child material setter.
            ColorSchemePair scheme = _gm.ColorSchemes.ColorSchemes_[_levelController.ColorSchemeIndex];

            SetMaterial(scheme.DefaultScheme);
            
            NextLevelButton.Init();
        }

        private void OnScroll(Vector2 scrollPosition)
        {
            int childCount = _findablesParent.transform.childCount;
            RectTransform nearestChildRect=null;
            float minDistance = float.MaxValue;
            
            // Scrolling or dragging over UI brings the hint up with an empty term. The
            // nearest-entry lookup below replaces that term within this same call.
            if (_levelController.InputManager.IsCursorOverUI() && !_hintRect.gameObject.activeSelf)
            {
                if (_gm.Input.IsScrolling || _gm.Input.IsDragging)
                {
                    ShowHint("");
                }
            }
            
            // Every child is handled, including the margins. Each one's graphics are toggled by
            // overlap, and the nearest child to the strip parent's position is tracked.
            for (int i = 0; i < childCount; i++)
            {
                Transform child = _findablesParent.transform.GetChild(i);
                RectTransform childRect = child.GetComponent<RectTransform>();
                bool isObjectVisible = IsRectOverlaps(childRect, _objectsVisibilityRect);
                
                Renderer[] renderers = child.GetComponentsInChildren<Renderer>();
                for (int j = 0; j < renderers.Length; j++)
                {
                    renderers[j].enabled = isObjectVisible;
                }
                Image[] images = child.GetComponentsInChildren<Image>();
                for (int j = 0; j < images.Length; j++)
                {
                    images[j].enabled = isObjectVisible;
                }
                Text[] texts = child.GetComponentsInChildren<Text>();
                for (int j = 0; j < texts.Length; j++)
                {
                    texts[j].enabled = isObjectVisible;
                }

                float distance = Vector2.Distance(_findablesParent.parent.position, childRect.position);
                if (distance < minDistance)
                {
                    nearestChildRect = childRect;
                    minDistance = distance;
                }
            }

            // Only happens when the strip has no children.
            if (nearestChildRect == null)
            {
                return;
            }

            // For a set, the content nearest the strip parent is chosen. Its index is used to look
            // up Set.FindableObjects, so the content list must follow that order.
            SetUi setUi = nearestChildRect.GetComponent<SetUi>();
            if (setUi != null)
            {
                int objectIndex=0;
                List<RectTransform> contents = setUi.GetAllContentTransforms();
                float minChildDistance=float.MaxValue;
                for (int i = 0; i < contents.Count; i++)
                {
                    float distance = Vector2.Distance(_findablesParent.parent.position, contents[i].transform.position);
                    if (distance < minChildDistance)
                    {
                        objectIndex = i;
                        minChildDistance = distance;
                    }
                }
                SetHintTerm(setUi.Set.FindableObjects[objectIndex].HintMessage);
                return;
            }
            // A nearest child that is neither a set nor a single findable, such as a margin,
            // leaves the hint term unchanged.
            FindableObjectUi findableObjectUi = nearestChildRect.GetComponent<FindableObjectUi>();
            if (findableObjectUi == null)
            {
                return;
            }
            SetHintTerm(findableObjectUi.GetFindableHintTerm());

        }

        private bool IsRectOverlaps(RectTransform rt1, RectTransform rt2)
        {
            Vector3[] corners= new Vector3[4];
            rt1.GetWorldCorners(corners);
            // World corner 0 is bottom-left and corner 2 is top-right. The rects are therefore
            // axis-aligned and ignore any rotation.
            Rect rect1 = new Rect(corners[0].x, corners[0].y, corners[2].x - corners[0].x, corners[2].y - corners[0].y);
            rt2.GetWorldCorners(corners);
            Rect rect2 = new Rect(corners[0].x, corners[0].y, corners[2].x - corners[0].x, corners[2].y - corners[0].y);
            return rect1.Overlaps(rect2);
        }

        /// <summary>
        /// A null list adds nothing. Each set gets its own entry under the strip and is kept for
        /// the lookups in the public methods below.
        /// </summary>
        private void InitSets(List<FindableSet> sets)
        {
            if (sets==null)
            {
                return;
            }
            foreach (FindableSet set in sets)
            {
                SetUi setUi = Instantiate(_setUiPrefab, _findablesParent);
                setUi.Init(set, this);
                _setsUi.Add(setUi);
            }
        }

        private void InitSingleObjects(List<FindableObject> findableObjects)
        {
            if (findableObjects==null)
            {
                return;
            }
            foreach (FindableObject findable in findableObjects)
            {
                FindableObjectUi findableObjectUi = Instantiate(_singleObjectUiPrefab, _findablesParent);
                findableObjectUi.Init(findable, this);
                _singleObjectsUi.Add(findableObjectUi);
            }
        }

        /// <summary>
        /// With no collectables the collectables panel is switched off. Otherwise it is initialised
        /// and moved to the end of its parent's children.
        /// </summary>
        private void InitCollectables(List<CollectableObject> collectables)
        {
            if (collectables.Count == 0)
            {
                _collectablesUI.gameObject.SetActive(false);
                return;
            }
            _collectablesUI.Init(collectables, this);
            _collectablesUI.transform.SetAsLastSibling();
        }

        /// <summary>
        /// Builds a display-only copy of a gameplay object with no parent. Path and waypoint
        /// followers are removed, and an obstacle is set non-blocking before being destroyed. Every
        /// sprite renderer, including inactive ones, is moved to the interface layer and ignores
        /// sprite masks, and any sorting group is reset to order 0. A non-empty animation state is
        /// played on the first Animator found. Finally, a FindableObject's ExecuteInUi event is
        /// invoked.
        /// </summary>
        public static GameObject PrepareContentClone(GameObject content, string animation="")
        {
            var clone = Instantiate(content, null);
            Destroy(clone.gameObject.GetComponent<PathFollower>());
            Destroy(clone.gameObject.GetComponent<WaypointsFollower>());
            var obstacle = clone.GetComponent<PathObstacle>();
            if (obstacle != null)
            {
                obstacle.SetBlockingState(false);
                Destroy(obstacle);
            }

            clone.GetComponentsInChildren<SpriteRenderer>(true).ToList().ForEach((r) =>
            {
                r.sortingLayerName = InterfaceSortingLayerName;
                r.maskInteraction=SpriteMaskInteraction.None;
            });
            var sortingGroup = clone.GetComponent<SortingGroup>();
            if (sortingGroup != null)
            {
                sortingGroup.sortingLayerName = InterfaceSortingLayerName;
                sortingGroup.sortingOrder = 0;
            }

            if (!String.IsNullOrEmpty(animation))
            {
                clone.GetComponentInChildren<Animator>().Play(animation);
            }

            clone.GetComponent<FindableObject>()?.ExecuteInUi.Invoke();
            
            return clone;
        }

        /// <summary>
        /// Every state other than main gameplay, including Pause, slides the HUD away.
        /// </summary>
        private void OnLevelStateChange(LevelController.LevelState levelState)
        {
            if (levelState == LevelController.LevelState.MainGameplay)
            {
                Show();
                return;
            }
            Hide();
        }

        private void Show()
        {
            // The panel snaps to its hidden position before sliding, so Show always animates up
            // from hidden.
            _bgRect.anchoredPosition = _hiddenAnchoredPos;
            DOTween.To(() => _bgRect.anchoredPosition,
                (x) => _bgRect.anchoredPosition = x,
                _shownAnchoredPos, _showHideDuration);
            
            DOTween.To(() => _howToPlayButton.anchoredPosition,
                    (x) => _howToPlayButton.anchoredPosition = x,
                    _shownTutorialButtonAnchoredPos, _showHideDuration)
                .OnComplete(() =>
                {
                    // The tutorial button becomes clickable only after it finishes sliding in.
                    // Hide disables it at once.
                    _howToPlayButton.GetComponentInChildren<Button>().interactable = true;
                });
        }

        private void Hide()
        {
            _howToPlayButton.GetComponentInChildren<Button>().interactable = false;
            DOTween.To(() => _bgRect.anchoredPosition,
                (x) => _bgRect.anchoredPosition = x,
                _hiddenAnchoredPos, _showHideDuration);

            DOTween.To(() => _howToPlayButton.anchoredPosition,
                (x) => _howToPlayButton.anchoredPosition = x,
                _hiddenTutorialButtonAnchoredPos, _showHideDuration);
            
            HideHint();
        }

        /// <summary>
        /// Only single findables are searched, and the first one not found in creation order wins.
        /// Nothing happens when all are found.
        /// </summary>
        public void ScrollToFirstActiveFindable()
        {
            var uiObject = _singleObjectsUi.Find((FindableObjectUi ui) => !ui.IsFindableFound);
            if (uiObject == null)
            {
                return;
            }
            ScrollFindablesTo(uiObject.ContentTransform);
        }

        public void SimulateClickOnFirstActiveFindable()
        {
            // Sets take priority: the first incomplete set has its first unfound object clicked by
            // index. Single findables are used only when no set is incomplete.
            var uiSet = _setsUi.Find((SetUi s) => !s.Set.IsComplete);
            if (uiSet!=null)
            {
                FindableObject findable = uiSet.Set.FindableObjects.Find(f => !f.IsFound);
                if (findable == null)
                {
                    return;
                }
                int findableIndex = uiSet.Set.FindableObjects.IndexOf(findable);
                uiSet.SimulateFindableClick(findableIndex);
                return;
            }

            var singleObj = _singleObjectsUi.Find(ui => !ui.IsFindableFound);
            if (singleObj == null)
            {
                return;
            }

            // Called with a null event argument.
            singleObj.OnPointerClick(null);
        }

        public void ScrollToFirstSetFindable()
        {
            // Scrolls to the first unfound object of the first incomplete set.
            var uiSet = _setsUi.Find((SetUi ui) => !ui.Set.IsComplete);
            var findableIndex = uiSet.Set.FindableObjects.FindIndex(f => !f.IsFound);
            ScrollFindablesTo(uiSet.GetContentTransformByFindableIndex(findableIndex));
        }
    }
}
