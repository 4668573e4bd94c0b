/*
 * Reports Steam as not initialized; the flag is the constant false.
 */
using UnityEngine;

namespace _Project._Scripts.Core
{
    [DisallowMultipleComponent]
    public class SteamManager : MonoBehaviour
    {
        public static bool Initialized => false;
    }
}
