/*
 * Boots the game and checks what start-up produces: the data folder and files, the default
 * profile, and settings applied one frame later. It also covers a single GameManager, merging of
 * the external config, the language choice, per-mode data paths and the logo sequence. Every test
 * collects logged errors and exceptions through OnLog, subscribed in the constructor, and asserts
 * on that list. WriteConfig must run before booting, because boot reads ExternalConfig.json from
 * streaming assets.
 */
using System.Collections.Generic;
using System.IO;
using _Project._Scripts.Core;
using _Project._Scripts.Example;
using _Project._Scripts.Gameplay.UI;
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace _Project._Scripts.Tests
{
    public class StartupTests : GameTest
    {
        /// <summary>
        /// Only Error and Exception messages are kept; warnings and plain logs are ignored.
        /// </summary>
        private readonly List<string> _errors = new List<string>();

        public StartupTests()
        {
            Application.logMessageReceived += OnLog;
        }

        private void OnLog(string text, string trace, LogType type)
        {
            if (type == LogType.Error || type == LogType.Exception) _errors.Add(text);
        }

        /// <summary>
        /// Expected data path under TempFolder's config folder, built from the company name and the
        /// app name. The default argument is the standard game title.
        /// </summary>
        private string DataFolder(string appName = "Hidden Town") =>
            Path.Combine(TempFolder, "config", "DalvetraEntertainment", Application.companyName, appName);

        private void WriteConfig(string json) =>
            File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "ExternalConfig.json"), json);

        [Fact]
        public void StartUpMakesOneGameManagerWithItsDataAndAppliesTheSettingsAFrameLater()
        {
            // A valid empty config avoids the load error that a missing file causes, so the error
            // list can stay empty.
            WriteConfig("{}");
            Prefabs.BuildGameManager();
            Engine.Boot("Level_01");
            var gm = GameManager.Instance;

            Assert.Equal("Hidden Town", gm.GameTitle);
            Assert.Equal(DataFolder(), gm.AppDataPath);
            Assert.True(File.Exists(Path.Combine(DataFolder(), "Player.dat")));
            Assert.True(File.Exists(Path.Combine(DataFolder(), "common.dat")));
            Assert.Equal("Player", gm.ProfileService.CurrentProfile.Name);
            // Before the first frame, the mixer has no MusicVolume set and the common settings are
            // still null.
            Assert.False(gm.SoundService.GameMixer.GetFloat("MusicVolume", out _));

            var settings = gm.ProfileService.CommonGameData.Settings;
            Assert.Null(settings);
            // One frame later the settings exist and have been applied to the mixer, screen,
            // vsync, language and cursor.
            Engine.Frame();

            Assert.Empty(_errors);
            Assert.True(gm.SoundService.GameMixer.GetFloat("MusicVolume", out var music));
            Assert.Equal(0f, music);
            Assert.True(Screen.fullScreen);
            Assert.Equal(0, QualitySettings.vSyncCount);
            Assert.Equal("en", LocalizationManager.CurrentLanguageCode);
            Assert.Equal(gm.ProfileService.CursorTexture, Cursor.Current);
            // The saved language code is upper case, while the localization manager reports lower
            // case.
            Assert.Contains("\"LangCode\":\"EN\"", File.ReadAllText(Path.Combine(DataFolder(), "common.dat")));

            // A second GameManager is rejected: only the first survives as Instance, and an error
            // is logged.
            Object.Instantiate(Resources.Load("GameManager"));
            Engine.Frame();
            Assert.Single(Object.FindObjectsOfType<GameManager>());
            Assert.Same(gm, GameManager.Instance);
            Assert.Contains("GameController Instance was already instantiated!", _errors);
        }

        [Fact]
        public void ExternalConfigIsMergedAndTheForcedLanguageWins()
        {
            // The default language is stored in the settings as given, but the forced language is
            // what localization uses, in lower case.
            WriteConfig("{\"Cheats\":true,\"Copyright\":\"(c) Test\",\"DefaultLangCode\":\"de\",\"ForceSingleLangCode\":\"RU\",\"Logos\":[\"a.png\"]}");
            var gm = Boot("MainMenu");

            Assert.True(gm.Config.CheatsEnabled);
            Assert.Equal("(c) Test", gm.Config.Copyright);
            Assert.Equal("de", gm.Config.DefaultLangCode);
            Assert.True(gm.Config.ForceSingleLang);
            Assert.Equal(new[] { "a.png" }, gm.ExternalConfig.Logos);
            Assert.Equal("de", gm.ProfileService.CommonGameData.Settings.LangCode);
            Assert.Equal("ru", LocalizationManager.CurrentLanguageCode);
        }

        [Fact]
        public void UnknownLanguageCodesInTheExternalConfigAreIgnored()
        {
            // Codes the game does not know are dropped: the default stays EN and no single
            // language is forced.
            WriteConfig("{\"DefaultLangCode\":\"xx\",\"ForceSingleLangCode\":\"yy\"}");
            var gm = Boot("MainMenu");

            Assert.Equal("EN", gm.Config.DefaultLangCode);
            Assert.False(gm.Config.ForceSingleLang);
            Assert.Equal("en", LocalizationManager.CurrentLanguageCode);
        }

        [Fact]
        public void MissingOrBrokenExternalConfigLogsAnErrorAndKeepsTheDefaults()
        {
            // No config file is written here, so loading fails with a logged error and the
            // defaults stay.
            var gm = Boot("MainMenu");
            Assert.Contains(_errors, e => e.Contains("failed to load external config file"));
            Assert.False(gm.Config.CheatsEnabled);
            Assert.Empty(gm.ExternalConfig.Logos);

            Engine.Reset();
            Application.logMessageReceived += OnLog;
            // The list is cleared so that only the broken-file boot's errors are counted.
            _errors.Clear();
            WriteConfig("{ not json");
            gm = Boot("MainMenu");
            Assert.Contains(_errors, e => e.Contains("failed to load external config file"));
            Assert.Equal("EN", gm.Config.DefaultLangCode);
        }

        [Fact]
        public void TheLastUsedProfileIsLoadedAndTheModeNamesTheDataFiles()
        {
            var gm = Boot("MainMenu");
            // Creating a profile makes it the last used one, so the next boot loads it.
            gm.ProfileService.CreateProfile("Bob");
            Engine.Reset();
            gm = Boot("MainMenu");
            Assert.Equal("Bob", gm.ProfileService.CurrentProfile.Name);

            // A broken common data file is logged and the game starts with fresh common data.
            Engine.Reset();
            File.WriteAllText(Path.Combine(DataFolder(), "common.dat"), "broken");
            Assert.Equal("Player", Boot("MainMenu").ProfileService.CurrentProfile.Name);

            Engine.Reset();
            // The mode changes file names: Demo writes common_demo.dat. The CE mode uses another
            // app folder plus a CE subfolder and a different title. The SE mode uses the default
            // folder plus SE.
            gm = Boot("MainMenu", mode: GameMode.Demo);
            Assert.True(File.Exists(Path.Combine(gm.AppDataPath, "common_demo.dat")));

            Engine.Reset();
            gm = Boot("MainMenu", mode: GameMode.BigFish_CE);
            Assert.Equal(Path.Combine(DataFolder("Hidden Town - Collector Edition"), "CE"), gm.AppDataPath);
            Assert.Equal("Hidden Town - Collector Edition", gm.GameTitle);

            Engine.Reset();
            gm = Boot("MainMenu", mode: GameMode.BigFish_SE);
            Assert.Equal(Path.Combine(DataFolder(), "SE"), gm.AppDataPath);
        }

        [Fact]
        public void LogoSceneShowsReadableExternalLogosThenBuiltInOnesSkippingOnClickThenLoadsMainMenu()
        {
            // Three external logos are listed: partner.png gets a short binary buffer, broken.png
            // is plain text, and missing.png is never written. Only partner is expected to
            // display, with a texture 64 wide.
            var png = new byte[33];
            new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 0, 64, 0, 0, 0, 32 }.CopyTo(png, 0);
            File.WriteAllBytes(Path.Combine(Application.streamingAssetsPath, "partner.png"), png);
            File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "broken.png"), "not an image");
            WriteConfig("{\"Logos\":[\"broken.png\",\"partner.png\",\"missing.png\"]}");
            LogoScene logoScene = null;
            // The scene is given two built-in logos, studio and engine, each lasting 2 seconds.
            Boot("LogoScene", () => logoScene = Prefabs.BuildLogoScene(("studio", 2f), ("engine", 2f)));

            Assert.Equal("partner", logoScene.RendererExternal.sprite.name);
            Assert.Equal(64, logoScene.RendererExternal.sprite.texture.width);
            Assert.Single(_errors);

            // The error count grows from one to two as the sequence moves on, and the external
            // renderer is switched off before the built-in logos show.
            Engine.Run(3.8f);
            Assert.Equal(2, _errors.Count);
            Assert.False(logoScene.RendererExternal.gameObject.activeSelf);
            Assert.Equal("studio", logoScene.Renderer.sprite.name);

            // A click skips the current built-in logo, so engine shows within 0.3 s. When it
            // finishes, MainMenu becomes the active scene.
            Click(new Vector2(10, 10));
            Engine.Run(0.3f);
            Assert.Equal("engine", logoScene.Renderer.sprite.name);

            Engine.Run(2.8f);
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        }
    }
}
