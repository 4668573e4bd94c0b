/*
 * Gives UI events simple actions and forwards each one to the GameManager singleton. The singleton
 * is looked up on first use and then cached.
 */
using UnityEngine;

namespace _Project._Scripts.Core
{
    public class GameManagerApiWrapper : MonoBehaviour
    {
        GameManager _gmRef;
        GameManager Gm
        {
            get
            {
                if (_gmRef == null)
                {
                    _gmRef = GameManager.Instance;
                }

                return _gmRef;
            }
        }

        public void SwitchScene(string sceneName)
        {
            Gm.SceneService.SwitchScene(sceneName, true);
        }

        public void ApplicationQuit()
        {
            Gm.ApplicationQuit();
        }

        /// <summary>
        /// Progress is cleared and saved before the scene switch, so MainMenu loads with the reset
        /// profile.
        /// </summary>
        public void ResetProgress()
        {
            Gm.ProfileService.ResetAllProgress();
            Gm.ProfileService.SaveCurrentProfile();
            SwitchScene("MainMenu");
        }

        /// <summary>
        /// A null clip is skipped, so an event with no assigned clip plays nothing.
        /// </summary>
        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null)
            {
                Gm.SoundService.PlayOneShot(clip);
            }
        }

        public void NextLevel()
        {
            Gm.SceneService.SwitchToNextLevel();
        }
    }
}
