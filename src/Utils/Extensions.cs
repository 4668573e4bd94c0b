/*
 * Extension methods the scripts share: the hierarchy path of a transform (the key a persistent
 * object's state is saved under), a random point inside a collider, an in-place shuffle and a
 * sprite loaded from an image file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Random = UnityEngine.Random;

namespace _Project._Scripts.Utils
{
    public static class Extensions
    {
        public static string GetPath(this Transform transform)
        {
            var path = transform.name;
            for (var parent = transform.parent; parent != null; parent = parent.parent)
            {
                path = parent.name + "/" + path;
            }

            return path;
        }

        /// <summary>
        /// Tries up to maxAttempts random points of the collider's bounds and throws when none of
        /// them lies inside the collider.
        /// </summary>
        public static Vector3 GetRandomPoint(this Collider2D collider, int maxAttempts)
        {
            var bounds = collider.bounds;
            for (var i = 0; i < maxAttempts; i++)
            {
                var point = new Vector2(Random.Range(bounds.min.x, bounds.max.x), Random.Range(bounds.min.y, bounds.max.y));
                if (collider.OverlapPoint(point)) return point;
            }

            throw new InvalidOperationException($"No point inside {collider.name} found in {maxAttempts} attempts");
        }

        public static void Shuffle<T>(this IList<T> list)
        {
            for (var i = list.Count - 1; i > 0; i--)
            {
                var j = Random.Range(0, i + 1);
                (list[i], list[j]) = (list[j], list[i]);
            }
        }

        /// <summary>
        /// Reads the image file into a new texture and makes a sprite of all of it; throws when the
        /// file can't be read or holds no image.
        /// </summary>
        public static Sprite LoadNewSprite(this string filePath, float pixelsPerUnit, bool mipChain)
        {
            var texture = new Texture2D(2, 2, TextureFormat.RGBA32, mipChain);
            if (!texture.LoadImage(File.ReadAllBytes(filePath)))
            {
                throw new InvalidDataException($"{filePath} holds no image");
            }

            texture.name = Path.GetFileNameWithoutExtension(filePath);
            return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), pixelsPerUnit);
        }
    }
}
