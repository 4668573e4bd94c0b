/*
 * On Awake, runs the configured actions only when the game manager's current mode equals the
 * chosen GameMode, so GameManager.Instance must already exist by then.
 */
using _Project._Scripts.Core;
using UnityEngine;
using UnityEngine.Events;

namespace _Project._Scripts.Utils
{
    public class InvokeForGameMode : MonoBehaviour
    {
        public GameMode GameMode;

        public UnityEvent Actions;

        private void Awake()
        {
            if (GameManager.Instance.Config.Mode == GameMode)
            {
                Actions.Invoke();
            }
        }
    }
}
