/*
 * Subscribes to every quest object in the scheme in Awake. Whenever one changes state, it
 * recomputes IsMet from whether all objects sit at their mapped states, inverted when NOT is set.
 */
using _Project._Scripts.Utils;

namespace _Project._Scripts.Gameplay.ActivationRequirements
{
    public class Requirement_QuestStatesScheme : AbstractActivationRequirement
    {
        public bool NOT;
        public QuestObjectToStateDict QuestScheme;

        private void Awake()
        {
            foreach (QuestStatesObject statesObject in QuestScheme.Keys)
            {
                statesObject.OnQuestStateChange.AddListener(OnQuestObjectStateChanged);
            }
        }

        private void OnQuestObjectStateChanged(QuestStatesObject obj)
        {
            IsMet = Check();
        }

        /// <summary>
        /// Returns at the first mismatch; an empty scheme counts as all matching, giving true, or
        /// false with NOT.
        /// </summary>
        private bool Check()
        {
            foreach (QuestStatesObject statesObject in QuestScheme.Keys)
            {
                if (statesObject.CurrentState != QuestScheme[statesObject])
                {
                    return NOT;
                }
            }

            return !NOT;
        }
    }

    [System.Serializable]
    public class QuestObjectToStateDict : UnitySerializedDictionary<QuestStatesObject, int>
    {
    }
}
