/*
 * Makes a one-off blurred snapshot of the game: one frame after Start it renders the main camera
 * without the UI layer into the render texture, blurs it in two passes, enables the RawImage and
 * restores the camera. Nothing renders into it again, so the image stays frozen.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace _Project._Scripts.Utils
{
    public class CameraBlurredTexture : MonoBehaviour
    {
        [SerializeField] private RawImage RawImage;
        [SerializeField] private Shader VerticalBlurShader;
        [SerializeField] private Shader HorizontalBlurShader;

        [SerializeField] private float BlurStrength = 5;
        [SerializeField] private RenderTexture _renderTexture;

        private Material _verticalMaterial;
        private Material _horizontalMaterial;
        private RenderTexture _tempTexture;

        private Camera _gameCamera;

        private static readonly int Size = Shader.PropertyToID("_Size");

        private IEnumerator Start()
        {
            _gameCamera = Camera.main;

            _tempTexture = new RenderTexture(
                _renderTexture.width, _renderTexture.height, 32);

            _verticalMaterial = new Material(VerticalBlurShader);
            _horizontalMaterial = new Material(HorizontalBlurShader);

            yield return null;
            if (!_gameCamera)
            {
                Debug.LogError("CameraBlurredTexture error - Camera.main is null");
                yield break;
            }

            _gameCamera.targetTexture = _renderTexture;
            // Clearing the UI layer bit keeps interface elements out of the captured image; the
            // bit is set back once the capture is done.
            _gameCamera.cullingMask &= ~(1 << LayerMask.NameToLayer("UI"));
            _gameCamera.Render();

            // Strength is divided by the texture size, so 5 on a 1080-pixel-high texture gives
            // 0.00463.
            _verticalMaterial.SetFloat(Size, BlurStrength / _renderTexture.height);
            _horizontalMaterial.SetFloat(Size, BlurStrength / _renderTexture.width);

            // Horizontal pass into the temporary texture, then vertical pass back, so the blurred
            // result ends in _renderTexture.
            Graphics.Blit(_renderTexture, _tempTexture, _horizontalMaterial);
            Graphics.Blit(_tempTexture, _renderTexture, _verticalMaterial);

            RawImage.enabled = true;

            _gameCamera.targetTexture = null;
            _gameCamera.cullingMask |= 1 << LayerMask.NameToLayer("UI");
        }

        private void OnDestroy()
        {
            Destroy(_tempTexture);
            Destroy(_verticalMaterial);
            Destroy(_horizontalMaterial);
        }
    }
}
