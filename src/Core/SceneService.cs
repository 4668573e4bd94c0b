/*
 * Loads scenes either directly or behind a splash screen, and derives level numbers and names from
 * scene names of the form Level_NN. SwitchToNextLevel picks the next scene from the current level
 * number and ends at a wishlist scene in the demo or at an authors scene after the last level.
 * Splash loads run as a coroutine on the GameManager.
 */
using System.Collections;
using _Project._Scripts.Utils;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace _Project._Scripts.Core
{
    public class SceneService : MonoBehaviour
    {
        public CanvasGroup SplashScreen;

        private GameManager _gm;

        public string CurrentSceneName
        {
            // During a splash load this reports the scene being loaded, not the old scene that is
            // still active.
            get => string.IsNullOrEmpty(LoadingLevelName) ? SceneManager.GetActiveScene().name : LoadingLevelName;
        }
        public int CurrentLevelNumber 
        {
            get
            {
                try
                {
                    var scene = SceneManager.GetActiveScene();
                    // Takes the first run of digits in the name, so "Level_07" gives 7. A name
                    // without digits makes int.Parse throw, which yields -1.
                    return int.Parse(System.Text.RegularExpressions.Regex.Match(scene.name, @"\d+").Value);
                }
                catch (System.Exception)
                {
                    return -1;
                }
            }
        }
        
        private string LoadingLevelName { get; set; }

        public void Init(GameManager gm)
        {
            _gm = gm;
        }

        /// <summary>
        /// Checks run in order: the demo stops after level 3, BigFish_SE after 20 and every other
        /// mode after 25. Leaving Level_20 in BigFish_SE loads Authors_SE.
        /// </summary>
        public void SwitchToNextLevel()
        {
            var nextLevel = CurrentLevelNumber + 1;

            if (_gm.IsDemo && nextLevel > 3)
            {
                SwitchScene("WishlistScene", true);
                 return;
            }
            
            if (nextLevel > 20 && _gm.Config.Mode == GameMode.BigFish_SE)
            {
                SwitchScene("Authors_SE", true); 
                return;
            }

            if (nextLevel > 25)
            {
                SwitchScene("Authors", true); 
                return;
            }

            SwitchScene(GetLevelName(nextLevel), true);
        }

        public void SwitchScene(string sceneName, bool useSplashScreen = false)
        {
            if (useSplashScreen)
            {
                _gm.StartCoroutine(AsyncLoadCoroutine(sceneName));
            }
            else
            {
                SceneManager.LoadScene(sceneName);
            }
        }

        public string GetLevelName(int lvlNumber)
        {
            // Pads single digits: 7 gives "Level_07" and 12 gives "Level_12".
            return lvlNumber >= 10 ? $"Level_{lvlNumber}" : $"Level_0{lvlNumber}";
        }
        private void SetSplashScreenActive(bool isActive)
        {
            SplashScreen.gameObject.SetActive(isActive);
        }
        
        /// <summary>
        /// Waits one frame after showing the splash before loading starts, and three frames after
        /// unloading unused assets before hiding it. Sfx is muted only for scene names containing
        /// "Level".
        /// </summary>
        private IEnumerator AsyncLoadCoroutine(string sceneName)
        {
            if (sceneName.Contains("Level"))
            {
                _gm.SoundService.MuteSfx();
            }
            SetSplashScreenActive(true);
            
            LoadingLevelName = sceneName;
            
            _gm.GetComponent<AtlasLoader>().ReleaseCurrentAtlas();

            yield return null;
            
            var loadHandler = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Single);
            loadHandler.allowSceneActivation = true;
            
            while (!loadHandler.isDone)
            {
                yield return null;
            }

            LoadingLevelName = "";
            
            Resources.UnloadUnusedAssets();
            for (var i = 0; i < 3; i++)
            {
                yield return null; 
            }

            SetSplashScreenActive(false);
        }
    }
}
