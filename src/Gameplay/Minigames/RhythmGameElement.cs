/*
 * Scores one rhythm step by how far the input time lands from PerfectTime.
 */
using System;

namespace _Project._Scripts.Gameplay.Minigames
{
    [Serializable]
    public class RhythmGameElement
    {
        public float Duration;
        public float PerfectTime;
        public float PerfectRange;
        public float NormalRange;

        /// <summary>
        /// For example, with PerfectTime 1, PerfectRange 0.1 and NormalRange 0.3, input at 1.05
        /// scores 2, at 1.2 scores 1 and at 1.5 scores 0.
        /// </summary>
        public int GetPoints(float inputTime)
        {
            if (Math.Abs(PerfectTime - inputTime) <= PerfectRange)
            {
                return 2;
            }

            if (Math.Abs(PerfectTime - inputTime) <= NormalRange)
            {
                return 1;
            }

            return 0;
        }
    }
}
