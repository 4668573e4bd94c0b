/*
 * Trigger fired through Activate that checks every applicable requirement on its GameObject. If
 * any requirement is unmet, it runs the fallbacks in place of the results. Awake gathers
 * requirements, results and fallbacks from this object's components, keeping only those whose
 * layer fits this trigger. With _persistentResults, a successful activation records a flag keyed
 * by the current scene name and transform.GetPath(). On a later load, Start replays every result
 * through ExecuteImmediately when that flag is set.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using _Project._Scripts.Core;
using _Project._Scripts.Gameplay.ActivationFallbacks;
using _Project._Scripts.Utils;
using UnityEngine;
using UnityEngine.Serialization;

namespace _Project._Scripts.Gameplay.ActivationTriggers
{
    public class ClickOrTapTrigger : AbstractTrigger, IInteractionTrigger
    {
        [SerializeField] private TriggerLayer _triggerLayer;

        public bool BlockRaycast;
        public bool TriggerOnMouseDown;

        [SerializeField] private bool _persistentResults;
        
        public TriggerLayer TriggerLayer => _triggerLayer;
        
        private List<AbstractActivationFallback> _fallbacks;
        
        public void Activate()
        {
            // Exists on an empty list is false, so a trigger with no requirements always goes
            // ahead.
            if (_interactionRequirements.Exists(r => !r.IsMet))
            {
                Debug.Log($"{gameObject.name}: clicked received, but some requirements are not met.");
                _fallbacks.ForEach(f =>
                {
                    // Each component is wrapped on its own, so one that throws is logged and the
                    // rest still run.
                    try
                    {
                        f.Execute();
                    }
                    catch (Exception e)
                    {
                        Debug.LogError($"Error occured in object {gameObject.name}, in fallback component {f.GetType()}");
                        Debug.LogError(e);
                    }
                });
                return;
            }

            _interactionResults.ForEach(r =>
            {
                try
                {
                    r.Execute();
                }
                catch (Exception e)
                {
                    Debug.LogError($"Error occured in object {gameObject.name}, in result component {r.GetType()}");
                    Debug.LogError(e);
                }
            });
            
            // The flag is saved only on the success path and after the results have run; it is
            // keyed by the object's path, so renaming or re-parenting the object changes the key.
            if (_persistentResults)
            {
                var gm = GameManager.Instance;
                var path = transform.GetPath();
                gm.ProfileService.SetLevelObjectState(gm.SceneService.CurrentSceneName, path);
            }

            OnActivated.Invoke();
        }

        private void Awake()
        {
            // The lists are built in Awake so they are ready before Start replays saved state.
            _interactionRequirements =  GetComponents<IInteractionRequirement>()
                .Where(r => r.IsApplicable(this)).ToList();
            _interactionResults =  GetComponents<IInteractionResult>()
                .Where(r => r.IsApplicable(this)).ToList();
            _fallbacks = GetComponents<AbstractActivationFallback>()
                .Where(r => r.IsApplicable(this)).ToList();
        }

        private void Start()
        {
            if (_persistentResults == false)
                return;
            
            var gm = GameManager.Instance;
            var path = transform.GetPath();
            if (gm.ProfileService.GetLevelObjectState(gm.SceneService.CurrentSceneName, path))
            {
                Debug.Log($"Loading state for object {gameObject.name}");
                _interactionResults.ForEach(r =>
                {
                    try
                    {
                        r.ExecuteImmediately();
                    }
                    catch (Exception e)
                    {
                        Debug.LogError($"Error occured in object {gameObject.name}, in result component {r.GetType()}");
                        Debug.LogError(e);
                    }
                });
            
                // OnActivated fires on replay too, so listeners treat a restored trigger as
                // activated.
                OnActivated.Invoke();
            }
        }
    }
}
