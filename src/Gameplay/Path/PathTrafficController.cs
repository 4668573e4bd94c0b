/*
 * Swaps which obstacles block and which are open, with an overlap during which all of them block.
 * Calls made while a swap is running are ignored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace _Project._Scripts.Gameplay.Path
{
    public class PathTrafficController : MonoBehaviour
    {
        public List<PathObstacle> Obstacles;

        public float SwitchDelay = 2f;

        private Coroutine _switchTrafficCoroutine;

        public void SwitchTraffic()
        {
            if (_switchTrafficCoroutine != null)
            {
                return;
            }

            _switchTrafficCoroutine = StartCoroutine(SwitchTrafficCoroutine());
        }

        private IEnumerator SwitchTrafficCoroutine()
        {
            // States are captured before any change. The open obstacles close at once and the
            // blocking ones open only after SwitchDelay, so every listed obstacle blocks during
            // that delay.
            var blockingObstacles = Obstacles.FindAll(o => o.IsBlockingPath);
            var openObstacles = Obstacles.FindAll(o => !o.IsBlockingPath);
            openObstacles.ForEach(o => { o.SwitchBlockingState(); });
            yield return new WaitForSeconds(SwitchDelay);
            blockingObstacles.ForEach(o => { o.SwitchBlockingState(); });
            _switchTrafficCoroutine = null;
        }
    }
}
