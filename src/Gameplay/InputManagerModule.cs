/*
 * Turns a pointer press or release into activations of click triggers in the scene. Update skips
 * frames with no press or release, frames where the pointer is over UI, and frames where the
 * pointer is dragging. Otherwise it raycasts into 2D physics, using the dream layer mask when the
 * pointer is over a dream mask collider. It then activates the hit triggers that react to this
 * phase, putting blocking triggers first. Presses also show the empty-click particles, and
 * releases that reach no trigger play the empty-click sound. Init must run before Update, because
 * it supplies the input source and the camera.
 */
using System.Collections.Generic;
using System.Linq;
using _Project._Scripts.Core;
using _Project._Scripts.Gameplay.ActivationTriggers;
using _Project._Scripts.Gameplay.DreamLayer;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace _Project._Scripts.Gameplay
{
    public class InputManagerModule : MonoBehaviour
    {
        [SerializeField]
        GraphicRaycaster _graphicRaycaster;
        
        [SerializeField] 
        EventSystem _eventSystem;

        [SerializeField] 
        private LayerMask _defaultLayerMask;
        
        [SerializeField] 
        private LayerMask _dreamLayerMask;
        
        [SerializeField]
        private AudioSource _emptyClickAudio;

        public bool ObjectClickedThisFrame { get; private set; }
        
        private Camera _gameCamera;
        
        private int _cursorOverUiCheckFrame;
        private bool _isCursorOverUi;
        
        private InputWrapper _input;
        private ParticleSystem _emptyClickParticles;
        private AudioSource _audioSource;
        private LevelController _lc;

        void Update()
        {
            // Cleared every frame and set only when a trigger is activated below.
            ObjectClickedThisFrame = false;
            
            var mouseDown = _input.MouseDownOrTouchStart;
            var mouseUp = _input.MouseUpOrTouchEnd;
            
            // Disregard clicking on UI or the empty space
            if (!mouseDown && !mouseUp)
            {
                return;
            }
            if (IsCursorOverUI() || _input.IsDragging)
            {
                return;
            }
            
            // force update physics state to account for objects moved in the previous frame
            Physics2D.SyncTransforms();

            // When the pointer is over a dream mask collider, only dream layers are hit; otherwise
            // only default layers are hit.
            var mask = IsCursorOverDreamMask() ? _dreamLayerMask : _defaultLayerMask;
            // At most ten hits are gathered; unused slots keep a null transform and are filtered
            // out below.
            var hits = new RaycastHit2D[10]; 
            Physics2D.GetRayIntersectionNonAlloc(_gameCamera.ScreenPointToRay(_input.PointerPos), hits, 100f, mask);

            // Each hit resolves to the first ClickOrTapTrigger on its object or a parent, and each
            // trigger reacts either to a press or to a release. OrderBy is stable, so blocking
            // triggers come first and raycast order is kept within each group.
            var objects = hits
                .Where(h => h.transform != null)
                .Select(h => h.transform.GetComponentInParent<ClickOrTapTrigger>())
                .Where(trigger => trigger != null && trigger.enabled && (trigger.TriggerOnMouseDown ? mouseDown : mouseUp))
                .OrderBy(t => t.BlockRaycast ? 0 : 1).ToList();
            
            // Empty space click
            if (mouseDown && _emptyClickParticles != null)
            {
                var pos = _gameCamera.ScreenToWorldPoint(_input.PointerPos);
                _emptyClickParticles.transform.position = new Vector3(pos.x, pos.y, 0);
                _emptyClickParticles.Play();
            }

            // A release that reaches no trigger counts as an empty click; a press with no trigger
            // simply falls through the empty loop.
            if (objects.Count() == 0 && mouseUp)
            {
                if(_emptyClickAudio) _emptyClickAudio.Play();
                return;
            }
            
            // Object click
            foreach (var o in objects)
            {
                ObjectClickedThisFrame = true;
                o.Activate();
                
                // Because blocking triggers are sorted first, any blocking hit means only the
                // first one activates; with none, every non-blocking hit activates.
                if (o.BlockRaycast)
                {
                    return;
                }
            }
        }

        bool IsCursorOverDreamMask()
        {
            var hits = new RaycastHit2D[10]; 
            Physics2D.GetRayIntersectionNonAlloc(_gameCamera.ScreenPointToRay(_input.PointerPos), hits, 100f, _dreamLayerMask);
            return hits.ToList().Any(h => h.transform != null && h.transform.gameObject.CompareTag(DreamMask.DreamMaskColliderTag));
        }
        
        /// <summary>
        /// Returns true if the cursor is over UI, and very cheaply executes the check more than one time per frame
        /// </summary>
        public bool IsCursorOverUI()
        {
            if (_cursorOverUiCheckFrame == Time.frameCount)
            {
                return _isCursorOverUi;
            }
            
            // extremely inefficient raycast....
            _cursorOverUiCheckFrame = Time.frameCount;
            var pointerEventData = new PointerEventData(_eventSystem) { position = _input.PointerPos };
            var results = new List<RaycastResult>();
            _graphicRaycaster.Raycast(pointerEventData, results);

            _isCursorOverUi = results.Count > 0;
            return _isCursorOverUi;
        }

        public void Init(LevelController levelController)
        {
            _input = GameManager.Instance.Input;
            _gameCamera = levelController.GameCamera;
            // Particles are created as a child of this object only when the level supplies a
            // prefab; otherwise presses show no particles.
            if(levelController.EmptyClickParticles) _emptyClickParticles = Instantiate(levelController.EmptyClickParticles, transform);
        }
    }
}
