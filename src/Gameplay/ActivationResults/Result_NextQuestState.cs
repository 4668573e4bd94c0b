/*
 * Result that advances the QuestStatesObject that RequireComponent keeps on the same GameObject.
 */
using UnityEngine;

namespace _Project._Scripts.Gameplay.ActivationResults
{
    [RequireComponent(typeof(QuestStatesObject))]
    public class Result_NextQuestState : AbstractActivationResult
    {
        public override void Execute()
        {
            GetComponent<QuestStatesObject>().NextState();
        }
    }
}
