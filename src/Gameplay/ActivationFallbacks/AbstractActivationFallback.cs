/*
 * Base for actions run in place of an activation. A fallback applies to a trigger when either side
 * uses the Any layer or their layer flags share a bit, and Execute performs it.
 */
using _Project._Scripts.Gameplay.ActivationTriggers;
using UnityEngine;

namespace _Project._Scripts.Gameplay.ActivationFallbacks
{
    public abstract class AbstractActivationFallback : MonoBehaviour
    {
        [SerializeField] private TriggerLayer _triggerLayer;

        public TriggerLayer TriggerLayer => _triggerLayer;

        public bool IsApplicable(IInteractionTrigger trigger)
        {
            return _triggerLayer == TriggerLayer.Any ||
                   trigger.TriggerLayer == TriggerLayer.Any ||
                   (_triggerLayer & trigger.TriggerLayer) != 0;
        }

        public abstract void Execute();
    }
}
