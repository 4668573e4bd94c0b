/*
 * Edit-mode component that stores a seed, seeds Unity's global random generator with it and then
 * randomises every RandomSpriteSetter below it, inactive ones included, so a seed reproduces the
 * same sprites for the same hierarchy.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace _Project._Scripts.Utils
{
    [ExecuteInEditMode]
    public class Randomizer : MonoBehaviour
    {
        [SerializeField] private int _generationSeed;

        private void Awake()
        {
            if (!Application.isPlaying)
                EditorAwake();
        }

        private void EditorAwake()
        {
            // A seed of 0 means none has been chosen: the first edit-mode Awake picks one and
            // randomises once, and later loads keep the saved result.
            if (_generationSeed == 0)
            {
                _generationSeed = Random.Range(0, int.MaxValue);
                Randomize();
            }
        }

        public void NewSeed()
        {
            if (Application.isPlaying)
                return;

            _generationSeed = Random.Range(0, int.MaxValue);
            Randomize();
        }

        private void Randomize()
        {
            Random.InitState(_generationSeed);

            var randomSpriteSetters = GetComponentsInChildren<RandomSpriteSetter>(true);
            foreach (var setter in randomSpriteSetters)
            {
                setter.Randomize();
            }
        }
    }
}
