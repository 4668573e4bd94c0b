/*
 * Base close condition that never fires. Subclasses override Check, and optionally Init and
 * Cleanup.
 */
using UnityEngine;

namespace _Project._Scripts.Gameplay.Tutorial {
  public abstract class TutorialCloseCondition : MonoBehaviour, ITutorialCloseCondition {
    public virtual bool Check() => false;

    public virtual void Init() { }

    public virtual void Cleanup() { }
  }
}
