/*
 * A MonoBehaviour whose Start and Update hooks are both empty.
 */
using UnityEngine;

namespace _Project._Scripts.Gameplay
{
    public class GameplayObject : MonoBehaviour
    {
        void Start()
        {
            
        }

        void Update()
        {
            
        }
    }
}
