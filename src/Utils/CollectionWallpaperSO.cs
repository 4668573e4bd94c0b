/*
 * Asset data for one wallpaper: a path string plus two sprites for the interface.
 */
using UnityEngine;

namespace _Project._Scripts.Utils
{
    [CreateAssetMenu(fileName = "CollectionWallpaper", menuName = "Hidden Aliens/Collection wallpaper asset")]
    public class CollectionWallpaperSO : ScriptableObject
    {
        [SerializeField] public string WallpaperPath;
        public Sprite UiSprite;
        public Sprite UiSpriteCE;
    }
}
