/*
 * Result that increments one achievement counter in the profile service and skips the NoCount
 * value. ExecuteImmediately is empty, so replaying saved state does not count again.
 */
using _Project._Scripts.Core;
using _Project._Scripts.Utils;

namespace _Project._Scripts.Gameplay.ActivationResults
{
    public class Result_IncAchDataCounter : AbstractActivationResult
    {
        public AchCountableData CountableDataType;

        public override void Execute()
        {
            if (CountableDataType == AchCountableData.NoCount)
                return;

            GameManager.Instance.ProfileService.IncreaseAchDataCounter(CountableDataType);
        }

        public override void ExecuteImmediately()
        {
        }
    }
}
