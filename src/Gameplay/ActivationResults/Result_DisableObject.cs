/*
 * Result that deactivates the GameObject this component is on.
 */
namespace _Project._Scripts.Gameplay.ActivationResults
{
    public class Result_DisableObject : AbstractActivationResult
    {
        public override void Execute()
        {
            gameObject.SetActive(false);
        }
    }
}
