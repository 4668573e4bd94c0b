/*
 * Contract for anything that can pause a moving character by a given float amount.
 */
namespace _Project._Scripts.Gameplay.Path
{
  public interface IMovingCharacterInteractions
  {
    public void MovePause(float pause);
  }
}
