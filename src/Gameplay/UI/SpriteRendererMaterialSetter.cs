/*
 * Gives the color scheme material to the SpriteRenderer on the same object, which must exist.
 */
using UnityEngine;

namespace _Project._Scripts.Gameplay.UI
{
    public class SpriteRendererMaterialSetter : MonoBehaviour, IUiMaterialSetter
    {
        public void SetMaterial(ColorSchemeData colorScheme)
        {
            GetComponent<SpriteRenderer>().material = colorScheme.Material;
        }
    }
}
