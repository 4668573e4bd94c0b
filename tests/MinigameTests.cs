using _Project._Scripts.Gameplay.Minigames;
using UnityEngine;
using Xunit;

namespace _Project._Scripts.Tests
{
    public class MinigameTests
    {
        public MinigameTests() => Engine.Reset();

        [Fact]
        public void RhythmElementScoresTwoOneOrNothingByTiming()
        {
            var element = new RhythmGameElement { PerfectTime = 1f, PerfectRange = 0.1f, NormalRange = 0.3f };

            Assert.Equal(2, element.GetPoints(1.05f));
            Assert.Equal(1, element.GetPoints(0.8f));
            Assert.Equal(0, element.GetPoints(1.5f));
        }
    }
}
