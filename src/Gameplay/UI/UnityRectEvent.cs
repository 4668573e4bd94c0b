/*
 * A concrete UnityEvent type that carries a RectTransform argument.
 */
using UnityEngine;
using UnityEngine.Events;

namespace _Project._Scripts.Gameplay.UI
{
    public class UnityRectEvent : UnityEvent<RectTransform>
    {
    }
}
