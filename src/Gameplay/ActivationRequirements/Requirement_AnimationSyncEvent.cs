/*
 * Listens to an animator's sync events and turns matching ones into requirement progress. An empty
 * EventTag accepts every tag. The first counted event sets IsMet, and later ones raise
 * OnRequirementStateChange only when InvokeStateChangeEveryTime is set.
 */
using _Project._Scripts.Utils;
using UnityEngine;

namespace _Project._Scripts.Gameplay.ActivationRequirements
{
    public class Requirement_AnimationSyncEvent : AbstractActivationRequirement
    {
        public AnimatorEvents AnimatorEventsComponent;
        public string EventTag;
        public bool InvokeStateChangeEveryTime;
        public bool InvokeOddTimesOnly;
        public bool InvokeEvenTimesOnly;
        
        private int _syncEventsCount;

        private void Awake()
        {
            AnimatorEventsComponent.AnimatorSyncEvent.AddListener(OnAnimatorSyncEvent);
        }

        private void OnAnimatorSyncEvent(string eventTag)
        {
            if (!string.IsNullOrEmpty(EventTag) && eventTag != EventTag)
            {
                return;
            }

            _syncEventsCount++;
            
            // The count rises before this filter, so with InvokeEvenTimesOnly the first matching
            // event (count 1) is dropped and the second (count 2) sets IsMet; setting both flags
            // drops every event.
            if (InvokeOddTimesOnly  && _syncEventsCount % 2 == 0 ||
                InvokeEvenTimesOnly && _syncEventsCount % 2 != 0)
            {
                return;
            }
            
            if (!IsMet)
            {
                IsMet = true;
                return;
            }

            if (InvokeStateChangeEveryTime)
            {
                OnRequirementStateChange.Invoke();
            }
        }
    }
}
