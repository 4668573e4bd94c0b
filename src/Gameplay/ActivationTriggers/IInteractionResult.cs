/*
 * Contract for an effect tied to a trigger layer, offering a normal Execute, an ExecuteImmediately
 * variant and a per-trigger applicability check.
 */
using UnityEngine;

namespace _Project._Scripts.Gameplay.ActivationTriggers
{
  public interface IInteractionResult
  {
    public void Execute();
    public TriggerLayer TriggerLayer { get; }
    
    public void ExecuteImmediately();
    public bool IsApplicable(IInteractionTrigger trigger);
  }
}
