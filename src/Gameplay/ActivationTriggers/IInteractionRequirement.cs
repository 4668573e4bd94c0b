/*
 * Contract for a condition that exposes whether it is met, a UnityEvent to observe state changes,
 * a trigger layer and a per-trigger applicability check.
 */
using UnityEngine.Events;

namespace _Project._Scripts.Gameplay.ActivationTriggers
{
  public interface IInteractionRequirement
  {
    public UnityEvent OnRequirementStateChange { get; }
    public TriggerLayer TriggerLayer { get; }
    public bool IsApplicable(IInteractionTrigger trigger);
    public bool IsMet { get; }
  }
}
