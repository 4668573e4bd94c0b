/*
 * Enumerates the five character types available to the dialog UI code.
 */
namespace _Project._Scripts.Gameplay.UI.Dialog
{
  public enum CharacterType
  {
    Blob,
    Slime,
    Grey,
    Shon,
    Reptiloid
  }
}
