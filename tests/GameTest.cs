using System;
using System.IO;
using _Project._Scripts.Core;
using _Project._Scripts.Example;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace _Project._Scripts.Tests
{
    /// <summary>
    /// Starts each test from a clean engine, with the data, documents and StreamingAssets folders
    /// in a temporary folder that goes with the test.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly string TempFolder;

        protected GameTest()
        {
            Engine.Reset();
            TempFolder = Directory.CreateTempSubdirectory("game-test").FullName;
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateDirectory(Path.Combine(TempFolder, "config")).FullName);
            Environment.SetEnvironmentVariable("HOME", Directory.CreateDirectory(Path.Combine(TempFolder, "home")).FullName);
            Application.streamingAssetsPath = Path.Combine(TempFolder, "StreamingAssets");
            Directory.CreateDirectory(Application.streamingAssetsPath);
        }

        public void Dispose()
        {
            Engine.Reset();
            Directory.Delete(TempFolder, true);
        }

        /// <summary>
        /// Boots the game with the GameManager prefab into a scene that <paramref name="build"/>
        /// fills when it loads, and runs one frame so the saved settings are applied.
        /// </summary>
        protected static GameManager Boot(string sceneName, Action build = null, GameMode mode = GameMode.Steam)
        {
            Prefabs.BuildGameManager(mode);
            SceneManager.sceneLoaded += (scene, _) =>
            {
                if (scene.name == sceneName) build?.Invoke();
            };
            Engine.Boot(sceneName);
            Engine.Frame();
            return GameManager.Instance;
        }

        /// <summary>A press in one frame and the release in the next, at a screen position.</summary>
        protected static void Click(Vector2 screenPosition)
        {
            Input.SetMousePosition(screenPosition);
            Input.SetMouseButton(0, true);
            Engine.Frame();
            Input.SetMouseButton(0, false);
            Engine.Frame();
        }

        protected static void PressKey(KeyCode key)
        {
            Input.SetKey(key, true);
            Engine.Frame();
            Input.SetKey(key, false);
            Engine.Frame();
        }
    }
}
