/*
 * Drives the main menu and the game manager wrapper through simulated frames, taps, scroll input
 * and profile changes, then checks scene names, level tile visuals, rail positions and saved data.
 * Each test boots or opens the menu through the MainMenuTest base and writes profile state in the
 * before callback. It then advances time with Engine.Frame or Engine.Run before asserting. The
 * private helpers read the shared Menu handles so that rail and access checks stay short.
 */
using System.IO;
using System.Linq;
using _Project._Scripts.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.U2D;
using Xunit;

namespace _Project._Scripts.Tests
{
    public class MenuTests : MainMenuTest
    {
        private static string ActiveScene => SceneManager.GetActiveScene().name;

        /// <summary>
        /// Level numbers whose tiles report IsAccessible, in the order Menu.Levels yields its keys;
        /// the tests compare the result with ascending arrays such as {1, 5}.
        /// </summary>
        private int[] OpenLevels() => Menu.Levels.Keys.Where(n => Menu.Levels[n].IsAccessible).ToArray();

        /// <summary>
        /// The menu reads scroll input on a frame, so each call sets the wheel delta and then
        /// advances exactly one frame.
        /// </summary>
        private static void Wheel(float y)
        {
            Input.SetScroll(y);
            Engine.Frame();
        }

        private static float X(Component item) => item.transform.position.x;

        /// <summary>
        /// Levels 1 and 14 are both compared with the same x, which shows that the whole level rail
        /// moved as one; card 0 stands for the cards rail.
        /// </summary>
        private void AssertRails(float levels, float card, float tolerance = 0.01f)
        {
            Assert.Equal(levels, X(Menu.Levels[1]), tolerance);
            Assert.Equal(levels, X(Menu.Levels[14]), tolerance);
            Assert.Equal(card, X(Menu.Cards[0]), tolerance);
        }

        [Fact]
        public void WrapperPlaysASoundQuitsLoadsTheNextLevelBehindTheSplashAndResetsProgress()
        {
            SpriteAtlas atlas2 = new SpriteAtlas(), atlas3 = new SpriteAtlas(), requested = null;
            Engine.AddAsset("LevelAtlases/Level_02", atlas2);
            Engine.AddAsset("LevelAtlases/Level_03", atlas3);
            var clip = AudioClip.Create("click", 100, 1, 100, false);
            string log = null;
            var gm = Boot("Level_02");
            Application.logMessageReceived += (text, _, _) => log = text;
            var wrapper = gm.gameObject.AddComponent<GameManagerApiWrapper>();
            wrapper.PlayOneShot(clip);
            // The null clip is played after the real one, and LastOneShot is still expected to be
            // the real clip, so a null one-shot must not replace it.
            wrapper.PlayOneShot(null);
            wrapper.ApplicationQuit();
            Assert.Equal((clip, "Application.Quit"), (gm.SoundService.OneShotAudioSource.LastOneShot, log));

            var splash = gm.SceneService.SplashScreen.gameObject;
            SpriteAtlasManager.RequestAtlas("level", a => requested = a);
            wrapper.NextLevel();
            Engine.Frame();
            gm.SoundService.GameMixer.GetFloat("SfxVolume", out var sfx);
            // Going on from Level_02 loads Level_03 as level number 3, keeps the splash up and
            // sets the mixer's SfxVolume to -144.
            Assert.Equal(("Level_03", 3, true, -144f), (ActiveScene, gm.SceneService.CurrentLevelNumber, splash.activeSelf, sfx));
            SpriteAtlasManager.RequestAtlas("level", a => requested = a);
            Assert.Equal(atlas3, requested);
            Engine.Run(3 / 60f);
            Assert.True(splash.activeSelf);
            Engine.Frame();
            Assert.False(splash.activeSelf);

            // Saving a door state first means Progress holds an entry before the reset, so the
            // empty check shows that the reset cleared it.
            gm.ProfileService.SetLevelObjectState("Level_03", "Door");
            wrapper.ResetProgress();
            Engine.Frame();
            Assert.Empty(ReadData<PlayerProfileData>(gm, "Player.dat").Progress);
            Assert.Equal(("MainMenu", -1), (ActiveScene, gm.SceneService.CurrentLevelNumber));
        }

        [Theory]
        [InlineData(GameMode.Demo, "Level_03", "WishlistScene")]
        [InlineData(GameMode.BigFish_SE, "Level_20", "Authors_SE")]
        [InlineData(GameMode.BigFish_CE, "Level_20", "Level_21")]
        [InlineData(GameMode.Steam, "Level_25", "Authors")]
        public void NextLevelEndsWhereTheGameModeEnds(GameMode mode, string level, string next)
        {
            Boot(level, null, mode).SceneService.SwitchToNextLevel();
            Engine.Run(0.1f);
            Assert.Equal(next, ActiveScene);
        }

        [Fact]
        public void PlayerSelectsAnOpenLevelAndPlaysIt()
        {
            var gm = OpenMainMenu(before: g =>
            {
                // Level 1 is completed with 7 found objects before the menu reads the profile,
                // which opens level 2 but not level 3.
                var first = g.ProfileService.GetLevelProgress(1);
                (first.IsCompleted, first.FoundObjectsCount, first.FoundCollectablesCount) = (true, 7, 5);
            });
            var (l1, l2, l3) = (Menu.Levels[1], Menu.Levels[2], Menu.Levels[3]);
            Assert.Equal(("1", "7/10", Menu.FoundDefault), (l1.LevelNumberText.text, l1.FindablesCount.text, l1.MonitorRenderer.sprite));
            Assert.Equal((true, Menu.Locked), (l3.LockMarker.activeSelf, l3.MonitorImageRenderer.color));
            Assert.Equal((false, Color.white), (l2.LockMarker.activeSelf, l2.MonitorImageRenderer.color));

            // A double tap on the locked level 3 loads nothing, and level 2's monitor shows the
            // Selected sprite.
            Tap(l3, 2);
            Assert.Equal(("MainMenu", Menu.Selected), (ActiveScene, l2.MonitorRenderer.sprite));
            Tap(l1);
            Assert.Equal((Menu.FoundSelected, Menu.Default), (l1.MonitorRenderer.sprite, l2.MonitorRenderer.sprite));

            Tap(Menu.Play);
            Assert.Equal(("Level_01", true), (ActiveScene, gm.SceneService.SplashScreen.gameObject.activeSelf));
        }

        [Fact]
        public void LevelOpensForLevelOneCheatsOrACompletedPreviousLevelButNotInTheDemoAboveThree()
        {
            // With only level 4 completed, level 5 opens because its previous level is done, and
            // level 1 opens with no progress; levels 2 to 4 stay locked.
            OpenMainMenu(before: g => g.ProfileService.GetLevelProgress(4).IsCompleted = true);
            Assert.Equal(new[] { 1, 5 }, OpenLevels());

            // Cheats set to true in ExternalConfig.json opens all 25 levels after a restart, and a
            // double tap on an open level loads it.
            File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "ExternalConfig.json"), "{\"Cheats\": true}");
            Restart();
            Assert.Equal(Enumerable.Range(1, 25), OpenLevels());
            Tap(Menu.Levels[12], 2);
            Assert.Equal("Level_12", ActiveScene);

            // Demo mode opens only levels 1 to 3, and level 4 shows its not-included tape with no
            // count and a hidden screen.
            Restart(GameMode.Demo);
            Assert.Equal(new[] { 1, 2, 3 }, OpenLevels());
            var l4 = Menu.Levels[4];
            Assert.Equal((true, "", false), (l4.NotIncludedTape.activeSelf, l4.FindablesCount.text, l4.MonitorScreenRenderer.enabled));
        }

        [Fact]
        public void WheelAndDragScrollTheLevelRailsWithinTheirBoundsUnlessAWindowIsOpen()
        {
            OpenMainMenu();
            var start = X(Menu.Levels[1]);
            // Scrolling up leaves the rail at its start. Scrolling down moves it left, and after
            // -2 and -1 it ends 40 units left of the start, while the cards rail stays at 200.
            Wheel(1);
            AssertRails(start, 200);
            Wheel(-2);
            Wheel(-1);
            AssertRails(start - 40, 200);

            // Holding the button and moving the mouse with a Mouse X axis of 1 drags the rail 10
            // units back to the right over two frames.
            Input.SetMouseButton(0, true);
            Engine.Frame();
            Input.SetMousePosition(new Vector2(20, 0));
            Input.SetAxis("Mouse X", 1);
            Engine.Run(2 / 60f);
            AssertRails(start - 30, 200);

            // With the settings window open, the wheel moves nothing.
            Tap(Menu.SettingsButton);
            Wheel(-1);
            AssertRails(start - 30, 200);
        }

        [Theory]
        [InlineData(GameMode.BigFish_CE, true)]
        [InlineData(GameMode.Steam, false)]
        public void LockedLevelAboveTwentyShowsTheCollectionHintInBigFishModes(GameMode mode, bool shown)
        {
            OpenMainMenu(mode, g => g.ProfileService.GetLevelProgress(20).FoundCollectablesCount = 5);
            var hint = Menu.Levels[21].CollectionHintTransform.gameObject;
            // Level 20 is not completed, so level 21 is locked. Tapping it shows the hint at 3.4
            // seconds only where shown is true, and the hint is hidden by 4.1 seconds.
            Tap(Menu.Levels[21]);
            Engine.Run(3.4f);
            Assert.Equal(shown, hint.activeSelf);
            Engine.Run(0.7f);
            Assert.Equal((false, Vector3.one), (hint.activeSelf, hint.transform.localScale));
            Tap(Menu.Levels[1]);
            Assert.Equal(Menu.Default, Menu.Levels[21].MonitorRenderer.sprite);
        }

        [Fact]
        public void CardsButtonSwapsTheRailsAndCardCoversFollowTheProfile()
        {
            var gm = OpenMainMenu(before: g => g.ProfileService.CurrentProfile.CollectedCards.Add("card_2"));
            bool[] Covers() => Menu.Cards.Select(c => c.CardCoverImage.gameObject.activeSelf).ToArray();
            Assert.Equal(new[] { true, false, true, true, true }, Covers());

            // After 1.6 seconds the level rail is at 200 and the cards rail at 0, within 4 units.
            // The main UI is hidden, the gallery is shown and the cards sound has played.
            Tap(Menu.ShowCards);
            Engine.Run(1.6f);
            AssertRails(200, 0, 4);
            Assert.Equal((false, true, Menu.CardsSfx), (Menu.Controller.MainMenuUi.activeSelf, Menu.Controller.CardsGalleryUi.activeSelf, gm.SoundService.OneShotAudioSource.LastOneShot));
            Wheel(-0.5f);
            AssertRails(200, -10, 4);

            Tap(Menu.Back);
            Engine.Run(1.6f);
            AssertRails(0, 200, 4);
            Assert.Equal((true, false, Menu.RailSfx), (Menu.Controller.MainMenuUi.activeSelf, Menu.Controller.CardsGalleryUi.activeSelf, gm.SoundService.OneShotAudioSource.LastOneShot));
            Menu.Controller.LevelsRail[0].ScrollOutInstantly();
            Assert.Equal(200f, X(Menu.Levels[1]), 2);

            // A new profile has no collected cards, so every cover shows again.
            gm.ProfileService.CreateProfile("Bob");
            Assert.All(Covers(), Assert.True);
        }
    }
}
