/*
 * While the object is selected in the editor, draws a translucent blue sphere whose radius is the
 * attached AudioSource's max distance.
 */
using UnityEngine;

namespace _Project._Scripts.Utils
{
    public class SfxZoneDrawer : MonoBehaviour
    {
        private void OnDrawGizmosSelected()
        {
            var audioSource = GetComponent<AudioSource>();
            // With no AudioSource there is nothing to draw.
            if (!audioSource)
                return;
            Gizmos.color = new Color(0, 0, 1, 0.3f);
            Gizmos.DrawSphere(transform.position, audioSource.maxDistance);
        }
    }
}
