/*
 * Declares callback signatures for a collected RockBandNote and for a ShootingGameTarget.
 */
namespace _Project._Scripts.Gameplay.Minigames
{
  public delegate void NoteCollectedDelegate(RockBandNote note);
  public delegate void ShootingGameTargetDelegate(ShootingGameTarget target);
}
