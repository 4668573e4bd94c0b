using UnityEngine;

namespace _Project._Scripts.Gameplay
{
    public class FindableObject : ActivationResults.AbstractActivationResult
    {
        public string HintMessage;
        public float UiScaleMultiplier = 1f;
        /// <summary>
        /// NOTE: THIS IS A WORKAROUND FOR SETTING SPRITE LAYERING
        /// DO NOT THINK THAT THIS IS OPTIMAL
        /// </summary>
        public string UiAnimationState;

        [SerializeField]
        private GameObject _foundAnimationTarget;

        public GameObject FoundAnimationTarget => _foundAnimationTarget == null ? gameObject : _foundAnimationTarget;

        public float UiOffsetX;
        public float UiOffsetY;
        
        public bool IsFound { get; private set; }
        public override void Execute()
        {
            if (IsFound)
            {
                return;    
            }
            IsFound = true;
            OnFindableFound.Invoke(this);
        }

        public FindableFoundEvent OnFindableFound { get; } = new();
        
        /// <summary>
        /// A property for an object belonging to a set of objects
        /// </summary>
        public FindableSet FindableSet { get; set; }

        public bool IsSetObject => FindableSet != null;

        public UnityEngine.Events.UnityEvent ExecuteInUi;
    }

    public class FindableFoundEvent : UnityEngine.Events.UnityEvent<FindableObject> { }
}
