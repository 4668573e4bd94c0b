/*
 * A level scene as Level_NN holds it. Boot into another scene, then Load the level: `populate` adds
 * its objects before the LevelController wakes; Engine.Run(StartSeconds) reaches gameplay. Screen
 * 1920x1080; the camera starts at (0, 0), size 5 (world x -8.9..8.9, y -5..5); the interface bar
 * slides in to cover world y below -3.1.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using _Project._Scripts.Core;
using _Project._Scripts.Example;
using _Project._Scripts.Gameplay;
using _Project._Scripts.Gameplay.ActivationResults;
using _Project._Scripts.Gameplay.ActivationTriggers;
using _Project._Scripts.Gameplay.UI;
using _Project._Scripts.Gameplay.UI.Dialog;
using _Project._Scripts.Utils;
using Febucci.UI;
using I2.Loc;
using Sirenix.Serialization;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.Timeline;
using UnityEngine.UI;

namespace _Project._Scripts.Tests
{
    /// <summary>
    /// Holds the parts of one built level so a test can drive it and read it back; Build fills
    /// every field, and a LevelScene created any other way has them all null.
    /// </summary>
    public sealed class LevelScene
    {
        /// <summary>Enough for the start-up: dialog fade-out, gameplay, first hint.</summary>
        public const float StartSeconds = 1.5f;

        public LevelController Level;
        public Camera Camera;
        public CameraControlsModule CameraControls;
        public InputManagerModule Input;
        public LevelInterface Interface;
        public RectTransform FindablesBar, Hint;
        public CollectablesUI Collectables;
        public NextLevelButton NextLevelButton;
        public ModalWindow PauseMenu;
        public DialogController Dialog;
        public AudioSource Music, EmptyClickAudio;
        public Transform World;

        /// <summary>Switches to the scene; each later load of it builds it again for built.</summary>
        public static LevelScene Load(string sceneName, Action<LevelScene> populate = null, Action<LevelScene> built = null)
        {
            LevelScene first = null;
            // The handler is registered before SwitchScene so the load it triggers is caught;
            // loads of other scenes are ignored.
            SceneManager.sceneLoaded += (scene, _) =>
            {
                if (scene.name != sceneName) return;
                var level = Build(populate);
                // Only the first build is returned, while built sees every build. first is
                // non-null on return only if this scene's sceneLoaded fires before SwitchScene
                // returns; otherwise built is the way to receive the level.
                first ??= level;
                built?.Invoke(level);
            };
            GameManager.Instance.SceneService.SwitchScene(sceneName);
            return first;
        }

        public static LevelScene Build(Action<LevelScene> populate = null)
        {
            var s = new LevelScene();
            // World and Level are created inactive and stay so until populate has run, so no
            // component's Awake runs before its fields are wired.
            var world = Hidden(new GameObject("World"));
            s.World = world.transform;
            var bounds = Child("CameraBounds", s.World).AddComponent<CameraBounds>();
            // The camera bounds reach from (-20, -10) with TopRightPoint (20, 10), well past the
            // visible -8.9..8.9 by -5..5.
            bounds.transform.position = new Vector3(-20, -10);
            bounds.TopRightPoint = new Vector3(20, 10);

            var root = Hidden(new GameObject("Level"));
            var lc = s.Level = root.AddComponent<LevelController>();
            s.Music = Sound(root, 60f);
            // Empty requirement lists, which populate can fill.
            lc.CompletionRequirements = new LevelCompletionRequirements { RequiredObjects = new(), RequiredSets = new() };
            lc.CollectablesHintTerm = "hint-collectables";
            lc.ObjectFoundAnimator = Animated("FoundAnimation", root.transform);
            lc.CollectableObjectFoundAnimator = Animated("CollectableFoundAnimation", root.transform);
            lc.ObjectFoundAudio = Sound(Child("FoundSound", root.transform), 1f);
            var particles = Hidden(new GameObject("EmptyClickParticles"));
            lc.EmptyClickParticles = particles.AddComponent<ParticleSystem>();
            particles.AddComponent<ParticleSystemRenderer>().sharedMaterial = new Material((Shader)null) { mainTexture = new Texture2D(4, 4) };
            // The hidden particle object is registered with Engine under the same key the other
            // prefabs use.
            Engine.AddAsset("Level/EmptyClickParticles", particles);

            var cam = Child("Main Camera", root.transform);
            cam.tag = "MainCamera";
            // At z -10 the camera sits in front of the level objects at z 0.
            cam.transform.position = new Vector3(0, 0, -10);
            s.Camera = cam.AddComponent<Camera>();
            s.Camera.orthographic = true;
            s.CameraControls = cam.AddComponent<CameraControlsModule>();
            s.CameraControls.ZoomSpeed = 1f;
            SetField(s.CameraControls, "_bounds", bounds);
            // Zoom is limited to 5..10, and 5 is the start size.
            SetField(s.CameraControls, "_zoomBoundaries", new ZoomBoundaries { MinZoomLevel = 5, MaxZoomLevel = 10 });

            var input = Child("Input", root.transform);
            s.Input = input.AddComponent<InputManagerModule>();
            SetField(s.Input, "_eventSystem", input.AddComponent<EventSystem>());
            // GetMask returns an int, but the private fields are LayerMask; FieldInfo.SetValue
            // does not convert a boxed int, so the cast is needed.
            SetField(s.Input, "_defaultLayerMask", (LayerMask)LayerMask.GetMask("Default"));
            SetField(s.Input, "_dreamLayerMask", (LayerMask)LayerMask.GetMask("DreamLayer"));
            SetField(s.Input, "_emptyClickAudio", s.EmptyClickAudio = Sound(Child("EmptyClickSound", input.transform), 0.5f));

            // The canvas is 1920x1080 with its center at (960, 540), so child positions are
            // measured from the screen center.
            var ui = At(Prefabs.UiObject("Interface", root.transform, 1920, 1080), 960, 540);
            ui.AddComponent<Canvas>();
            SetField(s.Input, "_graphicRaycaster", ui.AddComponent<GraphicRaycaster>());
            var li = s.Interface = ui.AddComponent<LevelInterface>();
            // At y -640 the 200-high bar spans -740..-540, entirely below the screen, ready to
            // slide in.
            var bar = (RectTransform)At(Img("Bar", ui.transform, 1920, 200), 0, -640).transform;
            var scroll = At(Prefabs.UiObject("Scroll", bar, 1400, 200), -160, 0);
            // The 1400-wide Findables object is the scroll content that receives the findable
            // items.
            s.FindablesBar = (RectTransform)Prefabs.UiObject("Findables", scroll.transform, 1400, 200).transform;
            scroll.AddComponent<ScrollRect>().content = s.FindablesBar;
            Prefabs.UiObject("margin_left", s.FindablesBar, 20, 200);
            Prefabs.UiObject("margin_right", s.FindablesBar, 20, 200);
            // The level hint box sits 300 below the center, hidden.
            s.Hint = HintBox(ui.transform, 0, -300);

            // The collectables panel at x 650 and the next-level button at x 860 sit at the right
            // end of the bar, beside the scroll.
            var col = At(Img("Collectables", bar, 150, 200), 650, 0);
            s.Collectables = col.AddComponent<CollectablesUI>();
            s.Collectables.CollectablesCounter = Text("Counter", col.transform);
            s.Collectables.ContentTransform = Prefabs.UiObject("Content", col.transform).transform;
            s.Collectables.HintRect = HintBox(col.transform, 0, 150);

            var next = At(Img("NextLevel", bar, 180, 180), 860, 0);
            var nb = s.NextLevelButton = next.AddComponent<NextLevelButton>();
            nb.Button = next.AddComponent<Button>();
            nb.ObjectsCount = Text("Count", next.transform);
            nb.SetStar = Img("Star", next.transform).GetComponent<Image>();
            nb.HintUi = HintBox(next.transform, -200, 150).GetComponent<CanvasGroup>();
            nb.HintMinObjectsKey = "hint-min-objects";
            nb.HintTargetObjectsKey = "hint-target-objects";

            // Full-screen panels start inactive and are shown by the interface when a card or
            // collectables are found.
            var cardUi = Inactive<CardFoundUi>("CardFound", ui.transform);
            cardUi.CardImage = Img("Card", cardUi.transform).GetComponent<Image>();
            cardUi.CardCoverImage = Img("Cover", cardUi.transform).GetComponent<Image>();
            cardUi.LvlNumberText = Text("Level", cardUi.transform);
            var foundUi = Inactive<CollectablesFoundUi>("CollectablesFound", ui.transform);
            foundUi.LvlNumber = Text("Level", foundUi.transform);
            foundUi.LvlImage = Img("Screen", foundUi.transform).GetComponent<Image>();

            // Private fields are set by name; a renamed field makes SetField throw
            // MissingFieldException instead of silently leaving it unset.
            SetField(li, "_collectablesUI", s.Collectables);
            SetField(li, "_bgRect", bar);
            SetField(li, "_findablesParent", s.FindablesBar);
            SetField(li, "_hintRect", s.Hint);
            SetField(li, "_objectsVisibilityRect", scroll.transform);
            SetField(li, "NextLevelButton", nb);
            SetField(li, "_singleObjectUiPrefab", SingleObjectUiPrefab());
            SetField(li, "_setUiPrefab", SetUiPrefab());
            SetField(li, "_pauseMenu", s.PauseMenu = Window("PauseMenu", ui.transform));
            s.PauseMenu.gameObject.AddComponent<PauseMenu>();
            SetField(li, "_cardFoundUi", cardUi);
            SetField(li, "_collectablesFoundUi", foundUi);
            SetField(li, "_allObjectsFoundModal", Window("AllObjectsFound", ui.transform));
            SetField(li, "_tutorialWindow", Window("TutorialWindow", ui.transform));
            // One button near the top-left corner serves as both the how-to-play and the demo-info
            // button.
            var howToPlay = At(Prefabs.UiObject("HowToPlay", ui.transform), -900, 480).transform;
            Img("Button", howToPlay).AddComponent<Button>();
            SetField(li, "_howToPlayButton", howToPlay);
            SetField(li, "_demoInfoButton", howToPlay);

            var dialog = Prefabs.UiObject("Dialog", root.transform, 1920, 1080);
            var dc = s.Dialog = dialog.AddComponent<DialogController>();
            dc.AnimationParent = (RectTransform)Prefabs.UiObject("Characters", dialog.transform, 1920, 600).transform;
            dc.NameText = Text("Name", dialog.transform).gameObject.AddComponent<Localize>();
            var message = Prefabs.UiObject("Message", dialog.transform, 1200, 250);
            dc.MessageCanvasGroup = message.AddComponent<CanvasGroup>();
            dc.TextAnimatorPlayer = Text("Text", message.transform).gameObject.AddComponent<TextAnimatorPlayer>();
            dc.BgCanvasGroup = dialog.AddComponent<CanvasGroup>();
            // A 0.2-second clip played as the next-replica sound.
            dc.NextReplicaSfx = Clip("next-replica", 0.2f);

            SetField(lc, "_gameCamera", s.Camera);
            SetField(lc, "_cameraControls", s.CameraControls);
            SetField(lc, "_inputManager", s.Input);
            SetField(lc, "_interface", li);
            SetField(lc, "_dialogController", dc);

            // populate may add objects to World and fill the requirements; World is activated
            // before Level so those objects are awake when Level activates.
            populate?.Invoke(s);
            world.SetActive(true);
            root.SetActive(true);

            // The bar's horizontal layout group.
            var left = -700f;
            foreach (RectTransform item in s.FindablesBar)
            {
                item.localPosition = new Vector3(left + item.sizeDelta.x / 2, 0);
                left += item.sizeDelta.x + 10;
            }
            return s;
        }

        // The level's objects

        public ClickOrTapTrigger Clickable(string name, Vector2 position)
        {
            // Each clickable gets a sprite and a 1x1 collider centered on the given world
            // position, so a tap at ScreenPoint hits it.
            var go = Child(name, World);
            go.transform.position = position;
            go.AddComponent<SpriteRenderer>().sprite = Prefabs.BlankSprite(name);
            go.AddComponent<BoxCollider2D>().size = Vector2.one;
            var trigger = go.AddComponent<ClickOrTapTrigger>();
            // A fresh event so the trigger never holds a null OnActivated.
            trigger.OnActivated = new UnityEvent();
            return trigger;
        }

        public FindableObject Findable(string name, Vector2 position)
        {
            var findable = Clickable(name, position).gameObject.AddComponent<FindableObject>();
            // Hint terms follow the pattern "hint-" plus the object name, the same as for sets.
            findable.HintMessage = "hint-" + name;
            findable.ExecuteInUi = new UnityEvent();
            return findable;
        }

        public CollectableObject Collectable(string name, Vector2 position) =>
            Clickable(name, position).gameObject.AddComponent<CollectableObject>();

        public Result_CardCollect Card(string name, Vector2 position)
        {
            var card = Clickable(name, position).gameObject.AddComponent<Result_CardCollect>();
            card.CardData = new CardData { CardImage = Prefabs.BlankSprite(name) };
            return card;
        }

        /// <summary>A set; with a cutscene length, a director playing a timeline that long.</summary>
        public FindableSet Set(string name, float cutsceneSeconds, params FindableObject[] findables)
        {
            var set = Child(name, World).AddComponent<FindableSet>();
            set.FindableObjects = findables.ToList();
            set.SetHintTerm = "hint-" + name;
            // A length of zero or less leaves the set without a director.
            if (cutsceneSeconds <= 0) return set;
            var timeline = ScriptableObject.CreateInstance<TimelineAsset>();
            // One clip from 0 to cutsceneSeconds makes the timeline that long; 2 gives a 2-second
            // cutscene.
            timeline.CreateTrack<TrackAsset>().CreateClip(null, 0, cutsceneSeconds);
            set.AnimationDirector = set.gameObject.AddComponent<PlayableDirector>();
            set.AnimationDirector.playableAsset = timeline;
            return set;
        }

        /// <summary>Makes the trigger persistent, saved as activated on an earlier visit.</summary>
        public void Persisted(Component c)
        {
            // The object must carry a ClickOrTapTrigger. Its state is recorded under the current
            // scene name and the object's path, so call this while the level scene is current, for
            // example from populate.
            SetField(c.GetComponent<ClickOrTapTrigger>(), "_persistentResults", true);
            var gm = GameManager.Instance;
            gm.ProfileService.SetLevelObjectState(gm.SceneService.CurrentSceneName, c.transform.GetPath());
        }

        // Reading the scene back

        public Vector2 ScreenPoint(Component c) => Camera.WorldToScreenPoint(c.transform.position);

        /// <summary>
        /// Includes inactive children, since the hint box starts hidden.
        /// </summary>
        public string HintTerm => Hint.GetComponentInChildren<Localize>(true).Term;

        /// <summary>
        /// Relies on the bar's FindableObjectUi children being in the same order as
        /// Level.FindableObjectsNoSet; a findable missing from that list gives index -1 and an
        /// IndexOutOfRangeException.
        /// </summary>
        public FindableObjectUi UiOf(FindableObject findable) =>
            FindablesBar.GetComponentsInChildren<FindableObjectUi>(true)[Level.FindableObjectsNoSet.IndexOf(findable)];

        /// <summary>
        /// Reads the current profile's file from disk with Odin's binary format, so it shows what
        /// was saved rather than what is held in memory.
        /// </summary>
        public static PlayerProfileData SavedProfile()
        {
            var gm = GameManager.Instance;
            var file = Path.Combine(gm.AppDataPath, gm.ProfileService.CurrentProfile.Name + ".dat");
            return SerializationUtility.DeserializeValue<PlayerProfileData>(File.ReadAllBytes(file), DataFormat.Binary);
        }

        /// <summary>
        /// The level number is zero-padded to two digits: 1 gives "Level_01", 12 gives "Level_12".
        /// </summary>
        public static LevelProgressData SavedProgress(int level = 1) => SavedProfile().Progress[$"Level_{level:00}"];

        public static void SetField(object target, string field, object value)
        {
            // Walks up the base types because GetField on the runtime type does not return private
            // fields declared in a base class; the first class that declares the name wins.
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f == null) continue;
                f.SetValue(target, value);
                return;
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        // Parts

        private static GameObject At(GameObject go, float x, float y)
        {
            // Local position, relative to the parent; on the interface that is the canvas center.
            go.transform.localPosition = new Vector3(x, y);
            return go;
        }

        private static GameObject Img(string name, Transform parent, float width = 100, float height = 100)
        {
            var go = Prefabs.UiObject(name, parent, width, height);
            go.AddComponent<Image>();
            return go;
        }

        private static TextMeshProUGUI Text(string name, Transform parent) =>
            Prefabs.UiObject(name, parent, 300, 60).AddComponent<TextMeshProUGUI>();

        private static RectTransform HintBox(Transform parent, float x, float y)
        {
            var go = At(Text("Hint", parent).gameObject, x, y);
            go.AddComponent<Localize>();
            go.AddComponent<CanvasGroup>();
            return (RectTransform)Hidden(go).transform;
        }

        private static T Inactive<T>(string name, Transform parent, float width = 1920, float height = 1080) where T : Component =>
            Hidden(Img(name, parent, width, height)).AddComponent<T>();

        private static ModalWindow Window(string name, Transform parent)
        {
            var window = Inactive<ModalWindow>(name, parent);
            window.WindowTransform = (RectTransform)Img("Window", window.transform, 800, 500).transform;
            window.MainText = Text("Text", window.WindowTransform);
            window.MainText.text = name;
            return window;
        }

        /// <summary>
        /// The sample count is 44100 per second, mono; 0.5 seconds gives 22050 samples.
        /// </summary>
        private static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false);

        private static GameObject Child(string name, Transform parent)
        {
            var go = new GameObject(name);
            // worldPositionStays false keeps the new object's local transform at the default under
            // its parent.
            go.transform.SetParent(parent, false);
            return go;
        }

        private static AudioSource Sound(GameObject go, float seconds)
        {
            var source = go.AddComponent<AudioSource>();
            // Disabled so the sound plays only when the code under test starts it.
            source.playOnAwake = false;
            source.clip = Clip(go.name, seconds);
            return source;
        }

        private static Animator Animated(string name, Transform parent) => Hidden(Child(name, parent)).AddComponent<Animator>();

        private static GameObject Hidden(GameObject go)
        {
            go.SetActive(false);
            return go;
        }

        /// <summary>
        /// Made without a parent and inactive so it acts as a prefab that is only copied; it is
        /// also registered with Engine as an asset.
        /// </summary>
        private static FindableObjectUi SingleObjectUiPrefab()
        {
            var ui = Inactive<FindableObjectUi>("FindableObjectUi", null, 120, 160);
            ui.ContentTransform = (RectTransform)Prefabs.UiObject("Content", ui.transform).transform;
            ui.IsFoundMarker = Hidden(Img("Found", ui.transform));
            Engine.AddAsset("Level/FindableObjectUi", ui.gameObject);
            return ui;
        }

        /// <summary>Layouts for one to four objects.</summary>
        private static SetUi SetUiPrefab()
        {
            // One hidden layout per object count from 1 to 4, chosen through
            // ObjectsCountToSettings.
            var ui = Inactive<SetUi>("SetUi", null, 120, 160);
            ui.gameObject.AddComponent<LayoutElement>();
            ui.ObjectsCountToSettings = new IntToSetUiSettings();
            for (var n = 1; n <= 4; n++)
            {
                var layout = Hidden(Prefabs.UiObject($"Layout{n}", ui.transform, n * 110, 160));
                var settings = new SetUiSettings { LayoutElement = layout.AddComponent<LayoutElement>(), ContentTransforms = new(), IsFoundMarkers = new() };
                settings.LayoutElement.preferredWidth = n * 110;
                for (var i = 0; i < n; i++)
                {
                    // Slots are 110 apart and centered on the layout: for n = 3, the x positions
                    // are -110, 0 and 110.
                    var slot = At(Prefabs.UiObject($"Slot{i}", layout.transform), i * 110 - (n - 1) * 55, 0);
                    settings.ContentTransforms.Add((RectTransform)slot.transform);
                    settings.IsFoundMarkers.Add(Hidden(Img("Found", slot.transform)));
                }
                settings.StarMarker = Hidden(Img("StarMarker", layout.transform));
                ui.ObjectsCountToSettings[n] = settings;
            }
            Engine.AddAsset("Level/SetUi", ui.gameObject);
            return ui;
        }
    }
}
