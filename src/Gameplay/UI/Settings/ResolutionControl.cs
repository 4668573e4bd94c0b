/*
 * Declares a component with no fields or behavior.
 */
using UnityEngine;

namespace _Project._Scripts.Gameplay.UI.Settings
{
    public class ResolutionControl : MonoBehaviour
    {
    }
}
