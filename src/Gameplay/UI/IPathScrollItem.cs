/*
 * Contract for a UI item placed along a path, exposing a settable path distance and its Transform.
 */
using UnityEngine;

namespace _Project._Scripts.Gameplay.UI
{
  public interface IPathScrollItem
  {
    public float CurrentPathDistance { get; set; }
    public Transform Transform { get; }
  }
}
