/*
 * Starts the game as Unity would: builds the GameManager prefab, boots into the logo scene, runs
 * frames until the main menu is loaded, and prints what happened.
 */
using System;
using System.IO;
using System.Linq;
using _Project._Scripts.Core;
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace _Project._Scripts.Example
{
    public static class Program
    {
        public const string LogoSceneName = "LogoScene";

        public static void Main()
        {
            // The prefab must exist before Boot, because booting builds the game from it.
            Prefabs.BuildGameManager();
            // Subscribed before Boot so the handler also sees the first scene load. Each time the
            // logo scene loads, its objects are built with two logos: "studio" shown for 2 and
            // "engine" for 1.
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                Console.WriteLine($"> scene loaded: {scene.name}");
                if (scene.name == LogoSceneName) Prefabs.BuildLogoScene(("studio", 2f), ("engine", 1f));
            };

            Engine.Boot(LogoSceneName);
            // Runs at most 60 * 60 = 3600 frames and stops at the first frame where "MainMenu" is
            // the active scene. If it never loads, the report below still prints, with whatever
            // scene is active by then.
            for (var frame = 0; frame < 60 * 60 && SceneManager.GetActiveScene().name != "MainMenu"; frame++) Engine.Frame();

            var gm = GameManager.Instance;
            var profile = gm.ProfileService.CurrentProfile;
            var settings = gm.ProfileService.CommonGameData.Settings;
            gm.SoundService.GameMixer.GetFloat("MusicVolume", out var music);
            gm.SoundService.GameMixer.GetFloat("SfxAllVolume", out var sfx);
            Console.WriteLine($"> game title: {gm.GameTitle}");
            Console.WriteLine($"> data folder: {gm.AppDataPath}");
            // A profile is stored as <name>.dat directly inside AppDataPath, which is the same
            // folder the next line lists.
            Console.WriteLine($"> profile: {profile.Name} ({Path.Combine(gm.AppDataPath, profile.Name + ".dat")})");
            Console.WriteLine($"> files: {string.Join(", ", Directory.GetFiles(gm.AppDataPath).Select(Path.GetFileName))}");
            Console.WriteLine($"> language: {LocalizationManager.CurrentLanguageCode}, music {music} dB, sfx {sfx} dB, " +
                              $"fullscreen {Screen.fullScreen}, vsync {QualitySettings.vSyncCount}, saved language {settings.LangCode}");
            Console.WriteLine($"> active scene after {Time.frameCount} frames: {SceneManager.GetActiveScene().name}");
        }
    }
}
