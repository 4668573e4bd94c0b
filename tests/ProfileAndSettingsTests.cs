/*
 * Drives the main menu's profile and settings windows with simulated taps and key presses, then
 * checks both what the screen shows and what was written to disk. The disk checks cover the
 * per-profile .dat files and common.dat, read back through ReadData. Each test starts from
 * OpenMainMenu, which returns the game manager; some tests pass a before callback that creates a
 * second profile or changes settings before the menu appears. Assertions compare tuples so one
 * failure reports several related values at once. The settings test restarts the game and runs the
 * same AssertApplied checks again, so it shows that values are reloaded and not only applied once.
 */
using System.IO;
using System.Linq;
using _Project._Scripts.Core;
using I2.Loc;
using TMPro;
using UnityEngine;
using Xunit;

namespace _Project._Scripts.Tests
{
    public class ProfileAndSettingsTests : MainMenuTest
    {
        /// <summary>
        /// Label of the first TextMeshProUGUI under the profile button; its localized prefix
        /// changes with the language, as the Russian check in the settings test relies on.
        /// </summary>
        private string ProfileButtonText => Menu.ProfileButton.GetComponentInChildren<TextMeshProUGUI>().text;

        /// <summary>
        /// One flag per slot: true when the first Image found on the slot or its children, inactive
        /// ones included, is enabled, which the tests read as that slot's selection mark.
        /// </summary>
        private bool[] SelectedSlots => Menu.Slots.Select(s => s.GetComponentInChildren<UnityEngine.UI.Image>(true).enabled).ToArray();

        [Fact]
        public void PlayerCreatesAProfileAndChangesBack()
        {
            // A fresh start has only the default profile "Player": slot 0 shows it and is marked,
            // and slot 1 is hidden.
            var gm = OpenMainMenu();
            Assert.Equal("Profile: Player", ProfileButtonText);
            Tap(Menu.ProfileButton);
            Assert.Equal(("Player", false), (Menu.Slots[0].Text.text, Menu.Slots[1].gameObject.activeSelf));
            Assert.Equal(new[] { true, false }, SelectedSlots);

            Tap(Menu.New);
            // The name window opens with Confirm disabled because the input is still empty.
            Assert.Equal((true, false), (Menu.NameWindow.IsOpened, Menu.NameConfirm.interactable));
            Menu.NameInput.text = "Bob";
            Tap(Menu.NameConfirm);
            Assert.Equal(("Bob", "Profile: Bob"), (gm.ProfileService.CurrentProfile.Name, ProfileButtonText));
            Assert.True(File.Exists(Path.Combine(gm.AppDataPath, "Bob.dat")));
            // One second of engine time lets the profiles window finish closing after the new
            // profile is made current.
            Engine.Run(1f);
            Assert.False(Menu.ProfilesWindow.IsOpened);

            Tap(Menu.ProfileButton);
            // With two profiles, slot 1 holds the new one and New is disabled; after a deletion
            // back to one profile, the delete test sees New enabled again.
            Assert.Equal(("Bob", false), (Menu.Slots[1].Text.text, Menu.New.interactable));
            Assert.Equal(new[] { false, true }, SelectedSlots);
            Tap(Menu.Slots[0].Button);
            Tap(Menu.ConfirmSelection);
            // Selecting slot 0 and confirming switches back to Player and records it as
            // LastUsedProfile in common.dat.
            Assert.Equal(("Player", "Player"), (gm.ProfileService.CurrentProfile.Name, ReadData<CommonGameData>(gm, "common.dat").LastUsedProfile));
        }

        [Fact]
        public void ConfirmIsOfferedOnlyForAValidNewNameAndEnterConfirmsIt()
        {
            var gm = OpenMainMenu();
            Tap(Menu.ProfileButton);
            Tap(Menu.New);
            // Invalid names are blank after trimming, a case-insensitive clash with the existing
            // "Player", 11 characters, and "!" or "/". Valid names are exactly 10 characters, and
            // surrounding spaces with a non-ASCII letter and a digit.
            foreach (var (name, valid) in new[]
                     {
                         ("   ", false), ("pLAYER", false), ("Abcdefghijk", false), ("Bob!", false), ("Bob/", false),
                         ("Abcdefghij", true), (" Zoë7 ", true),
                     })
            {
                Menu.NameInput.text = name;
                // The name is part of the tuple so a failure shows which case broke; the tooltip
                // is expected only for invalid names that are not blank, so an empty or all-space
                // input just disables Confirm.
                Assert.Equal((name, valid, !valid && name.Trim() != ""), (name, Menu.NameConfirm.interactable, Menu.Tooltip.activeSelf));
            }

            Menu.NameInput.text = "Bob";
            // Return confirms the name the same way the Confirm button does.
            PressKey(KeyCode.Return);
            Assert.Equal("Bob", gm.ProfileService.CurrentProfile.Name);
        }

        [Fact]
        public void DeletingTheCurrentProfileInTheMenuReopenedAfterALevelAsksFirstAndChangesToTheOtherOne()
        {
            // The callback creates Bob before the menu opens, and Bob is then the current profile.
            var gm = OpenMainMenu(before: g => g.ProfileService.CreateProfile("Bob"));
            Tap(Menu.Play);
            // Playing a level and switching back to MainMenu, then running 2.2 seconds, reaches
            // the menu as it is reopened after a level.
            gm.SceneService.SwitchScene("MainMenu", true);
            Engine.Run(2.2f);
            Tap(Menu.ProfileButton);
            Tap(Menu.Delete);
            // Deleting the current profile opens the confirmation window first and leaves Bob
            // current until it is confirmed.
            Assert.Equal((true, "Bob"), (Menu.DeleteWindow.IsOpened, gm.ProfileService.CurrentProfile.Name));

            Tap(Menu.DeleteConfirm);
            Assert.Equal(("Player", "Profile: Player"), (gm.ProfileService.CurrentProfile.Name, ProfileButtonText));
            Assert.False(File.Exists(Path.Combine(gm.AppDataPath, "Bob.dat")));
            Assert.Equal(new[] { "Player" }, ReadData<CommonGameData>(gm, "common.dat").ProfileNames);
            // With one profile left, Delete is disabled, slot 1 is hidden and New is enabled
            // again.
            Assert.Equal((false, false, true), (Menu.Delete.interactable, Menu.Slots[1].gameObject.activeSelf, Menu.New.interactable));
        }

        [Fact]
        public void AProfileThatCannotBeReadOpensTheErrorWindow()
        {
            var gm = OpenMainMenu(before: g => g.ProfileService.CreateProfile("Bob"));
            // Player.dat is overwritten with text that cannot be read as profile data.
            File.WriteAllText(Path.Combine(gm.AppDataPath, "Player.dat"), "broken");
            Tap(Menu.ProfileButton);
            Tap(Menu.Slots[0].Button);
            Tap(Menu.ConfirmSelection);
            // The failed switch keeps Bob as the current profile and reports the failure in the
            // error window.
            Assert.Equal(("Bob", true), (gm.ProfileService.CurrentProfile.Name, Menu.ErrorWindow.IsOpened));
            Assert.Equal("Sorry, the profile could not be changed.", Menu.ErrorWindow.MainText.text);
        }

        [Fact]
        public void SettingsChangeTheGameAndAreKeptForTheNextStart()
        {
            var gm = OpenMainMenu();
            // Defaults are fullscreen and the profile service's cursor texture.
            Assert.Equal((true, gm.ProfileService.CursorTexture), (Screen.fullScreen, Cursor.Current));
            Tap(Menu.SettingsButton);
            // Option order sets the indexes used below: 1 is Russian and 2 is German.
            Assert.Equal(new[] { "English", "Русский", "Deutsch", "Português (Brasil)", "Español", "简体中文" }, Menu.Language.options.Select(o => o.text));

            // Toggles are flipped by tapping them; the dropdown and sliders are set by value.
            Menu.Language.value = 1;
            Menu.Music.value = 0.5f;
            Menu.Sfx.value = 0f;
            Tap(Menu.Fullscreen);
            Tap(Menu.VSync);
            Tap(Menu.SystemCursor);
            Tap(Menu.Dark);
            // The language change takes effect on the menu at once, without a restart.
            Assert.Equal("Профиль: Player", ProfileButtonText);
            AssertApplied(gm);

            // Restart returns a new game manager, so the second AssertApplied checks the settings
            // loaded from common.dat.
            gm = Restart();
            Tap(Menu.SettingsButton);
            Assert.Equal((1, true, true), (Menu.Language.value, Menu.VSync.isOn, Menu.Dark.isOn));
            AssertApplied(gm);
        }

        /// <summary>
        /// Checks the same applied and saved values after the first change and again after the
        /// restart.
        /// </summary>
        private void AssertApplied(GameManager gm)
        {
            var mixer = gm.SoundService.GameMixer;
            mixer.GetFloat("MusicVolume", out var music);
            mixer.GetFloat("AudioPlayerVolume", out var player);
            mixer.GetFloat("SfxAllVolume", out var sfx);
            // A 0.5 slider maps to 20·log10(0.5) ≈ -6.02 dB, and the music slider drives both the
            // music and the audio player groups.
            Assert.Equal(-6.02f, music, 0.01f);
            Assert.Equal(-6.02f, player, 0.01f);
            // A slider at 0 is expected at -144 dB, not the negative infinity that 20·log10(0)
            // would give.
            Assert.Equal(-144f, sfx);
            // Windowed mode is expected at 1280x720, VSync as one vSyncCount, and the system
            // cursor as a null custom cursor.
            Assert.Equal(("ru", false, 1280, 720, 1, null), (LocalizationManager.CurrentLanguageCode, Screen.fullScreen, Screen.width, Screen.height, QualitySettings.vSyncCount, Cursor.Current));
            // The dark toggle is expected to put the night material of color scheme 1 on the menu
            // background.
            Assert.Equal(gm.ColorSchemes.ColorSchemes_[1].NightScheme.Material, Menu.Background.material);
            var settings = ReadData<CommonGameData>(gm, "common.dat").Settings;
            Assert.Equal(("ru", 0.5f, 0f, false, true, true, true), (settings.LangCode, settings.SoundSettings.MusicVolume, settings.SoundSettings.SfxVolume,
                settings.ScreenSettings.IsFullscreenMode, settings.ScreenSettings.IsVSyncOn, settings.IsSystemCursor, settings.IsDarkColorScheme));
        }

        [Fact]
        public void ForcedSingleLanguageWinsOverTheSavedOneAndLocksTheList()
        {
            // The external config in streaming assets forces German before the menu opens.
            File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "ExternalConfig.json"), "{\"ForceSingleLangCode\": \"de\"}");
            var gm = OpenMainMenu(before: g =>
            {
                // Russian is saved and applied in the callback, so the assertion shows that the
                // forced code overrides it.
                g.ProfileService.CommonGameData.Settings.LangCode = "ru";
                g.ProfileService.ApplyGameSettings();
            });
            Tap(Menu.SettingsButton);
            // German is index 2 in the list, and the dropdown is locked.
            Assert.Equal(("de", false, 2), (LocalizationManager.CurrentLanguageCode, Menu.Language.interactable, Menu.Language.value));
        }
    }
}
