/*
 * Result that invokes a UnityEvent, either at once or after Delay seconds through a coroutine.
 * Because ExecuteImmediately inherits Execute, the delay also applies when saved state is
 * replayed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;


namespace _Project._Scripts.Gameplay.ActivationResults
{
    public class Result_UnityEvent : AbstractActivationResult
    {
        public UnityEvent Event;
        public float Delay;

        private Coroutine _delayCoroutine;
        
        public override void Execute()
        {
            if (Delay > 0)
            {
                // While a delayed call is pending, further runs are dropped rather than queued.
                if (_delayCoroutine == null)
                    _delayCoroutine = StartCoroutine(DelayCoroutine());
            }
            else
            {
                Event.Invoke();
            }
        }

        private IEnumerator DelayCoroutine()
        {
            yield return new WaitForSeconds(Delay);
            Event.Invoke();
            _delayCoroutine = null;
        }
    }
}
