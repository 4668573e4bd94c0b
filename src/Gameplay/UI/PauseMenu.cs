/*
 * Holds the LevelController passed to Init. It resets the current scene's progress in the active
 * profile, saves that profile and reloads the scene through the GameManager services.
 */
using _Project._Scripts.Core;
using UnityEngine;

namespace _Project._Scripts.Gameplay.UI
{
    public class PauseMenu : MonoBehaviour
    {
        private LevelController _lc;

        public void Init(LevelController lc)
        {
            _lc = lc;
        }

        public void ResetLevelProgress()
        {
            GameManager gm = GameManager.Instance;
            // Progress is reset and saved before the scene switch.
            gm.ProfileService.ResetLevelProgress(gm.SceneService.CurrentSceneName);
            gm.ProfileService.SaveCurrentProfile();
            gm.SceneService.SwitchScene(gm.SceneService.CurrentSceneName, true);
        }
    }
}
