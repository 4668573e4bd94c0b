/*
 * Answers Unity's late-binding sprite atlas requests while enabled, loading one atlas from
 * Resources named after the current scene and caching it until ReleaseCurrentAtlas unloads it, so
 * the next request loads the atlas for whichever scene is current then.
 */
using UnityEngine;
using UnityEngine.U2D;

namespace _Project._Scripts.Core
{
    public class AtlasLoader : MonoBehaviour
    {
        SpriteAtlas _currentAtlas;

        void OnEnable()
        {
            SpriteAtlasManager.atlasRequested += OnAtlasRequested;
        }

        void OnDisable()
        {
            SpriteAtlasManager.atlasRequested -= OnAtlasRequested;
        }

        /// <summary>
        /// The requested tag is ignored, so every request gets the same cached atlas.
        /// </summary>
        void OnAtlasRequested(string atlasTag, System.Action<SpriteAtlas> callback)
        {
            if (_currentAtlas == null)
            {
                var sceneName = GameManager.Instance.SceneService.CurrentSceneName;
                _currentAtlas = Resources.Load<SpriteAtlas>($"LevelAtlases/{sceneName}");
            }
            callback(_currentAtlas);
        }

        public void ReleaseCurrentAtlas()
        {
            if (_currentAtlas == null)
            {
                return;
            }
            
            Resources.UnloadAsset(_currentAtlas);
            _currentAtlas = null;
        }
    }
}
