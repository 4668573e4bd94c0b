/*
 * Component marked to run in edit mode, with no fields or behaviour.
 */
using UnityEngine;
using Random = UnityEngine.Random;

namespace _Project._Scripts.Utils
{
    [ExecuteInEditMode]
    public class ContainerObjectGenerator : MonoBehaviour
    {
    }
}
