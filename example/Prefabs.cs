/*
 * Plays the host's part that Unity's assets and scenes hold: builds the GameManager prefab from the
 * project's own classes as the prefab holds them, and the logo scene. Art is blank placeholders.
 */
using System.Collections.Generic;
using System.Linq;
using _Project._Scripts.Core;
using _Project._Scripts.Gameplay;
using _Project._Scripts.Gameplay.UI;
using _Project._Scripts.Gameplay.UI.CE;
using _Project._Scripts.Utils;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace _Project._Scripts.Example
{
    /// <summary>
    /// Builds every placeholder asset from the single LevelsCount below, so the level list, the
    /// collection screens and the per-level achievements always stay the same length.
    /// </summary>
    public static class Prefabs
    {
        /// <summary>
        /// With 25 levels the Achievements array holds 25 "ach_lN" entries, 25 "ach_all_lN" entries
        /// and 6 fixed ones, 56 in all.
        /// </summary>
        public const int LevelsCount = 25;

        /// <summary>The achievements the scripts unlock by name, then the counted ones.</summary>
        public static readonly (string name, AchCountableData type, int count)[] Achievements =
            Enumerable.Range(1, LevelsCount).Select(n => ($"ach_l{n}", AchCountableData.NoCount, 1))
                .Concat(Enumerable.Range(1, LevelsCount).Select(n => ($"ach_all_l{n}", AchCountableData.NoCount, 1)))
                .Concat(new[]
                {
                    ("ach_all_collectables", AchCountableData.NoCount, 1),
                    ("ach_all_cards", AchCountableData.NoCount, 1),
                    ("ach_all_achievements", AchCountableData.NoCount, 1),
                    ("ach_food", AchCountableData.FoodClicked, 5),
                    ("ach_monitors", AchCountableData.MonitorsClicked, 5),
                    ("ach_people", AchCountableData.PeopleClicked, 5),
                })
                .ToArray();

        /// <summary>
        /// Each call makes a new 1x1 texture with a centred pivot. The name is the only thing that
        /// tells these sprites apart, as "ach_l3" and "ach_l3_locked" do.
        /// </summary>
        public static Sprite BlankSprite(string name = "blank")
        {
            var sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        /// <summary>
        /// SetParent with worldPositionStays false keeps the new object's local layout under the
        /// parent. sizeDelta then gives the rect its width and height (100 x 100 by default).
        /// </summary>
        public static GameObject UiObject(string name, Transform parent, float width = 100, float height = 100)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            ((RectTransform)go.transform).sizeDelta = new Vector2(width, height);
            return go;
        }

        /// <summary>Builds the GameManager prefab and adds it as the asset "GameManager".</summary>
        public static GameObject BuildGameManager(GameMode mode = GameMode.Steam)
        {
            // Not printed, for lack of a comment.
            var go = new GameObject("GameManager");
            // Components added to an inactive object don't run Awake until the object becomes
            // active. So every field below is filled before any of these scripts can read it.
            go.SetActive(false);

            var gm = go.AddComponent<GameManager>();
            gm.Config = new GameConfig { Mode = mode };
            gm.LevelsData = ScriptableObject.CreateInstance<LevelsDataSO>();
            // Every level gets 10 objects and 5 collectables. n % 2 alternates the default scheme:
            // level 1 uses index 1, level 2 uses index 0, level 3 uses index 1, and so on. That is
            // why exactly two scheme pairs are built below.
            gm.LevelsData.LevelsData = Enumerable.Range(1, LevelsCount)
                .Select(n => new LevelData { ObjectsCount = 10, CollectablesCount = 5, DefaultColorSchemeIndex = n % 2 })
                .ToList();
            gm.CollectionData = ScriptableObject.CreateInstance<CollectionSettingsSO>();
            gm.CollectionData.LevelToCollectionScreen = new IntToSpriteDict();
            // Keys run from 1 to LevelsCount, so the map is indexed by 1-based level number, not
            // by list index.
            for (var n = 1; n <= LevelsCount; n++) gm.CollectionData.LevelToCollectionScreen[n] = BlankSprite($"collection_{n}");
            gm.ColorSchemes = ScriptableObject.CreateInstance<ColorSchemesSO>();
            // Builds pairs 0 and 1, the only indexes n % 2 can give. Pair i uses "day{i}" with a
            // white background by day and "night{i}" with a black background by night.
            gm.ColorSchemes.ColorSchemes_ = Enumerable.Range(0, 2)
                .Select(i => new ColorSchemePair { DefaultScheme = Scheme($"day{i}", Color.white), NightScheme = Scheme($"night{i}", Color.black) })
                .ToList();

            go.AddComponent<InputWrapper>();

            var sceneService = go.AddComponent<SceneService>();
            // The splash object starts hidden. SceneService reaches it only through the
            // CanvasGroup stored on the next line.
            var splash = UiObject("Splash", go.transform);
            splash.SetActive(false);
            sceneService.SplashScreen = splash.AddComponent<CanvasGroup>();

            var soundService = go.AddComponent<SoundService>();
            soundService.GameMixer = new AudioMixer();
            soundService.OneShotAudioSource = go.AddComponent<AudioSource>();

            var profileService = go.AddComponent<ProfileService>();
            profileService.AchievementsList = ScriptableObject.CreateInstance<AchievementsListSO>();
            // Turns each tuple into its own AchievementSO, keeping the order of Achievements.
            // Counted entries such as "ach_food" need 5 events to unlock; every other entry needs
            // 1.
            profileService.AchievementsList.Achievements = Achievements.Select(a =>
            {
                var ach = ScriptableObject.CreateInstance<AchievementSO>();
                ach.name = a.name;
                ach.CountableDataType = a.type;
                ach.CountToUnlock = a.count;
                ach.Sprite = BlankSprite(a.name);
                ach.LockedSprite = BlankSprite(a.name + "_locked");
                return ach;
            }).ToList();
            profileService.CursorTexture = new Texture2D(32, 32) { name = "cursor" };
            // Hidden like the splash, and reached through its CanvasGroup. The 400 x 100 "Panel"
            // child carries the AchievementPanel script and its locked and unlocked backgrounds.
            var achievementPanel = UiObject("AchievementPanel", go.transform);
            achievementPanel.SetActive(false);
            profileService.AchievementPanel = achievementPanel.AddComponent<CanvasGroup>();
            var panelRect = UiObject("Panel", achievementPanel.transform, 400, 100);
            var panel = panelRect.AddComponent<AchievementPanel>();
            panel.Image = UiObject("Image", panelRect.transform).AddComponent<Image>();
            panel.BgImage = panelRect.AddComponent<Image>();
            panel.LockedBG = BlankSprite("locked_bg");
            panel.UnlockedBG = BlankSprite("unlocked_bg");
            // The text component is added before Localize on the same object. Title ends up
            // holding the Localize component, not the text component.
            panel.Title = UiObject("Title", panelRect.transform).AddComponent<TextMeshProUGUI>().gameObject.AddComponent<Localize>();
            panel.Description = UiObject("Description", panelRect.transform).AddComponent<TextMeshProUGUI>().gameObject.AddComponent<Localize>();

            // DisplayService gets a minimum window size of 1280 x 720; AtlasLoader is added with
            // no settings.
            go.AddComponent<DisplayService>().MinWindowSize = new Vector2Int(1280, 720);
            go.AddComponent<AtlasLoader>();

            Engine.AddAsset("GameManager", go);
            return go;
        }

        /// <summary>
        /// Builds three materials with no shader, named after the scheme. For example, "day0" gives
        /// "day0", "day0_2" and "day0_stencil".
        /// </summary>
        private static ColorSchemeData Scheme(string name, Color background) => new ColorSchemeData
        {
            Material = new Material((Shader)null) { name = name },
            Material2 = new Material((Shader)null) { name = name + "_2" },
            MaterialWithStencil = new Material((Shader)null) { name = name + "_stencil" },
            CameraBgColor = background,
        };

        /// <summary>Builds the logo scene's objects, as the scene holds them.</summary>
        public static LogoScene BuildLogoScene(params (string name, float time)[] logos)
        {
            // The canvas stays inactive while LogoScene and its images are wired up, and is
            // switched on only at the end. The scene script therefore first wakes with every field
            // filled.
            var canvas = new GameObject("Canvas", typeof(RectTransform));
            canvas.SetActive(false);
            canvas.AddComponent<Canvas>();
            var logoScene = canvas.AddComponent<LogoScene>();
            logoScene.LogoToShowTime = new SpriteToFloatDict();
            // Each logo becomes a fresh blank sprite that maps to its show time, in the order
            // given. Main passes "studio" for 2 and "engine" for 1.
            foreach (var (name, time) in logos) logoScene.LogoToShowTime[BlankSprite(name)] = time;
            logoScene.Renderer = UiObject("Logo", canvas.transform).AddComponent<Image>();
            // Both logo images start hidden; the overlay image is the only one left active.
            logoScene.Renderer.gameObject.SetActive(false);
            logoScene.RendererExternal = UiObject("ExternalLogo", canvas.transform).AddComponent<Image>();
            logoScene.RendererExternal.gameObject.SetActive(false);
            logoScene.Overlay = UiObject("Overlay", canvas.transform).AddComponent<Image>();
            canvas.SetActive(true);
            return logoScene;
        }
    }
}
