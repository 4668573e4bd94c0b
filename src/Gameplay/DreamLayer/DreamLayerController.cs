/*
 * Puts this object and all of its children, inactive ones included, on one named layer and one
 * named sorting layer. It also makes their sprites that ignore masks draw only inside a sprite
 * mask. The two methods run the same three passes, over transforms, sorting groups and sprite
 * renderers, and differ only in tagging. The dream pass gives untagged sprites the alternative
 * color tag, while the hologram pass clears the tag of every sprite except those with the dream
 * mask collider tag.
 */
using _Project._Scripts.Core;
using UnityEngine;
using UnityEngine.Rendering;
using Random = UnityEngine.Random;

namespace _Project._Scripts.Gameplay.DreamLayer
{
    public class DreamLayerController : MonoBehaviour
    {
        public string DreamLayerName;
        public string DreamSortingLayerName;


        private void ForceDreamSettings()
        {
            // NameToLayer returns -1 when DreamLayerName is not defined in the project's layers,
            // so the name must match a defined layer exactly.
            int dreamLayerIndex = LayerMask.NameToLayer(DreamLayerName);
            Transform[] transforms = GetComponentsInChildren<Transform>(true);
            foreach (Transform t in transforms)
            {
                t.gameObject.layer = dreamLayerIndex;
            }

            SortingGroup[] sortingGroups = GetComponentsInChildren<SortingGroup>(true);
            foreach (SortingGroup group in sortingGroups)
            {
                group.sortingLayerName = DreamSortingLayerName;
            }

            SpriteRenderer[] spriteRenderers = GetComponentsInChildren<SpriteRenderer>(true);
            
            foreach (SpriteRenderer sr in spriteRenderers)
            {
                sr.sortingLayerName = DreamSortingLayerName;
                
                if (sr.gameObject.tag.Equals("Untagged"))
                {
                    sr.gameObject.tag = ColorSchemesSO.AlternativeColorTag;
                }
                
                // Only sprites still set to None change; a sprite already set to draw outside the
                // mask keeps that setting.
                if (sr.maskInteraction == SpriteMaskInteraction.None)
                {
                    sr.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
                }
            }
        }

        private void ForceHologramSettings()
        {
            int dreamLayerIndex = LayerMask.NameToLayer(DreamLayerName);
            Transform[] transforms = GetComponentsInChildren<Transform>(true);
            foreach (Transform t in transforms)
            {
                t.gameObject.layer = dreamLayerIndex;
            }

            SortingGroup[] sortingGroups = GetComponentsInChildren<SortingGroup>(true);
            foreach (SortingGroup group in sortingGroups)
            {
                group.sortingLayerName = DreamSortingLayerName;
            }

            SpriteRenderer[] spriteRenderers = GetComponentsInChildren<SpriteRenderer>(true);
            
            foreach (SpriteRenderer sr in spriteRenderers)
            {
                sr.sortingLayerName = DreamSortingLayerName;

                // Objects carrying DreamMask.DreamMaskColliderTag keep it; every other sprite
                // object ends up Untagged, which undoes the color tag set by the dream pass.
                if (!sr.gameObject.CompareTag(DreamMask.DreamMaskColliderTag))
                {
                    sr.gameObject.tag = "Untagged";
                }
                
                if (sr.maskInteraction == SpriteMaskInteraction.None)
                {
                    sr.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
                }
            }
        }
    }
}
