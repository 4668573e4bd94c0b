/*
 * Base component for an action a trigger runs, filtered by the same layer-overlap rule as
 * requirements. ExecuteImmediately falls back to Execute and is what triggers call in Start when
 * they replay saved state.
 */
using _Project._Scripts.Gameplay.ActivationTriggers;
using UnityEngine;

namespace _Project._Scripts.Gameplay.ActivationResults
{
    public abstract class AbstractActivationResult : MonoBehaviour, IInteractionResult
    {
        [SerializeField] private TriggerLayer _triggerLayer;
        public TriggerLayer TriggerLayer => _triggerLayer;
        
        
        public abstract void Execute();

        public virtual void ExecuteImmediately()
        {
            Execute();
        }
        
        public bool IsApplicable(IInteractionTrigger trigger)
        {
            return _triggerLayer == TriggerLayer.Any 
                   || trigger.TriggerLayer == TriggerLayer.Any 
                   || (_triggerLayer & trigger.TriggerLayer) != 0;
        }
    }
}
