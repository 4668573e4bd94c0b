/*
 * Base component for a condition that a trigger checks before acting. It holds a met flag and a
 * layer mask, and subclasses drive it through the protected IsMet setter. IsApplicable accepts a
 * trigger when either side is Any or the two masks share a bit.
 */
using _Project._Scripts.Gameplay.ActivationTriggers;
using UnityEngine;
using UnityEngine.Events;

namespace _Project._Scripts.Gameplay.ActivationRequirements
{
    public abstract class AbstractActivationRequirement : MonoBehaviour, IInteractionRequirement
    {
        [SerializeField] private TriggerLayer _triggerLayer;
        public bool IsApplicable(IInteractionTrigger trigger)
        {
            return _triggerLayer == TriggerLayer.Any 
                   || trigger.TriggerLayer == TriggerLayer.Any 
                   || (_triggerLayer & trigger.TriggerLayer) != 0;
        }


        private bool _isMet;
        public TriggerLayer TriggerLayer => _triggerLayer;

        public bool IsMet
        {
            get => _isMet;
            protected set
            {
                // Only a real change fires OnRequirementStateChange, so listeners are not re-run
                // when the same value is set again.
                if (_isMet == value)
                    return;

                _isMet = value;
                OnRequirementStateChange.Invoke();
            }
        }

        public UnityEvent OnRequirementStateChange { get; } = new UnityEvent();
    }
}
