/*
 * Enumerates the five transition kinds an animated dialog element can use.
 */
namespace _Project._Scripts.Gameplay.UI.Dialog
{
  public enum AnimatedElementTransitionType
  {
    PlayAnimation,
    Move,
    Highlight,
    Hide,
    Flip
  }
}
