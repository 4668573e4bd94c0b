/*
 * Enumerates the eight actions a waypoint can take, from NO to TOGGLE_COLLIDERS.
 */
namespace _Project._Scripts.Gameplay.Path
{
  public enum WaypointBehaviour
  {
    NO,
    WAIT_TIME,
    WAIT_TRIGGER,
    TELEPORT_NEXT,
    STOP,
    SET_SPEED,
    DISABLE,
    TOGGLE_COLLIDERS
  }
}
