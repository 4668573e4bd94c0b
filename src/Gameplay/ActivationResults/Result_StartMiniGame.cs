using _Project._Scripts.Gameplay.Minigames;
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
        }
    }
}
