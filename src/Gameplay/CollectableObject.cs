using UnityEngine;

namespace _Project._Scripts.Gameplay
{
    public class CollectableObject : ActivationResults.AbstractActivationResult
    {
        /// <summary>
        /// NOTE: THIS IS A WORKAROUND FOR SETTING SPRITE LAYERING
        /// DO NOT THINK THAT THIS IS OPTIMAL
        /// </summary>
        public string UiAnimationState;
        
        [SerializeField]
        private GameObject _foundAnimationTarget;

        public GameObject FoundAnimationTarget => _foundAnimationTarget == null ? gameObject : _foundAnimationTarget;

        
        public bool IsFound { get; private set; }
        public override void Execute()
        {
            if (IsFound)
            {
                return;    
            }
            IsFound = true;
            OnObjectFound.Invoke(this);
        }

        public CollectableFoundEvent OnObjectFound { get; } = new();
    }

    

    public class CollectableFoundEvent : UnityEngine.Events.UnityEvent<CollectableObject> { }
}
