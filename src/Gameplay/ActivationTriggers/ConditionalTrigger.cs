/*
 * Trigger that runs without input. It listens to the change event of every applicable requirement
 * and executes its results once all of them are met. With _executeOnce set, which is the default,
 * it fires a single time; without it, it fires again each time a change finds all requirements
 * met. IsDisabled suppresses reactions while it is set. With _persistentResults, a success records
 * a flag for the current scene and object path, and Start replays the results immediately when
 * that flag exists.
 */
using System;
using System.Linq;
using _Project._Scripts.Core;
using _Project._Scripts.Utils;
using UnityEngine;
using UnityEngine.Events;

namespace _Project._Scripts.Gameplay.ActivationTriggers
{
    public class ConditionalTrigger : AbstractTrigger, IInteractionTrigger
    {
        [SerializeField] private TriggerLayer _triggerLayer;
  
        [SerializeField] private bool _executeOnce = true;
        [SerializeField] private bool _persistentResults;
        
        private bool _isActivated;
        
        public TriggerLayer TriggerLayer => _triggerLayer;
        public bool IsDisabled { get; set; }

        private void Awake()
        {
            _interactionRequirements =  GetComponents<IInteractionRequirement>()
                .Where(r => r.IsApplicable(this)).ToList();
            _interactionResults =  GetComponents<IInteractionResult>()
                .Where(r => r.IsApplicable(this)).ToList();
            
            // Only state changes are heard, so requirements that are already met at Awake do not
            // fire the trigger until one of them changes.
            _interactionRequirements.ForEach(r => r.OnRequirementStateChange.AddListener(OnRequirementStateChange));
        }
        
        private void OnRequirementStateChange()
        {
            // && binds tighter than ||, so this returns when the trigger is disabled, or when it
            // has already fired and is limited to once.
            if (IsDisabled || _isActivated && _executeOnce)
                return;
            
            if (_interactionRequirements.Exists(r => !r.IsMet))
                return;
            
            // The flag is set before the results run, so a result that changes a requirement and
            // re-enters this handler is stopped by the execute-once check.
            _isActivated = true;
            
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
            
            if (_persistentResults)
            {
                var gm = GameManager.Instance;
                var path = transform.GetPath();
                gm.ProfileService.SetLevelObjectState(gm.SceneService.CurrentSceneName, path);
            }

            OnActivated.Invoke();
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
                        // The flag is set inside the loop, so it is raised only when at least one
                        // result exists; with _executeOnce, it then blocks a later live
                        // activation.
                        _isActivated = true;
                        r.ExecuteImmediately();
                    }
                    catch (Exception e)
                    {
                        Debug.LogError($"Error occured in object {gameObject.name}, in result component {r.GetType()}");
                        Debug.LogError(e);
                    }
                });
            
                OnActivated.Invoke();
            }
        }
    }
}
