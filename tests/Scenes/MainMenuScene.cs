/*
 * Builds a MainMenu scene in code: a MainMenuController wired to two level rails, a cards rail,
 * and a canvas holding buttons plus profile, settings and demo modal windows. Each piece is kept
 * in a public field so tests can drive and inspect it. The root stays inactive until every
 * reference is set. MainMenuTest boots the game and hooks scene loading so a fresh MainMenuScene
 * is built whenever MainMenu loads, then runs the engine. Its Tap, Restart and ReadData helpers
 * send clicks, reboot and read saved binary data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using _Project._Scripts.Core;
using _Project._Scripts.Gameplay.UI;
using _Project._Scripts.Gameplay.UI.Settings;
using PathCreation;
using Sirenix.Serialization;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static _Project._Scripts.Example.Prefabs;

namespace _Project._Scripts.Tests
{
    /// <summary>The main menu: level rails 1-13 and 14-25, the cards rail, buttons and windows.</summary>
    public class MainMenuScene
    {
        /// <summary>
        /// Every level gets these four sprites, so a test can compare a level's current sprite with
        /// them by reference to tell the default, selected and collectables-found states apart.
        /// </summary>
        public readonly Sprite Default = BlankSprite("default"), Selected = BlankSprite("selected"),
            FoundDefault = BlankSprite("found"), FoundSelected = BlankSprite("found_selected");
        /// <summary>
        /// Opaque mid-grey, given to each level as its locked monitor-image colour.
        /// </summary>
        public readonly Color Locked = new Color(0.5f, 0.5f, 0.5f, 1f);
        /// <summary>
        /// Tiny in-memory clips used as the rail and cards animation sounds, so the two can be told
        /// apart by reference.
        /// </summary>
        public readonly AudioClip RailSfx = AudioClip.Create("rail", 100, 1, 100, false), CardsSfx = AudioClip.Create("cards", 100, 1, 100, false);
        /// <summary>
        /// Keyed by level number; Rail fills keys 1 to 25. Cards receives the five cards in rail
        /// order.
        /// </summary>
        public readonly Dictionary<int, MainMenuLevel> Levels = new Dictionary<int, MainMenuLevel>();
        public readonly List<MainMenuCard> Cards = new List<MainMenuCard>();
        /// <summary>
        /// The profiles window controller is handed this same list object, so the test and the
        /// controller see the same slots.
        /// </summary>
        public readonly List<ProfileSlotUi> Slots = new List<ProfileSlotUi>();
        public MainMenuController Controller;
        public ModalWindow ProfilesWindow, NameWindow, DeleteWindow, ErrorWindow;
        public Button Play, ShowCards, Back, ProfileButton, SettingsButton, New, Delete, ConfirmSelection, NameConfirm, DeleteConfirm;
        public TMP_InputField NameInput;
        public GameObject Tooltip;
        public Image Background;
        public TMP_Dropdown Language;
        public Slider Music, Sfx;
        public Toggle Fullscreen, VSync, SystemCursor, Dark;

        public MainMenuScene()
        {
            var root = new GameObject("MainMenu");
            // Unity runs Awake and OnEnable on an inactive object's components only when it is
            // activated. Keeping the root inactive until the end of the constructor means the
            // controllers start with every field already assigned.
            root.SetActive(false);
            var c = Controller = root.AddComponent<MainMenuController>();
            c.MenuDefaultColorSchemeIndex = 1;
            c.ScrollSpeed = 20;
            c.RailAnimationSfx = RailSfx;
            c.CardsAnimationSfx = CardsSfx;
            // The first rail sits at y 2 and holds levels 1 to 13. The second sits at y -2 and
            // holds levels 14 to 25. The cards rail at y 0 holds cards 1 to 5.
            c.LevelsRail = new List<PathScroll> { Rail(root, 2, 1, 13, false), Rail(root, -2, 14, 25, false) };
            c.CardsRail = Rail(root, 0, 1, 5, true);

            var canvas = UiObject("Canvas", root.transform);
            Background = canvas.AddComponent<Image>();
            canvas.AddComponent<ImageMaterialSetter>();
            c.MainMenuUi = UiObject("MainMenuUi", canvas.transform);
            // The MainMenuUi object is both the controller's UI root and the only entry disabled
            // during the start-up animation. Logo is the only animated entry.
            c.DisabledDuringStartupAnimation = new List<RectTransform> { (RectTransform)c.MainMenuUi.transform };
            c.AnimatedByStartupAnimation = new List<RectTransform> { (RectTransform)UiObject("Logo", canvas.transform).transform };
            c.CardsGalleryUi = UiObject("CardsGalleryUi", canvas.transform);
            // The gallery starts hidden. Its Back button switches to level selection.
            c.CardsGalleryUi.SetActive(false);
            Play = Btn("Play", c.MainMenuUi, c.PlaySelected);
            ShowCards = Btn("Cards", c.MainMenuUi, c.ShowCardsCollection);
            Back = Btn("Back", c.CardsGalleryUi, c.ShowLevelsSelection);

            var profiles = UiObject("Profiles", canvas.transform);
            var p = profiles.AddComponent<ProfilesWindowController>();
            p.Window = ProfilesWindow = Window("ProfilesWindow", profiles);
            // This button opens the profiles window directly. It gets a text child and a
            // MainMenuProfileButton component.
            ProfileButton = Btn("ProfileButton", c.MainMenuUi, p.Window.Open);
            Control<TextMeshProUGUI>(ProfileButton);
            ProfileButton.gameObject.AddComponent<MainMenuProfileButton>();
            p.NewProfileButton = New = Btn("New", p.Window.gameObject);
            p.DeleteProfileButton = Delete = Btn("Delete", p.Window.gameObject);
            p.ConfirmSelectionButton = ConfirmSelection = Btn("Confirm", p.Window.gameObject);
            p.CloseButton = Btn("Close", p.Window.gameObject);
            p.ProfileSlots = Slots;
            // Two profile slots, each with a Button, a text child and an Image, are added to Slots
            // in this order.
            for (var i = 0; i < 2; i++)
            {
                var slot = Control<ProfileSlotUi>(p.Window);
                slot.Button = slot.gameObject.AddComponent<Button>();
                slot.Text = Control<TextMeshProUGUI>(slot);
                slot.gameObject.AddComponent<Image>();
                Slots.Add(slot);
            }
            p.ProfileNameInputWindow = NameWindow = Window("NameWindow", profiles);
            p.ProfileNameInput = NameInput = Control<TMP_InputField>(NameWindow);
            p.ProfileNameInputConfirmButton = NameConfirm = Btn("Ok", NameWindow.gameObject);
            p.ProfileNameInputCancelButton = Btn("Cancel", NameWindow.gameObject);
            p.ProfileCreationTooltip = Tooltip = UiObject("Tooltip", NameWindow.transform);
            p.ConfirmProfileDeleteWindow = DeleteWindow = Window("DeleteWindow", profiles);
            p.ConfirmDeleteProfileButton = DeleteConfirm = Btn("Yes", DeleteWindow.gameObject);
            p.ProfileErrorWindow = ErrorWindow = Window("ErrorWindow", profiles);
            // Delete is given to the controller as its delete button and also opens the confirm
            // window through this listener.
            Delete.onClick.AddListener(DeleteWindow.Open);

            var set = Window("SettingsWindow", canvas);
            SettingsButton = Btn("SettingsButton", c.MainMenuUi, set.Open);
            // The language dropdown sits on the LanguageControl's own object, and the sliders are
            // children of SoundControl. Each toggle is a sibling under the settings window, not a
            // child of the control it is assigned to.
            var language = Control<LanguageControl>(set);
            language.LangDropdown = Language = language.gameObject.AddComponent<TMP_Dropdown>();
            var sound = Control<SoundControl>(set);
            sound.MusicSlider = Music = Control<Slider>(sound);
            sound.SfxSlider = Sfx = Control<Slider>(sound);
            Control<FullscreenControl>(set).Toggle = Fullscreen = Control<Toggle>(set);
            Control<VSyncControl>(set).Toggle = VSync = Control<Toggle>(set);
            Control<CursorControl>(set).Toggle = SystemCursor = Control<Toggle>(set);
            Control<ColorControl>(set).ToggleControl = Dark = Control<Toggle>(set);

            c.DemoWindow = Window("DemoWindow", canvas);
            // All six modal windows are listed, including the settings and demo windows, which
            // have no field in the profiles controller.
            c.ModalWindows = new List<ModalWindow> { ProfilesWindow, NameWindow, DeleteWindow, ErrorWindow, set, c.DemoWindow };
            // Activation happens last, so the controller's start-up runs against the fully wired
            // tree.
            root.SetActive(true);
        }

        /// <summary>
        /// Creates a rail object at (0, y) with a straight two-point path from x -100 to 300. It
        /// adds a PathScroll with its zero point at local x 0 and its scroll-out point at 200, then
        /// one child per number spaced 4 units apart. Levels start at x 0 and cards at x 200. For
        /// example, level 13 sits at 4 × 12 = 48, level 14 at 0 on the second rail, and card 5 at
        /// 200 + 16 = 216.
        /// </summary>
        private PathScroll Rail(GameObject root, float y, int first, int last, bool cards)
        {
            var rail = Point(root, cards ? "CardsRail" : $"Rail{first}", 0, y).gameObject;
            rail.AddComponent<PathCreator>().SetPoints(new[] { new Vector3(-100, 0), new Vector3(300, 0) });
            var scroll = rail.AddComponent<PathScroll>();
            scroll.ZeroPoint = Point(rail, "Zero", 0);
            scroll.ScrollOutPoint = Point(rail, "Out", 200);
            for (var n = first; n <= last; n++)
            {
                // The rail is the parent, so positions are relative to it and y is 0 within it.
                var go = Point(rail, $"{(cards ? "Card" : "Level")}{n}", (cards ? 200 : 0) + 4 * (n - first)).gameObject;
                if (cards)
                {
                    var card = go.AddComponent<MainMenuCard>();
                    card.CardImage = Part<SpriteRenderer>(go, "Image");
                    card.CardImage.sprite = BlankSprite($"card_{n}");
                    card.CardCoverImage = Part<SpriteRenderer>(go, "Cover");
                    Cards.Add(card);
                    continue;
                }
                // Each level starts with its lock marker visible and its hint and tape hidden. The
                // number, sprites and locked colour are filled in here.
                var l = Levels[n] = go.AddComponent<MainMenuLevel>();
                l.LevelNumber = n;
                l.MonitorRenderer = go.AddComponent<SpriteRenderer>();
                l.MonitorImageRenderer = Part<SpriteRenderer>(go, "Image");
                l.MonitorScreenRenderer = Part<SpriteRenderer>(go, "Screen");
                l.MonitorImageLockedColor = Locked;
                (l.SelectedSprite, l.DefaultSprite, l.CollectablesFoundDefault, l.CollectablesFoundSelected) = (Selected, Default, FoundDefault, FoundSelected);
                l.LevelNumberText = Part<TextMeshPro>(go, "Number");
                l.FindablesCount = Part<TextMeshPro>(go, "Count");
                l.LockMarker = Point(go, "Lock", 0).gameObject;
                l.CollectionHintTransform = Point(go, "Hint", 0);
                l.CollectionHintTransform.gameObject.SetActive(false);
                l.NotIncludedTape = Point(go, "Tape", 0).gameObject;
                l.NotIncludedTape.SetActive(false);
            }
            return scroll;
        }

        /// <summary>
        /// SetParent with worldPositionStays false keeps the local position relative to the parent.
        /// y defaults to 0.
        /// </summary>
        private static Transform Point(GameObject parent, string name, float x, float y = 0)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = new Vector3(x, y);
            return go.transform;
        }

        /// <summary>
        /// Adds a T component to a new child named name at the parent's origin.
        /// </summary>
        private static T Part<T>(GameObject parent, string name) where T : Component => Point(parent, name, 0).gameObject.AddComponent<T>();

        /// <summary>
        /// Windows start inactive. Each has a Frame child as its window transform and a text child
        /// as its main text.
        /// </summary>
        private static ModalWindow Window(string name, GameObject parent)
        {
            var window = UiObject(name, parent.transform);
            window.SetActive(false);
            var modal = window.AddComponent<ModalWindow>();
            modal.WindowTransform = (RectTransform)UiObject("Frame", window.transform).transform;
            modal.MainText = Control<TextMeshProUGUI>(modal);
            return modal;
        }

        private static Button Btn(string name, GameObject parent, UnityEngine.Events.UnityAction onClick = null)
        {
            var button = UiObject(name, parent.transform).AddComponent<Button>();
            // Buttons made without a listener get their click handling from whichever controller
            // they are assigned to.
            if (onClick != null) button.onClick.AddListener(onClick);
            return button;
        }

        /// <summary>
        /// The child is named after the component type, so several controls of one type under one
        /// parent share a name, such as the two slots or the four toggles.
        /// </summary>
        private static T Control<T>(Component parent) where T : Component => UiObject(typeof(T).Name, parent.transform).AddComponent<T>();
    }

    public abstract class MainMenuTest : GameTest
    {
        /// <summary>
        /// Set by the scene-loaded handler on each MainMenu load.
        /// </summary>
        protected MainMenuScene Menu;

        /// <summary>Boots, lets <paramref name="before"/> shape the saved state, then opens MainMenu
        /// and plays its start-up animation.</summary>
        protected GameManager OpenMainMenu(GameMode mode = GameMode.Steam, Action<GameManager> before = null)
        {
            // Boots from LogoScene and gives ProfileService a 32×32 cursor texture during boot.
            // The before callback then runs before the scene switch, so it can change saved state
            // that the menu reads on load.
            var gm = Boot("LogoScene", () => GameManager.Instance.ProfileService.CursorTexture = new Texture2D(32, 32), mode);
            before?.Invoke(gm);
            SceneManager.sceneLoaded += (scene, _) =>
            {
                // Only the MainMenu scene gets a MainMenuScene. Each load replaces Menu with a new
                // one.
                if (scene.name == "MainMenu") Menu = new MainMenuScene();
            };
            gm.SceneService.SwitchScene("MainMenu");
            Engine.Run(2.1f);
            return gm;
        }

        protected GameManager Restart(GameMode mode = GameMode.Steam)
        {
            // After the reset, streaming assets are pointed at the temp folder's StreamingAssets,
            // so the reboot reads config from there.
            Engine.Reset();
            Application.streamingAssetsPath = Path.Combine(TempFolder, "StreamingAssets");
            return OpenMainMenu(mode);
        }

        protected static void Tap(IPointerClickHandler target, int clickCount = 1)
        {
            // clickCount is passed through, so 2 sends a double click. One frame then runs so the
            // handlers' effects apply before the test checks.
            target.OnPointerClick(new PointerEventData(EventSystem.current) { clickCount = clickCount });
            Engine.Frame();
        }

        /// <summary>
        /// Reads the named file from the game's data folder and decodes it with Sirenix binary
        /// serialization. File.ReadAllBytes throws if the file is absent.
        /// </summary>
        protected static T ReadData<T>(GameManager gm, string file) =>
            SerializationUtility.DeserializeValue<T>(File.ReadAllBytes(Path.Combine(gm.AppDataPath, file)), DataFormat.Binary);
    }
}
