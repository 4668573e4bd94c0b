/*
 * Declares the trigger contract, which exposes only its layer, and the flag enum whose values
 * layers are combined from.
 */
using System;
using UnityEngine;

namespace _Project._Scripts.Gameplay.ActivationTriggers
{
  public interface IInteractionTrigger
  {
    public TriggerLayer TriggerLayer { get; }
  }

  [Flags]
  public enum TriggerLayer
  {
    /// <summary>
    /// Any is zero and so sets no bit; the named layers start at 1 &lt;&lt; 1 (Layer1 is 2),
    /// leaving bit 0 unused.
    /// </summary>
    Any = 0,
    Layer1 = 1 << 1,
    Layer2 = 1 << 2,
    Layer3 = 1 << 3,
    Layer4 = 1 << 4,
    Layer5 = 1 << 5,
    Layer6 = 1 << 6,
    Layer7 = 1 << 7,
    Layer8 = 1 << 8
  }
}
