/*
 * Result that starts its MiniGame and hands it the CameraControlsModule from the LevelController's
 * game camera. The controller is looked up in Start, so Execute relies on Start having run first.
 */
using _Project._Scripts.Gameplay.Minigames;
using _Project._Scripts.Gameplay.UI;
using UnityEngine;

namespace _Project._Scripts.Gameplay.ActivationResults
{
    public class Result_StartMiniGame : AbstractActivationResult
    {
        public MiniGame MiniGame;

        private LevelController _lc;

        private void Start()
        {
            _lc = FindObjectOfType<LevelController>();
        }

        public override void Execute()
        {
            MiniGame.StartMiniGame(_lc.GameCamera.GetComponent<CameraControlsModule>());
        }
    }
}
