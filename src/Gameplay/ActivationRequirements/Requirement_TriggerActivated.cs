/*
 * Becomes met the first time the linked trigger fires; later activations leave IsMet true, and
 * nothing in this class clears it.
 */
using _Project._Scripts.Gameplay.ActivationTriggers;

namespace _Project._Scripts.Gameplay.ActivationRequirements
{
    public class Requirement_TriggerActivated : AbstractActivationRequirement
    {
        public AbstractTrigger RelatedTrigger;
        
        private void Awake()
        {
            RelatedTrigger.OnActivated.AddListener(OnTriggerActivated);
        }

        private void OnTriggerActivated()
        {
            if (!IsMet)
            {
                IsMet = true;
            }
        }
    }
}
