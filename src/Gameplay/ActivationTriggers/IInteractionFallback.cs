/*
 * Contract for an executable action that declares a trigger layer and decides per trigger whether
 * it applies.
 */
namespace _Project._Scripts.Gameplay.ActivationTriggers
{
  public interface IInteractionFallback
  {
    public void Execute();
    public TriggerLayer TriggerLayer { get; }
    public bool IsApplicable(IInteractionTrigger trigger);
  }
}
