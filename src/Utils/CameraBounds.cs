/*
 * Editor-only helper that scatters each direct child at random inside the rectangle from this
 * object's position, as bottom-left, to TopRightPoint, placing it at z 0; it does nothing in play
 * mode.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace _Project._Scripts.Utils
{
    [Serializable]
    public class CameraBounds : MonoBehaviour
    {
        [SerializeField] public Vector3 TopRightPoint;

        [SerializeField] public Color GuiColour;

        public void RandomizeChildrenPos()
        {
            if (Application.isPlaying)
                return;

            var myTransform = transform;
            var myPos = myTransform.position;
            var topRightPointX = TopRightPoint.x;
            var bottomLeftPointX = myPos.x;

            var topRightPointY = TopRightPoint.y;
            var bottomLeftPointY = myPos.y;

            for (int i = 0; i < transform.childCount; i++)
            {
                var child = myTransform.GetChild(i);
                // With position (0, 0) and TopRightPoint (10, 5), children land with x between 0
                // and 10 and y between 0 and 5.
                var childPosX = Random.Range(bottomLeftPointX, topRightPointX);
                var childPosY = Random.Range(bottomLeftPointY, topRightPointY);
                child.position = new Vector3(childPosX, childPosY, 0);
            }
        }
    }
}
