// Stand-in for UnityEngine's asset types: Texture, Texture2D, RenderTexture, Sprite, Material,
// Shader and MaterialPropertyBlock. They keep their values; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public enum TextureFormat { RGBA32, ARGB32, RGB24 }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// The format and mip-chain arguments are dropped here, so a texture made this way is the
        /// same as one made from its size alone, while Unity's Texture2D keeps both.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }
    }

    public static class ImageConversion
    {
        // Takes the size from a PNG or JPEG header; anything else is no image.
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            if (data.Length > 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
            {
                tex.width = BigEndian(data, 16);
                tex.height = BigEndian(data, 20);
                return true;
            }
            for (int i = 2; data.Length > 3 && data[0] == 0xFF && data[1] == 0xD8 && i + 9 < data.Length; i += 2 + (data[i + 2] << 8 | data[i + 3]))
                if (data[i] == 0xFF && data[i + 1] >= 0xC0 && data[i + 1] <= 0xC2)
                {
                    tex.height = data[i + 5] << 8 | data[i + 6];
                    tex.width = data[i + 7] << 8 | data[i + 8];
                    return true;
                }
            return false;
        }

        private static int BigEndian(byte[] d, int i) => d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3];
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit, name = texture?.name };
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, int> Ids = new Dictionary<string, int>();
        public static int PropertyToID(string name) => Ids.TryGetValue(name, out var id) ? id : Ids[name] = Ids.Count + 1;
    }

    public class Material : Object
    {
        public Material(Shader shader) => this.shader = shader;
        /// <summary>
        /// Only the shader, color and name are copied, so the source's mainTexture and floats set
        /// with SetFloat are lost, where Unity's copy constructor takes every property of the
        /// source.
        /// </summary>
        public Material(Material source) { shader = source.shader; color = source.color; name = source.name; }
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        private readonly Dictionary<int, float> _floats = new Dictionary<int, float>();
        public void SetFloat(int nameID, float value) => _floats[nameID] = value;
        public float GetFloat(int nameID) => _floats.TryGetValue(nameID, out var v) ? v : 0f;
    }
}
