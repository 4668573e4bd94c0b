/*
 * Runs a note stream every frame. It moves each active pooled note along its local Y axis at a
 * fixed speed and switches off notes that travel past NotesLiveDistance. When the spawn interval
 * has passed, it reactivates an idle pooled note at a spawn point. A note's active flag marks it
 * as in use, and each spawned note is pointed at CollectNote, so its Execute call plays the
 * collect particles at its position.
 */
using System;
using System.Collections.Generic;
using _Project._Scripts.Core;
using UnityEngine;

namespace _Project._Scripts.Gameplay.Minigames
{
    public class FlyingNotes : MonoBehaviour
    {
        public float InitialNotesSpeed;
        public float InitialNotesPerSecond;
        public float NotesLiveDistance;
        public List<Transform> NoteSpawnPoints;
        public List<RockBandNote> NotesPool;
        public ParticleSystem NoteCollectedParticles;

        private Coroutine _playCycleCoroutine;

        private int _currentLivesCount;
        private float _timer;
        private float _lastNoteSpawnedTime;
        private float _lastDifficultyIncreaseTime;
        private int _difficultyLevel;
        private int _score;
        private int _lastSpawnPointIndex = -1;

        
        private void Update()
        {
            MinigameUpdate();
        }

        private void MinigameUpdate()
        {
            _timer += Time.deltaTime;
            
            // Distance per frame: for example, a speed of 4 and a 0.02 s frame move each note 0.08
            // units.
            var notesDistanceDelta = InitialNotesSpeed * Time.deltaTime;
            NotesPool.FindAll(n => n.gameObject.activeSelf).ForEach(n =>
            {
                   n.transform.Translate(new Vector3(0, notesDistanceDelta));
                   n.DistanceMoved += notesDistanceDelta; 
                   if (n.DistanceMoved >= NotesLiveDistance)
                   {
                       LoseNote(n);
                   }
            } )
                ;

            // The interval is 1 / InitialNotesPerSecond as a float: 2 per second spawns a note
            // once more than 0.5 s has passed, and 0 gives infinity, so nothing spawns.
            if (_timer - _lastNoteSpawnedTime > 1 / InitialNotesPerSecond)
            {
                SpawnNote();
            }
        }

        private void CollectNote(RockBandNote note)
        {
            note.gameObject.SetActive(false);
            NoteCollectedParticles.transform.position = note.transform.position;
            NoteCollectedParticles.Play();
        }
        
        private void LoseNote(RockBandNote note)
        {
            note.gameObject.SetActive(false);
        }
        
        private void SpawnNote()
        {
            RockBandNote note = NotesPool.Find(n => !n.gameObject.activeSelf);
            // When the pool is used up, the spawn time is left unchanged, so the spawn is retried
            // next frame.
            if (note == null)
            {
                return;
            }
            
            int spawnIndex;
            // Rerolls until the index differs from the last one, unless there is only one spawn
            // point; at least one point is required.
            do
            {
                spawnIndex = UnityEngine.Random.Range(0, NoteSpawnPoints.Count);
            }
            while (spawnIndex == _lastSpawnPointIndex && NoteSpawnPoints.Count > 1);

            Transform spawnPoint = NoteSpawnPoints[spawnIndex];
            _lastSpawnPointIndex = spawnIndex;
            _lastNoteSpawnedTime = _timer;
            note.gameObject.SetActive(true);
            note.DistanceMoved = 0;
            note.transform.position = spawnPoint.transform.position;
            note.OnNoteCollected = CollectNote;
        }
    }
}
