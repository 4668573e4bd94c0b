/*
 * Shifts a layer by a fraction of how far the camera has moved since Start. With
 * ParallaxCoefficient 0.5, a camera that has moved 10 units right moves the layer 5 units right.
 */
using UnityEngine;

namespace _Project._Scripts.Gameplay.ParallaxLayer
{
    public class ParallaxLayerController : MonoBehaviour
    {
        public float ParallaxCoefficient;
        private Camera _camera;
        
        private Vector2 _cameraInitialPos;
        private Vector2 _layerInitialPos;

        private void Start()
        {
            _layerInitialPos = transform.position;
            _camera = FindObjectOfType<LevelController>().GameCamera;
            _cameraInitialPos = _camera.transform.position;
        }

        private void Update()
        {
            var offset = (Vector2) _camera.transform.position - _cameraInitialPos;
            // The sum is a Vector2, so the layer's z is set to 0 on every frame.
            transform.position = _layerInitialPos + offset * ParallaxCoefficient;
        }
    }
}
