/*
 * Groups findable objects into a set that counts as complete once every member is found. Init must
 * run first: it subscribes to each member's found event and points each member back at this set.
 * When the last member is found, the set raises its completion event and, if a director is
 * assigned, plays a cutscene one frame later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using _Project._Scripts.Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;

namespace _Project._Scripts.Gameplay
{
    public class FindableSet : MonoBehaviour
    {
        public bool IsComplete => FindableObjects.TrueForAll(o => o.IsFound);

        public string SetHintTerm;
        public List<FindableObject> FindableObjects;

        public FindableObjectToFloatDict AnimationDelays = new();
        
        public UnityEvent OnSetCompleted = new();

        public PlayableDirector AnimationDirector;

        public void Init()
        {
            foreach (var findableObject in FindableObjects)
            {
                findableObject.OnFindableFound.AddListener(OnSetObjectFound);
                findableObject.FindableSet = this;
            }
        }
        
        private void OnSetObjectFound(FindableObject foundObject)
        {
            // Any member still unfound means the set is not complete yet, so nothing happens until
            // the final find.
            if (FindableObjects.Exists(f => !f.IsFound))
            {
                return;
            }
            OnSetCompleted.Invoke();

            if (AnimationDirector != null)
            {
                StartCoroutine(SetCompletedCoroutine(foundObject));
            }
        }

        IEnumerator SetCompletedCoroutine(FindableObject foundObject)
        {
            // Waits one frame before looking up the level controller and starting the cutscene.
            yield return null;
            var level = FindObjectOfType<LevelController>();
            // The delay is looked up by the object whose find completed the set, and falls back to
            // 0 when that object has no entry.
            level.PlayCutscene(AnimationDirector, AnimationDelays.ContainsKey(foundObject) ? AnimationDelays[foundObject] : 0,level.CurrentLevelState == LevelController.LevelState.Initialization);
        }
    }

    [Serializable]
    public class FindableObjectToFloatDict : UnitySerializedDictionary<FindableObject, float> {}
}
