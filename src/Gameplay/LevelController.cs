/*
 * Runs one hidden-object level scene. On Awake it gathers the scene's findables, collectables and
 * sets, wires their found events, and starts a startup coroutine that applies the color scheme,
 * plays an optional opening dialog and then enters main gameplay. One LevelState value gates play,
 * and each change is broadcast through OnLevelStateChange, whose handler here enables input and
 * camera only in MainGameplay. Found events update and save the profile's level progress, unlock
 * achievements, play a marker over the found object and can queue the all-found modal, while
 * cutscenes and found panels hold AnimationLock as they run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using _Project._Scripts._Animation;
using _Project._Scripts.Core;
using _Project._Scripts.Gameplay.ActivationResults;
using _Project._Scripts.Gameplay.Tutorial;
using _Project._Scripts.Gameplay.UI;
using _Project._Scripts.Gameplay.UI.Dialog;
using _Project._Scripts.Utils;
using DG.Tweening;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;
using UnityEngine.UI;

namespace _Project._Scripts.Gameplay
{
    public class LevelController : MonoBehaviour, ILocalizationParamsManager
    {
        [SerializeField] private Camera _gameCamera;
        [SerializeField] private CameraControlsModule _cameraControls;
        [SerializeField] private InputManagerModule _inputManager;
        [SerializeField] private LevelInterface _interface;
        [SerializeField] private DialogController _dialogController;

        [SerializeField] public string CollectablesHintTerm;

        /// <summary>
        /// Evaluated after every findable or set found event; once it passes, the level is marked
        /// completed in the saved progress.
        /// </summary>
        public LevelCompletionRequirements CompletionRequirements;
        public List<CollectableObject> CollectableObjects { get; private set; } = new List<CollectableObject>();

        /// <summary>
        /// Seconds the card and all-collectables panels stay up before a pointer release can close
        /// them.
        /// </summary>
        public float CardAnimationLockTime = 1.5f;
        public Animator ObjectFoundAnimator;
        public Animator CollectableObjectFoundAnimator;
        public ParticleSystem EmptyClickParticles;
        
        /// <summary>
        /// Seconds to wait, after gameplay has resumed, between the last findable being found and
        /// the all-found modal opening.
        /// </summary>
        public float AllFoundModalDelay = 2f;

        public DialogSO StartDialogData;

        public AudioSource ObjectFoundAudio;
        public TutorialController Tutorial;
        /// <summary>
        /// Index into the GameManager's color scheme list, used both for the scene materials and
        /// for the loading screen color.
        /// </summary>
        public int ColorSchemeIndex;

        private GameManager _gm;

        /// <summary>
        /// Unity's built-in UI layer; animators on it are left out of the animator settings applied
        /// at startup.
        /// </summary>
        private const int UiLayer = 5;

        public Camera GameCamera => _gameCamera;
        public InputManagerModule InputManager => _inputManager;

        /// <summary>
        /// Findables whose FindableSet is null; stays null if every findable in the scene belongs
        /// to a set.
        /// </summary>
        public List<FindableObject> FindableObjectsNoSet { get; private set; }
        public List<FindableObject> AllFindableObjects { get; private set; }
        /// <summary>
        /// Built from the grouping of findables, so it holds only sets that own at least one
        /// findable in the scene.
        /// </summary>
        public List<FindableSet> FindableSets { get; private set; }

        public enum LevelState
        {
            MainGameplay,
            MiniGame,
            AnimationLock,
            Dialog,
            Pause,
            Initialization,
        }

        private LevelState _currentLevelState = LevelState.Initialization;

        /// <summary>
        /// Assigning the current value does nothing, so OnLevelStateChange fires only on real
        /// changes and listeners never see repeats.
        /// </summary>
        public LevelState CurrentLevelState
        {
            get => _currentLevelState;
            private set
            {
                if (_currentLevelState == value)
                    return;

                _currentLevelState = value;
                OnLevelStateChange.Invoke(_currentLevelState);
            }
        }

        public readonly LevelStateEvent OnLevelStateChange = new LevelStateEvent();

        /// <summary>
        /// The running cutscene coroutine, kept so a new cutscene request can stop it; cleared when
        /// the coroutine ends.
        /// </summary>
        private Coroutine _cutsceneCoroutine;
        public void PlayCutscene(PlayableDirector animationDirector)
        {
            PlayCutscene(animationDirector, 0, false);
        }

        /// <summary>
        /// With skipPlay the timeline is pushed to its end within this same call; otherwise it
        /// plays over time inside CutsceneCoroutine after animationDelay seconds.
        /// </summary>
        public void PlayCutscene(PlayableDirector animationDirector, float animationDelay, bool skipPlay)
        {
            if (_cutsceneCoroutine != null)
            {
                StopCoroutine(_cutsceneCoroutine);
                _cutsceneCoroutine = null;
                // The stopped coroutine can no longer restore MainGameplay, so a skip does it
                // here; a non-skipped replacement keeps AnimationLock and restores it when it
                // finishes.
                if (skipPlay) CurrentLevelState = LevelState.MainGameplay;
            }
            
            if (skipPlay) {
                animationDirector.Play();
                // Each Evaluate(1) advances the graph by one second, so a 4.5 second timeline ends
                // after five passes without yielding a frame.
                while (!animationDirector.playableGraph.IsDone()) {
                    animationDirector.playableGraph.Evaluate(1);
                }
            }
            else _cutsceneCoroutine = StartCoroutine(CutsceneCoroutine(animationDirector, animationDelay));
        }

        public void Pause(bool isPause = true)
        {
            CurrentLevelState = isPause ? LevelState.Pause : LevelState.MainGameplay;
        }

        private IEnumerator CutsceneCoroutine(PlayableDirector animationDirector, float animationDelay)
        {
            // Input and camera stay locked through the delay and the whole playback.
            CurrentLevelState = LevelState.AnimationLock;
            
            if (animationDelay > 0f)
                yield return new WaitForSeconds(animationDelay);

            animationDirector.Play();
            var duration = animationDirector.duration;

            // Counts the director's duration down with scaled frame time rather than polling the
            // director, so a changed Time.timeScale shortens or lengthens the lock too.
            while (duration > 0)
            {
                duration -= Time.deltaTime;
                yield return null;
            }

            CurrentLevelState = LevelState.MainGameplay;
            _cutsceneCoroutine = null;
        }

        /// <summary>
        /// The level achievement check runs before the panel coroutine, which then records the card
        /// in the profile.
        /// </summary>
        public void OnCardFound(CardData cardData)
        {
            AllLevelObjectsFoundAchCheck();
            StartCoroutine(CardFoundAnimationCoroutine(cardData));
        }

        private IEnumerator CardFoundAnimationCoroutine(CardData cardData)
        {
            CurrentLevelState = LevelState.AnimationLock;

            // The card is stored by its image asset name, then the all-cards achievement is
            // checked and the profile saved before any UI shows.
            _gm.ProfileService.CurrentProfile.CollectedCards.Add(cardData.CardImage.name);
            _gm.ProfileService.AllCardsFoundAchCheck();
            _gm.ProfileService.SaveCurrentProfile();
            
            _interface.CardFoundUi.SetCard(cardData);
            _interface.CardFoundUi.gameObject.SetActive(true);
            yield return new WaitForSeconds(CardAnimationLockTime);

            // After the minimum lock time, the panel stays until the next pointer release or touch
            // end.
            while (true)
            {
                if (_gm.Input.MouseUpOrTouchEnd)
                    break;

                yield return null;
            }

            // Waits one more frame with input still disabled before hiding the panel, so the
            // closing release is over before gameplay input resumes.
            yield return null;
            _interface.CardFoundUi.gameObject.SetActive(false);
            CurrentLevelState = LevelState.MainGameplay;
        }

        /// <summary>
        /// Same flow as the card panel, for the all-collectables panel, with no profile writes.
        /// </summary>
        private IEnumerator AllCollectablesFoundAnimationCoroutine()
        {
            CurrentLevelState = LevelState.AnimationLock;
            
            _interface.CollectablesFoundUi.gameObject.SetActive(true);
            yield return new WaitForSeconds(CardAnimationLockTime);

            while (true)
            {
                if (_gm.Input.MouseUpOrTouchEnd)
                    break;

                yield return null;
            }

            yield return null;
            _interface.CollectablesFoundUi.gameObject.SetActive(false);
            CurrentLevelState = LevelState.MainGameplay;
        }

        /// <summary>
        /// Unlocks the global collectables achievement once every level's saved collectables count
        /// reaches the count in the levels data; list index 2 is read as level 3. An empty levels
        /// list leaves found true and unlocks it.
        /// </summary>
        private void AllCollectablesFoundAchCheck()
        {
            if (_gm.ProfileService.IsAchievementUnlocked("ach_all_collectables"))
                return;

            var ld = _gm.LevelsData.LevelsData;
            var found = true;
            for (int i = 0; i < ld.Count; i++)
            {
                var levelNumber = i + 1;
                var data = ld[i];

                if (_gm.ProfileService.GetLevelProgress(levelNumber).FoundCollectablesCount < data.CollectablesCount)
                {
                    found = false;
                    break;
                }
            }
            
            if (found)
                _gm.ProfileService.UnlockAchievement("ach_all_collectables");
        }

        private void AllLevelObjectsFoundAchCheck()
        {
            // The key is per level, built from the current level number. It needs every findable
            // and every collectable found; an empty list counts as all found.
            var key = $"ach_all_l{_gm.SceneService.CurrentLevelNumber}";
            if (_gm.ProfileService.IsAchievementUnlocked(key))
                return;

            if (AllFindableObjects.All(f => f.IsFound) &&
                CollectableObjects.All(c => c.IsFound))
            {
                _gm.ProfileService.UnlockAchievement(key);
            }
        }

        /// <summary>
        /// Init must run first so the object lists and found subscriptions exist before the modules
        /// receive this controller and before startup begins.
        /// </summary>
        private void Awake()
        {
            Init();

            _cameraControls.Init(this);
            _inputManager.Init(this);
            _interface.Init(this);

            OnLevelStateChange.AddListener(OnLevelStateChanged);
            StartCoroutine(LevelStartup());
        }

        private IEnumerator LevelStartup()
        {
            // Sound effects stay muted through initialization and the opening dialog, and are
            // unmuted just before the final fade.
            AnimatorEvents.MuteAnimationSfx = true;
            GameManager.Instance.SoundService.MuteSfx();
            CurrentLevelState = LevelState.Initialization;
            SetSceneColorScheme();
            // Yielding a frame lets other scene objects finish their Start before the animator
            // settings below are applied.
            yield return null;
            
            // Animators passing BaseCheck get the settings from UnityAnimatorSettingsSet;
            // ScriptableAnimators are filtered by BaseCheck alone.
            AnimatorSoftCuller.SetToAll<Animator>(
                UnityAnimatorSettingsSet, 
                gameObject,
                32);
            AnimatorCuller.SetToAll<ScriptableAnimator>(BaseCheck);
            
            yield return null;

            // Dialog state keeps input off during the opening dialog; the music loop is handed to
            // the dialog as a callback instead of starting here.
            if (StartDialogData)
            {
                CurrentLevelState = LevelState.Dialog;
                yield return _dialogController.PlayDialog(StartDialogData, StartMusicLoop);   
            }
            else
            {
                StartMusicLoop();
            }
            
            GameManager.Instance.SoundService.UnMuteSfx();
            // Gameplay begins only after the dialog controller's fade out has finished.
            yield return _dialogController.FadeOut();
            CurrentLevelState = LevelState.MainGameplay;
            AnimatorEvents.MuteAnimationSfx = false;

            // The loading screen always gets the default scheme of this level's entry, even when
            // the night scheme is active in the scene.
            var cs = _gm.ColorSchemes.ColorSchemes_[ColorSchemeIndex];
            _gm.SetLoadingScreenColor(cs.DefaultScheme);
            
            yield return new WaitForSeconds(0.5f);
            _interface.SimulateClickOnFirstActiveFindable();

            if (Tutorial != null && _gm.IsBfg)
                Tutorial.Activate(this);
        }

        private void StartMusicLoop()
        {
            // Plays the AudioSource on this same GameObject.
            GetComponent<AudioSource>().Play();
        }

        private void Init()
        {
            _gm = GameManager.Instance;

            // Each active FindableSet is initialized before findables are grouped by set.
            FindObjectsOfType<FindableSet>().ToList().ForEach(set => { set.Init(); });

            AllFindableObjects = new List<FindableObject>();
            // Searches from each root object with includeInactive true, so disabled findables and
            // collectables are registered too, unlike the active-only set search above.
            foreach (var go in gameObject.scene.GetRootGameObjects())
            {
                AllFindableObjects.AddRange(go.GetComponentsInChildren<FindableObject>(true));
                CollectableObjects.AddRange(go.GetComponentsInChildren<CollectableObject>(true));
            }

            // Sorting on Key != null descending puts real sets first and the null group last;
            // objects in sets A and B plus three loose ones give groups A, B, then the three loose
            // objects.
            var groupedSets = AllFindableObjects
                .GroupBy(f => f.FindableSet)
                .OrderByDescending(s => s.Key != null);
            var findableSets = new List<FindableSet>();
            foreach (var set in groupedSets)
            {
                if (set.Key == null)
                {
                    FindableObjectsNoSet = set.ToList();
                    continue;
                }
                
                findableSets.Add(set.Key);
            }

            FindableSets = findableSets;

            // Each found event is routed to this controller; the handlers ignore events raised
            // while the state is still Initialization.
            CollectableObjects.ForEach(c => { c.OnObjectFound.AddListener(OnCollectableFound);});
            AllFindableObjects.ForEach(obj => { obj.OnFindableFound.AddListener(OnFindableFound); });
            FindableSets.ForEach(set => { set.OnSetCompleted.AddListener(OnSetFound); });

            // Closing the all-found modal resumes play after ScheduleAllFoundModal paused it; the
            // tutorial modal locks play while open.
            _interface.AllObjectsFoundModal.OnClose.AddListener(() => { CurrentLevelState = LevelState.MainGameplay; });
            _interface.TutorialModal.OnOpen.AddListener(() => { CurrentLevelState = LevelState.AnimationLock; });
            _interface.TutorialModal.OnClose.AddListener(() => { CurrentLevelState = LevelState.MainGameplay; });
        }

        /// <summary>
        /// Progress is saved first, then achievements and the panel if this was the last
        /// collectable, and last the marker animation over the object.
        /// </summary>
        private void OnCollectableFound(CollectableObject collectable)
        {
            if (CurrentLevelState == LevelState.Initialization)
                return;

            UpdateCollectablesProgress();
            if (CollectableObjects.All(c => c.IsFound))
            {
                AllLevelObjectsFoundAchCheck();
                AllCollectablesFoundAchCheck();
                StartCoroutine(AllCollectablesFoundAnimationCoroutine());
            }

            ObjectFoundAnimation(collectable.FoundAnimationTarget, true);
        }

        private void OnFindableFound(FindableObject findableObject)
        {
            if (CurrentLevelState == LevelState.Initialization)
                return;

            UpdateFindablesProgress();
            ObjectFoundAnimation(findableObject.FoundAnimationTarget);

            // When this find completes the scene's findables, the per-level achievement is checked
            // and the all-found modal is queued.
            if (AllFindableObjects.TrueForAll(f => f.IsFound))
            {
                AllLevelObjectsFoundAchCheck();
                StartCoroutine(ScheduleAllFoundModal());
            }
        }

        /// <summary>
        /// A completed set may satisfy CompletionRequirements, so progress and completion are
        /// re-evaluated.
        /// </summary>
        private void OnSetFound()
        {
            if (CurrentLevelState == LevelState.Initialization)
                return;

            UpdateFindablesProgress();
        }
        
        /// <summary>
        /// Cheat keys change Time.timeScale in steps of 0.5 with a floor of 1 on the way down: from
        /// 1, plus gives 1.5, while minus gives 0.5, which is reset to 1.
        /// </summary>
        private void Update()
        {
            if (!_gm.Config.CheatsEnabled)
                return;
            
            if (_gm.Input.PlusPressed)
                Time.timeScale += 0.5f;

            if (_gm.Input.MinusPressed)
            {
                Time.timeScale -= 0.5f;

                if (Time.timeScale < 1f)
                    Time.timeScale = 1f;
            }
        }

        private IEnumerator ScheduleAllFoundModal()
        {
            // Skips one frame, then waits until the level is back in MainGameplay, so panels or
            // cutscenes still running hold the modal back.
            yield return null;

            while (CurrentLevelState != LevelState.MainGameplay)
                yield return null;

            yield return new WaitForSeconds(AllFoundModalDelay);

            // Pause disables input and camera while the modal is open; its OnClose handler from
            // Init returns to MainGameplay.
            CurrentLevelState = LevelState.Pause;
            _interface.AllObjectsFoundModal.Open();

            // While collectables are still missing, the translation of the term
            // all-objects-found-collectables-left is appended to the modal's first text component.
            if (CollectableObjects.Count(c => !c.IsFound) > 0)
            {
                var lastLine = "all-objects-found-collectables-left";
                var modalText = _interface.AllObjectsFoundModal.GetComponentInChildren<TextMeshProUGUI>();
                modalText.text += " " + LocalizationManager.GetTranslation(lastLine);
            }
        }

        /// <summary>
        /// FoundObjectsCount counts every found findable, in sets or not. This method sets
        /// IsCompleted true but never false, and repeats the per-level unlock on each later find
        /// once the requirements pass.
        /// </summary>
        private void UpdateFindablesProgress()
        {
            var progress = _gm.ProfileService.GetLevelProgress(_gm.SceneService.CurrentLevelNumber);
            progress.FoundObjectsCount = AllFindableObjects.Count(c => c.IsFound);

            if (CompletionRequirements.Check(this))
            {
                progress.IsCompleted = true;
                _gm.ProfileService
                    .UnlockAchievement($"ach_l{_gm.SceneService.CurrentLevelNumber}");
            }

            _gm.ProfileService.SaveCurrentProfile();
        }

        private void UpdateCollectablesProgress()
        {
            var progress = _gm.ProfileService.GetLevelProgress(_gm.SceneService.CurrentLevelNumber);
            progress.FoundCollectablesCount = CollectableObjects.Count(c => c.IsFound);
            _gm.ProfileService.SaveCurrentProfile();
        }

        /// <summary>
        /// The marker coroutine currently playing; replaced on every find.
        /// </summary>
        private Coroutine _foundAnimationCoroutine;
        
        private void ObjectFoundAnimation(GameObject go, bool isCollectable = false)
        {
            // A stopped coroutine cannot hide its animator, so both markers are hidden before the
            // new one starts.
            if (_foundAnimationCoroutine != null)
            {
                StopCoroutine(_foundAnimationCoroutine);
                ObjectFoundAnimator.gameObject.SetActive(false);
                CollectableObjectFoundAnimator.gameObject.SetActive(false);
            }
            
            ObjectFoundAudio.Play();

            _foundAnimationCoroutine = StartCoroutine(
                isCollectable ? 
                    CollectableObjectFoundAnimationCoroutine(go) :
                    ObjectFoundAnimationCoroutine(go)
            );
            
        }

        /// <summary>
        /// Rebind and Update(0) restart the animator from its first frame each time it is shown;
        /// for 2 seconds of scaled time it follows the target's position in case the object moves.
        /// </summary>
        private IEnumerator ObjectFoundAnimationCoroutine(GameObject targetObject)
        {
            ObjectFoundAnimator.transform.position = targetObject.transform.position;
            ObjectFoundAnimator.gameObject.SetActive(true);
            ObjectFoundAnimator.Rebind();
            ObjectFoundAnimator.Update(0);

            var animationTime = 2f;
            while (animationTime > 0)
            {
                animationTime -= Time.deltaTime;
                ObjectFoundAnimator.transform.position = targetObject.transform.position;
                yield return null;
            }

            ObjectFoundAnimator.gameObject.SetActive(false);
        }

        /// <summary>
        /// Collectable variant of the same 2 second marker, using the collectable animator.
        /// </summary>
        private IEnumerator CollectableObjectFoundAnimationCoroutine(GameObject targetObject)
        {
            CollectableObjectFoundAnimator.transform.position = targetObject.transform.position;
            CollectableObjectFoundAnimator.gameObject.SetActive(true);
            CollectableObjectFoundAnimator.Rebind();
            CollectableObjectFoundAnimator.Update(0);

            var animationTime = 2f;
            while (animationTime > 0)
            {
                animationTime -= Time.deltaTime;
                CollectableObjectFoundAnimator.transform.position = targetObject.transform.position;
                yield return null;
            }

            CollectableObjectFoundAnimator.gameObject.SetActive(false);
        }

        /// <summary>
        /// MiniGame has no case, so entering it leaves input and camera as they were.
        /// </summary>
        private void OnLevelStateChanged(LevelState newState)
        {
            switch (newState)
            {
                case LevelState.MainGameplay:
                    _inputManager.enabled = true;
                    _cameraControls.enabled = true;
                    break;
                case LevelState.AnimationLock:
                case LevelState.Dialog:
                case LevelState.Pause:
                case LevelState.Initialization:
                    _inputManager.enabled = false;
                    _cameraControls.enabled = false;
                    break;
            }
        }

        /// <summary>
        /// Objects with this tag keep their materials when the color scheme is applied.
        /// </summary>
        private const string SkipSetMaterialTag = "skip-set-material";

        /// <summary>
        /// Picks the night or default variant of this level's scheme from the dark-scheme setting,
        /// then recolors the camera, the UI material setters under this controller and under the
        /// GameManager, and every sprite and particle renderer in loaded scenes.
        /// </summary>
        public void SetSceneColorScheme()
        {
            var cs = _gm.ColorSchemes.ColorSchemes_[ColorSchemeIndex];
            var colorData = _gm.ProfileService.CommonGameData.Settings.IsDarkColorScheme
                ? cs.NightScheme
                : cs.DefaultScheme;

            _gameCamera.backgroundColor = colorData.CameraBgColor;

            foreach (var setter in GetComponentsInChildren<IUiMaterialSetter>())
                setter.SetMaterial(colorData);
            foreach (var setter in _gm.gameObject.GetComponentsInChildren<IUiMaterialSetter>())
                setter.SetMaterial(colorData);
            
            // FindObjectsOfTypeAll also returns inactive objects and assets; objects whose scene
            // has no name, such as prefab assets, are skipped.
            var objects = Resources.FindObjectsOfTypeAll(typeof(GameObject)) as GameObject[];
            foreach (var obj in objects)
            {
                if (obj.scene.name == null) continue;
                if (obj.CompareTag(SkipSetMaterialTag)) continue;
                
                var spr = obj.GetComponent<SpriteRenderer>();
                if (spr)
                {
                    // Objects tagged with the scheme's alternative color tag get Material2, all
                    // others Material.
                    spr.material =
                        obj.CompareTag(ColorSchemesSO.AlternativeColorTag)
                            ? colorData.Material2
                            : colorData.Material;
                }
                
                var ps = obj.GetComponent<ParticleSystem>();
                if (ps)
                {
                    var psData = ps.GetComponent<ParticlePropertyBlockSerialyser>();
                    var psRenderer = ps.GetComponent<ParticleSystemRenderer>();
                    
                    // Records the renderer's original main texture once, before the scheme
                    // material replaces it; later calls find the component and skip this.
                    if (psData == null)
                    {
                        var serializer = ps.gameObject.AddComponent<ParticlePropertyBlockSerialyser>();
                        serializer.SetMainTexture(psRenderer.sharedMaterial.mainTexture);
                    }

                    psRenderer.sharedMaterial = obj.CompareTag(ColorSchemesSO.AlternativeColorTag)
                        ? colorData.Material2
                        : colorData.Material;
                }
            }
        }

        /// <summary>
        /// Registers once as an I2 localization parameter source and relocalizes everything, so
        /// texts using its parameters are refreshed.
        /// </summary>
        public void OnEnable()
        {
            if (!LocalizationManager.ParamManagers.Contains(this))
            {
                LocalizationManager.ParamManagers.Add(this);
                LocalizationManager.LocalizeAll();
            }
        }

        /// <summary>
        /// Unloads audio data for the clip of every active AudioSource found, not only those under
        /// this controller.
        /// </summary>
        public void OnDisable()
        {
            LocalizationManager.ParamManagers.Remove(this);
            var audioSources = FindObjectsOfType<AudioSource>();
            foreach (var audioSource in audioSources)
            {
                if (audioSource.clip)
                    audioSource.clip.UnloadAudioData();
            }
        }
        
        /// <summary>
        /// MinFindablesLeft is the minimum minus the found count and can go negative: with
        /// MinObjectsCount 10 and 12 found it returns -2. Unknown parameter names return null.
        /// </summary>
        public virtual string GetParameterValue( string param )
        {
            switch (param) {
                case "CollectablesLeft":
                    return CollectableObjects.Count(c => !c.IsFound).ToString();
                case "MinFindablesLeft":
                    return (CompletionRequirements.MinObjectsCount - AllFindableObjects.Count(f => f.IsFound)).ToString();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Animators passing BaseCheck keep their controller state when disabled and animate even
        /// when off screen; the BaseCheck result is returned.
        /// </summary>
        private bool UnityAnimatorSettingsSet(Animator animator)
        {
            var isBaseCheck = BaseCheck(animator);
            if (isBaseCheck)
            {
                animator.keepAnimatorControllerStateOnDisable = true;
                animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
            }
            return isBaseCheck;
        }

        /// <summary>
        /// Excludes objects on the UI layer or tagged no-cull.
        /// </summary>
        private bool BaseCheck(Behaviour animator)
        {
            return animator.gameObject.layer != UiLayer && !animator.gameObject.CompareTag("no-cull");
        }
    }

    /// <summary>
    /// Concrete subclass so the generic UnityEvent can carry a LevelState.
    /// </summary>
    public class LevelStateEvent : UnityEvent<LevelController.LevelState>
    {
    }
}
