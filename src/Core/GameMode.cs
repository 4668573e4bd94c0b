/*
 * Enumerates the six modes the game can be set to run in.
 */
namespace _Project._Scripts.Core
{
  public enum GameMode
  {
    Steam,
    BigFish_CE,
    BigFish_SE,
    Demo,
    Gog,
    Demo_Gog
  }
}
