/*
 * Builds the collector's edition window by hand, with achievement, music and wallpaper tabs wired
 * to scriptable assets and two modal windows for success and error, then drives it through clicks
 * and stepped time. The tests check which tab content is active, the achievement panels and their
 * scrolling, and that saving copies a file from streaming assets into a folder under the user's
 * documents. They also check that music tracks play one at a time and that the game music's mixer
 * volume comes back. The collector's edition is the default game mode, and one test boots the
 * Steam mode instead.
 */
using System.IO;
using System.Linq;
using _Project._Scripts.Core;
using _Project._Scripts.Gameplay.UI;
using _Project._Scripts.Gameplay.UI.CE;
using _Project._Scripts.Utils;
using I2.Loc;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static _Project._Scripts.Example.Prefabs;

namespace _Project._Scripts.Tests
{
    public class CollectorsEditionTests : GameTest
    {
        /// <summary>
        /// Parts of the built window, filled by BootWithCeWindow, which each test calls first.
        /// </summary>
        private ModalWindowCE _window;
        private Toggle[] _tabs;
        private GameObject[] _contents;
        private RectTransform _achContent;
        private Scrollbar _scrollbar;
        private AudioSource _player;
        private readonly CollectionAudioSO[] _tracks = new CollectionAudioSO[2];
        private readonly Toggle[] _play = new Toggle[2];
        private readonly Button[] _save = new Button[2];
        private WallpaperView _wallpapers;
        private Image _wallpaper;
        private ModalWindow _error, _success;
        /// <summary>
        /// Folder saved music and wallpapers are expected under, in OST and Images subfolders.
        /// </summary>
        private readonly string _saved;

        public CollectorsEditionTests()
        {
            // The user's documents folder, which every desktop has.
            var documents = Directory.CreateDirectory(Path.Combine(TempFolder, "home", "Documents")).FullName;
            _saved = Path.Combine(documents, "Hidden Town - Collector Edition");
        }

        /// <summary>
        /// Sends a click straight to the control, with no hit test, then runs one frame so that
        /// anything the game does on its next update shows.
        /// </summary>
        private static void Press(IPointerClickHandler control)
        {
            control.OnPointerClick(new PointerEventData(EventSystem.current));
            Engine.Frame();
        }

        /// <summary>
        /// Each modal starts inactive and unparented, so it is open only if the game opens it.
        /// </summary>
        private static ModalWindow Modal(string name)
        {
            var go = UiObject(name, null);
            go.SetActive(false);
            return go.AddComponent<ModalWindow>();
        }

        /// <summary>
        /// Boots the main menu in the given mode and builds the window; tabs and contents are
        /// paired by index, achievements first, then music, then wallpapers.
        /// </summary>
        private void BootWithCeWindow(GameMode mode = GameMode.BigFish_CE)
        {
            Boot("MainMenu", mode: mode);
            _error = Modal("ErrorWindow");
            _success = Modal("SaveSuccessWindow");
            var window = UiObject("CEWindow", null);
            window.SetActive(false);
            _window = window.AddComponent<ModalWindowCE>();

            var achievements = UiObject("Achievements", window.transform);
            var list = achievements.AddComponent<AchievementsList>();
            // The list builds its panels from the same panel prefab the profile service uses to
            // show unlocks.
            list.PanelPrefab = GameManager.Instance.ProfileService.AchievementPanel.GetComponentInChildren<AchievementPanel>(true);
            _achContent = list.ContentTransform = (RectTransform)UiObject("Content", achievements.transform, 800, 0).transform;
            _scrollbar = list.Scrollbar = UiObject("Scrollbar", achievements.transform).AddComponent<Scrollbar>();
            _scrollbar.value = 1;

            var music = UiObject("Music", window.transform);
            _player = music.AddComponent<AudioSource>();
            for (var i = 0; i < 2; i++)
            {
                var track = _tracks[i] = ScriptableObject.CreateInstance<CollectionAudioSO>();
                track.TitleTerm = "App_Name";
                track.StreamingAssetsPath = $"OST/track{i}.mp3";
                // At 44100 samples a second, track 0 lasts 2 s and track 1 lasts 3 s; what a save
                // writes comes from the streaming-assets file, not from the clip.
                track.MusicClip = AudioClip.Create(track.StreamingAssetsPath, (i + 2) * 44100, 2, 44100, false);
                var item = UiObject($"Track{i}", music.transform);
                item.AddComponent<MusicListItem>().TrackDataItem = track;
                UiObject("Title", item.transform).AddComponent<Localize>();
                _play[i] = UiObject("Play", item.transform).AddComponent<Toggle>();
                _save[i] = UiObject("Save", item.transform).AddComponent<Button>();
            }
            var musicList = music.AddComponent<MusicListView>();
            musicList.ErrorPanel = _error;
            musicList.SaveSuccessWindow = _success;

            var wallpapers = UiObject("Wallpapers", window.transform);
            _wallpaper = UiObject("Wallpaper", wallpapers.transform).AddComponent<Image>();
            _wallpapers = wallpapers.AddComponent<WallpaperView>();
            LevelScene.SetField(_wallpapers, "_wallpaperImage", _wallpaper);
            LevelScene.SetField(_wallpapers, "_successModal", _success);
            LevelScene.SetField(_wallpapers, "_errorModal", _error);
            // Three wallpapers, each with a standard sprite named after it and a collector's
            // edition sprite named with _ce added.
            _wallpapers.Wallpapers = new[] { "town", "harbour", "night" }.Select(n =>
            {
                var item = ScriptableObject.CreateInstance<CollectionWallpaperSO>();
                item.WallpaperPath = $"Wallpapers/{n}.png";
                item.UiSprite = BlankSprite(n);
                item.UiSpriteCE = BlankSprite(n + "_ce");
                return item;
            }).ToList();

            _contents = new[] { achievements, music, wallpapers };
            _tabs = _contents.Select(c => UiObject(c.name + "Tab", window.transform).AddComponent<Toggle>()).ToArray();
            for (var i = 0; i < _tabs.Length; i++) _window.TogglesToContent[_tabs[i]] = _contents[i];
        }

        /// <summary>
        /// Puts a source file into streaming assets; creating the folder first lets nested paths
        /// such as OST/track0.mp3 be written.
        /// </summary>
        private static void WriteSource(string relativePath, string content)
        {
            var path = Path.Combine(Application.streamingAssetsPath, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path)!);
            File.WriteAllText(path, content);
        }

        // The {[Path]} parameter as the localization fills it into the success text.
        private static string PathParameter() =>
            LocalizationManager.ParamManagers.Select(p => p.GetParameterValue("Path")).FirstOrDefault(v => v != null);

        /// <summary>
        /// Reads the music volume exposed by the game's mixer, which the tests see lowered while a
        /// track plays and back at 0 afterwards.
        /// </summary>
        private static float MusicVolume()
        {
            GameManager.Instance.SoundService.GameMixer.GetFloat("MusicVolume", out var value);
            return value;
        }

        [Fact]
        public void CollectorsEditionWindowListsAchievementsAndSavesMusicAndWallpapers()
        {
            BootWithCeWindow();
            var profiles = GameManager.Instance.ProfileService;
            // Only track 0 and the harbour wallpaper get source files, so those are the saves that
            // succeed.
            profiles.CurrentProfile.Achievements["ach_l1"] = true;
            WriteSource("OST/track0.mp3", "theme");
            WriteSource("Wallpapers/harbour.png", "harbour");
            profiles.AchievementPanel.GetComponentInChildren<AchievementPanel>(true).Image.gameObject.AddComponent<ImageMaterialSetter>();

            _window.Open();
            Assert.Equal(new[] { true, false, false }, _contents.Select(c => c.activeSelf));
            var panels = _achContent.GetComponentsInChildren<AchievementPanel>();
            Assert.Equal(profiles.AchievementsList.Achievements.Count, panels.Length);
            // The first panel is ach_l1, which is unlocked, so it shows its own sprite on the
            // unlocked background.
            Assert.Equal(("ach_l1", "ach_l1", "unlocked_bg"), (panels[0].Title.Term, panels[0].Image.sprite.name, panels[0].BgImage.sprite.name));
            // The list woke before it had a colour scheme; the one set later reaches its panels.
            var scheme = GameManager.Instance.ColorSchemes.ColorSchemes_[0].NightScheme;
            _achContent.parent.GetComponent<AchievementsList>().SetMaterial(scheme);
            Assert.Same(scheme.Material, panels[0].Image.material);
            // The new profile has ach_l1 locked, and the panels already shown switch to the locked
            // sprites.
            profiles.CreateProfile("Second");
            Assert.Equal(("ach_l1_locked", "locked_bg"), (panels[0].Image.sprite.name, panels[0].BgImage.sprite.name));

            // One row per panel: the content is as high as the rows less its offset.
            var height = _achContent.rect.height;
            // With ten panels, for example, that is 10 × 110 − 600 = 500.
            Assert.Equal(panels.Length * 110 - 600, height);
            // A scroll of -3 over one frame takes the scrollbar from 1 to 0.5 and moves the
            // content by half its height.
            Input.SetScroll(-3);
            Engine.Frame();
            Assert.Equal(0.5f, _scrollbar.value, 3);
            Assert.Equal(height * 0.5f, _achContent.anchoredPosition.y, 2);
            Assert.True(_achContent.anchoredPosition.x > 0);

            Press(_tabs[1]);
            Assert.Equal(new[] { false, true, false }, _contents.Select(c => c.activeSelf));
            // Track 0 is saved as Hidden Town.mp3 in OST with the source's text, and the success
            // window gets the full path as its Path parameter.
            Press(_save[0]);
            var track = Path.Combine(_saved, "OST", "Hidden Town.mp3");
            Assert.Equal("theme", File.ReadAllText(track));
            Assert.True(_success.IsOpened);
            Assert.Equal(track, PathParameter());
            _success.Close();

            Press(_tabs[2]);
            // In the collector's edition the CE sprite shows; Next moves to harbour, whose source
            // exists, so its save writes a 16x9 jpg with the source's contents.
            Assert.Equal("town_ce", _wallpaper.sprite.name);
            _wallpapers.Next();
            _wallpapers.Save();
            var image = Path.Combine(_saved, "Images", "harbour_16x9.jpg");
            Assert.Equal("harbour", File.ReadAllText(image));
            Assert.True(_success.IsOpened);
            Assert.Equal(image, PathParameter());
        }

        [Fact]
        public void MusicPlaysOneTrackAtATimeMovesOnWhenItEndsAndRestoresTheGameMusic()
        {
            BootWithCeWindow();
            _window.Open();
            Press(_tabs[1]);

            // Starting the second track turns the first one's toggle off.
            Press(_play[0]);
            Press(_play[1]);
            Assert.False(_play[0].isOn);

            // The last track ends: the list goes round to the first.
            Engine.Run(_tracks[1].MusicClip.length + 0.1f);
            Assert.Equal(new[] { true, false }, _play.Select(t => t.isOn));
            Assert.Same(_tracks[0].MusicClip, _player.clip);
            Assert.True(_player.isPlaying);
            Assert.Equal(-144f, MusicVolume());

            // Stopping a track stops the player at once, and within 0.6 s the music volume is back
            // at 0.
            Press(_play[0]);
            Assert.False(_player.isPlaying);
            Engine.Run(0.6f);
            Assert.Equal(0f, MusicVolume(), 3);
            // A stopped track does not move on.
            Engine.Run(_tracks[0].MusicClip.length);
            Assert.False(_player.isPlaying);

            // Closing the window stops the track it plays.
            Press(_play[1]);
            _window.Close();
            Engine.Run(0.6f);
            Assert.False(_player.isPlaying);
            Assert.False(_play[1].isOn);
            Assert.Equal(0f, MusicVolume(), 3);
        }

        [Fact]
        public void SavingWithoutTheSourceFileOpensTheErrorWindowAndWallpapersWrapRound()
        {
            // Track 1 has no source file, so saving it opens the error window and not the success
            // one.
            BootWithCeWindow(GameMode.Steam);
            _window.Open();
            Press(_tabs[1]);
            Press(_save[1]);
            Assert.True(_error.IsOpened);
            Assert.False(_success.IsOpened);
            _error.Close();

            // Outside the collector's edition the standard sprites show.
            Press(_tabs[2]);
            Assert.Equal("town", _wallpaper.sprite.name);
            // Prev from the first wallpaper goes round to the last and Next goes back to the
            // first; town has no source file, so its save fails too.
            _wallpapers.Prev();
            Assert.Equal("night", _wallpaper.sprite.name);
            _wallpapers.Next();
            Assert.Equal("town", _wallpaper.sprite.name);
            _wallpapers.Save();
            Assert.True(_error.IsOpened);
            Assert.False(_success.IsOpened);
        }
    }
}
