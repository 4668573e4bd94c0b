/*
 * Names animatable properties: local position, rotation, scale and Euler axes, plus active state,
 * collider enabling and sprite alpha; Unknown is the zero default.
 */
namespace _Project._Scripts.Utils
{
  public enum AnimationPropertyType
  {
    Unknown,
    LocalPosX,
    LocalPosY,
    LocalPosZ,
    LocalRotX,
    LocalRotY,
    LocalRotZ,
    LocalScaleX,
    LocalScaleY,
    LocalScaleZ,
    LocalEulerX,
    LocalEulerY,
    LocalEulerZ,
    IsActive,
    ColliderEnabled,
    SpriteRendererAlpha
  } 
}
