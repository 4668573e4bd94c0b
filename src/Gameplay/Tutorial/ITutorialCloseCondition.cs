/*
 * Contract for a tutorial close condition with setup, cleanup and a boolean check.
 */
namespace _Project._Scripts.Gameplay.Tutorial
{
  public interface ITutorialCloseCondition
  {
    public bool Check();
    public void Init();
    public void Cleanup();
  }
}
