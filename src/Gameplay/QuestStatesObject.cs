/*
 * Holds a 1-based quest state counter that other objects advance or set, raising
 * OnQuestStateChange with this object whenever the value changes. NextState either steps forward,
 * looping back to 1 or stopping at StatesCount, or bounces between 1 and StatesCount when
 * UpAndDown is set.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

namespace _Project._Scripts.Gameplay
{
    public class QuestStatesObject : MonoBehaviour
    {
        public int StatesCount;
        public int InitialState = 1;
        public bool UpAndDown;
        public bool LoopStates = true;

        /// <summary>
        /// Starts at 0, so Awake raises the change event unless InitialState is 0.
        /// </summary>
        private int _currentState;

        public int CurrentState
        {
            get => _currentState;
            private set
            {
                if (_currentState == value) return;
                _currentState = value;
                OnQuestStateChange.Invoke(this);
            }
        }

        public UnityQuestStatesObjectEvent OnQuestStateChange { get; } = new UnityQuestStatesObjectEvent();

        private bool _upDirection = true;

        private void Awake()
        {
            CurrentState = InitialState;
        }

        /// <summary>
        /// Ping-pong example with StatesCount 3 starting at 1: 2, 3, 2, 1, 2. Past the top it turns
        /// down to StatesCount - 1, past the bottom it turns up to 2.
        /// </summary>
        public void NextState()
        {
            if (UpAndDown)
            {
                if (_upDirection)
                {
                    var newState = CurrentState + 1;
                    if (newState > StatesCount)
                    {
                        _upDirection = false;
                        newState = StatesCount - 1;
                    }
                    
                    CurrentState = newState;
                }
                else
                {
                    var newState = CurrentState - 1;
                    if (newState < 1)
                    {
                        _upDirection = true;
                        newState = 2;
                    }
                    
                    CurrentState = newState;
                }
                
                return;
            }
            
            // Without looping, the last state is kept and no event fires.
            var state = CurrentState + 1;
            if (state > StatesCount)
            {
                if (LoopStates)
                    state = 1;
                else
                    return;
            }

            CurrentState = state;
        }

        /// <summary>
        /// Rejects values outside 1 to StatesCount with an error log; the bounce direction used by
        /// NextState is left unchanged.
        /// </summary>
        public void SetState(int state)
        {
            if (state < 1 || state > StatesCount)
            {
                Debug.LogError($"${gameObject.name}.QuestStates: trying to set invalid quest state {state}");
                return;
            }
            
            CurrentState = state;
        }
    }

    public class UnityQuestStatesObjectEvent: UnityEvent<QuestStatesObject>
    {
        
    }
}
