/*
 * Base component for triggers: an activation event plus protected requirement and result lists
 * that subclasses fill and use.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace _Project._Scripts.Gameplay.ActivationTriggers
{
    public abstract class AbstractTrigger : MonoBehaviour
    {
        public UnityEvent OnActivated;
        protected List<IInteractionRequirement> _interactionRequirements;
        protected List<IInteractionResult> _interactionResults;
       
    }
}
