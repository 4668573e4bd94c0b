/*
 * Asset describing a timed animation as a list of curves, each driving one property type on the
 * transform found at a path.
 */
using System.Collections.Generic;
using UnityEngine;

namespace _Project._Scripts.Utils
{
    public class AnimationSO : ScriptableObject
    {
        public float AnimationTime;
        public List<PropertyAnimation> PropertyAnimations;

        /// <summary>
        /// Creates the list up front so a newly created asset has an empty list rather than null.
        /// </summary>
        public AnimationSO()
        {
            PropertyAnimations = new List<PropertyAnimation>();
        }
    }

    [System.Serializable]
    public class PropertyAnimation
    {
        public AnimationPropertyType Type;
        public string TransformPath;
        public AnimationCurve Curve;
        /// <summary>
        /// True for every property type except the collider-enabled, active-state and sprite-alpha
        /// ones.
        /// </summary>
        public bool IsTransformAnimation 
        { 
            get{
                return Type != AnimationPropertyType.ColliderEnabled
                    && Type != AnimationPropertyType.IsActive
                    && Type != AnimationPropertyType.SpriteRendererAlpha;}
        }
    }
}
