/*
 * Builds QuestStatesObject components in code and checks how NextState and SetState move through
 * the 1-based state range. The tests cover the loop, stop-at-end and up-and-down modes, and check
 * that OnQuestStateChange fires once per change with the new state. SetState is also checked for
 * rejecting out-of-range values by logging an error and changing nothing.
 */
using System.Collections.Generic;
using _Project._Scripts.Gameplay;
using UnityEngine;
using Xunit;

namespace _Project._Scripts.Tests
{
    public class QuestStatesTests : GameTest
    {
        /// <summary>
        /// The object is kept inactive while the fields are set, because Unity defers a component's
        /// Awake and OnEnable on an inactive object until it is activated, so the quest starts from
        /// these values.
        /// </summary>
        private static QuestStatesObject BuildQuest(int statesCount, int initialState, bool upAndDown, bool loop)
        {
            var go = new GameObject("Quest");
            go.SetActive(false);
            var quest = go.AddComponent<QuestStatesObject>();
            quest.StatesCount = statesCount;
            quest.InitialState = initialState;
            quest.UpAndDown = upAndDown;
            quest.LoopStates = loop;
            go.SetActive(true);
            return quest;
        }

        /// <summary>
        /// Calls NextState count times and records the state after each call.
        /// </summary>
        private static List<int> Steps(QuestStatesObject quest, int count)
        {
            var states = new List<int>();
            for (var i = 0; i < count; i++)
            {
                quest.NextState();
                states.Add(quest.CurrentState);
            }
            return states;
        }

        [Fact]
        public void NextStateLoopsAndRaisesTheEventOnEachChange()
        {
            // Three states starting at 2 with looping: 2 goes to 3, then wraps to 1, then 2.
            var quest = BuildQuest(3, 2, false, true);
            var raised = new List<int>();
            quest.OnQuestStateChange.AddListener(q => raised.Add(q.CurrentState));

            Assert.Equal(2, quest.CurrentState);
            Assert.Equal(new[] { 3, 1, 2 }, Steps(quest, 3));
            Assert.Equal(new[] { 3, 1, 2 }, raised);
        }

        [Fact]
        public void NextStateStopsAtTheEndWithoutLoopAndBouncesUpAndDown()
        {
            // Without looping, state 3 stays at 3. Up and down from 1 climbs to 3, turns back down
            // to 1, then climbs again: 2, 3, 2, 1, 2.
            Assert.Equal(new[] { 3, 3 }, Steps(BuildQuest(3, 2, false, false), 2));
            Assert.Equal(new[] { 2, 3, 2, 1, 2 }, Steps(BuildQuest(3, 1, true, true), 5));
        }

        [Fact]
        public void SetStateOutOfRangeLogsAnErrorAndChangesNothing()
        {
            var quest = BuildQuest(3, 1, false, true);
            var errors = new List<string>();
            // Collects every error-level log message so the rejected calls can be counted.
            Application.logMessageReceived += (text, _, type) =>
            {
                if (type == LogType.Error) errors.Add(text);
            };

            // 4 and 0 are both outside 1..3, so each call should log one error and leave the state
            // at 1.
            quest.SetState(4);
            quest.SetState(0);
            Assert.Equal(1, quest.CurrentState);
            Assert.Equal(2, errors.Count);

            // 3 is the upper bound and is accepted.
            quest.SetState(3);
            Assert.Equal(3, quest.CurrentState);
        }
    }
}
