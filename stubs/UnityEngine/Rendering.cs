// Stand-in for UnityEngine's renderers and cameras: Renderer (visibility with OnBecameVisible /
// OnBecameInvisible), SpriteRenderer, ParticleSystem, SortingGroup, SpriteMask, SpriteAtlas,
// an orthographic Camera with its screen/world conversion, Gizmos and Graphics. They keep their
// values; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private bool _enabled = true;
        private bool _isVisible;
        private MaterialPropertyBlock _block = new MaterialPropertyBlock();

        [SerializeField] private Material m_Material;
        [SerializeField] private int _sortingOrder;
        [SerializeField] private string _sortingLayerName = "Default";

        public bool enabled { get => _enabled; set => _enabled = value; }
        public Material sharedMaterial { get => m_Material; set => m_Material = value; }
        /// <summary>
        /// Returns the shared material itself, while Unity's material gives a per-renderer copy.
        /// </summary>
        public Material material { get => sharedMaterial; set => sharedMaterial = value; }
        public int sortingOrder { get => _sortingOrder; set => _sortingOrder = value; }
        public string sortingLayerName { get => _sortingLayerName; set => _sortingLayerName = value; }
        /// <summary>
        /// A unit box at the position, whatever the sprite or mesh, while Unity sizes bounds from
        /// what is drawn.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, Vector3.one);

        public bool isVisible => _isVisible;

        // Host face: the scene says when the renderer comes into or goes out of view.
        public void SetVisible(bool visible)
        {
            if (_isVisible == visible) return;
            _isVisible = visible;
            foreach (var c in gameObject.Components.ToArray())
                if (!(c is Behaviour b) || b.isActiveAndEnabled)
                    Messages.Call(c, visible ? "OnBecameVisible" : "OnBecameInvisible");
        }

        public void GetPropertyBlock(MaterialPropertyBlock properties) => properties.CopyFrom(_block);
        public void SetPropertyBlock(MaterialPropertyBlock properties) => _block.CopyFrom(properties);
        /// <summary>
        /// materialIndex is ignored: one block serves every material, unlike Unity's per-material
        /// blocks.
        /// </summary>
        public void GetPropertyBlock(MaterialPropertyBlock properties, int materialIndex) => properties.CopyFrom(_block);
        public void SetPropertyBlock(MaterialPropertyBlock properties, int materialIndex) => _block.CopyFrom(properties);
    }

    public enum SpriteMaskInteraction { None, VisibleInsideMask, VisibleOutsideMask }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite _sprite;
        [SerializeField] private Color _color = Color.white;
        [SerializeField] private bool _flipX;
        [SerializeField] private bool _flipY;
        [SerializeField] private SpriteMaskInteraction _maskInteraction;

        public Sprite sprite { get => _sprite; set => _sprite = value; }
        public Color color { get => _color; set => _color = value; }
        public bool flipX { get => _flipX; set => _flipX = value; }
        public bool flipY { get => _flipY; set => _flipY = value; }
        public SpriteMaskInteraction maskInteraction { get => _maskInteraction; set => _maskInteraction = value; }
    }

    public class SpriteMask : Renderer
    {
        [SerializeField] private Sprite _sprite;
        public Sprite sprite { get => _sprite; set => _sprite = value; }
    }

    public class MaterialPropertyBlock
    {
        private readonly Dictionary<int, object> _values = new Dictionary<int, object>();
        public void SetTexture(int nameID, Texture value) => _values[nameID] = value;
        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
        public Texture GetTexture(int nameID) => _values.TryGetValue(nameID, out var v) ? v as Texture : null;
        public void Clear() => _values.Clear();

        internal void CopyFrom(MaterialPropertyBlock other)
        {
            _values.Clear();
            foreach (var p in other._values) _values[p.Key] = p.Value;
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public int PlayCount { get; private set; }
        public EmissionModule emission => new EmissionModule(this);

        public void Play()
        {
            isPlaying = true;
            PlayCount++;
        }

        public void Stop() => isPlaying = false;

        public struct EmissionModule
        {
            private readonly ParticleSystem _system;
            internal EmissionModule(ParticleSystem system) => _system = system;
            public bool enabled { get => _system._emission; set => _system._emission = value; }
            public MinMaxCurve rateOverTime { get => _system._rate; set => _system._rate = value; }
        }

        public struct MinMaxCurve
        {
            public float constant { get; set; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve { constant = constant };
        }

        internal bool _emission = true;
        internal MinMaxCurve _rate;
    }

    public class ParticleSystemRenderer : Renderer { }

    public enum CameraClearFlags { Skybox, SolidColor, Depth, Nothing }

    public struct Ray
    {
        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Any camera tagged MainCamera counts, enabled or not, while Unity's main takes only an
        /// enabled one.
        /// </summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));

        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float aspect => pixelHeight == 0 ? 1 : (float)pixelWidth / pixelHeight;
        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        public Color backgroundColor { get; set; }
        public int cullingMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }

        /// <summary>
        /// Orthographic mapping is always used, whatever orthographic says, and the camera's
        /// rotation is ignored, unlike Unity.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            var x = (p.x / pixelWidth - 0.5f) * 2f * orthographicSize * aspect;
            var y = (p.y / pixelHeight - 0.5f) * 2f * orthographicSize;
            return new Vector3(c.x + x, c.y + y, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            var c = transform.position;
            return new Vector3(((w.x - c.x) / (2f * orthographicSize * aspect) + 0.5f) * pixelWidth,
                ((w.y - c.y) / (2f * orthographicSize) + 0.5f) * pixelHeight, w.z - c.z);
        }

        /// <summary>
        /// The ray starts at the camera's z and points along world forward. In Unity it starts at
        /// the near plane and points along the camera's own forward.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), Vector3.forward);

        public void Render() { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    public static class Graphics
    {
        /// <summary>
        /// Does nothing here, while Unity copies source into dest.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    public enum SystemLanguage { English, Russian, German, Portuguese, Spanish, ChineseSimplified, Chinese, Unknown }
}

namespace UnityEngine.Rendering
{
    public class SortingGroup : Behaviour
    {
        [SerializeField] private int _sortingOrder;
        [SerializeField] private string _sortingLayerName = "Default";
        public int sortingOrder { get => _sortingOrder; set => _sortingOrder = value; }
        public string sortingLayerName { get => _sortingLayerName; set => _sortingLayerName = value; }
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object { }

    public static class SpriteAtlasManager
    {
        public static event Action<string, Action<SpriteAtlas>> atlasRequested;

        // Host face: the engine asks for an atlas by its tag.
        public static void RequestAtlas(string tag, Action<SpriteAtlas> callback) => atlasRequested?.Invoke(tag, callback);

        internal static void Reset() => atlasRequested = null;
    }
}
