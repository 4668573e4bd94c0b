/*
 * Assigns the color scheme's material to this object's Image, choosing the stencil variant when
 * UseStencil is set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace _Project._Scripts.Gameplay.UI
{
    public class ImageMaterialSetter : MonoBehaviour, IUiMaterialSetter
    {
        public bool UseStencil;
        public void SetMaterial(ColorSchemeData colorScheme)
        {
            var mat = UseStencil ? colorScheme.MaterialWithStencil : colorScheme.Material;
            GetComponent<Image>().material = mat;
        }
    }
}
