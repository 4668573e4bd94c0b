/*
 * Runs the rock band note game as one coroutine. Play starts it, Startup resets state and starts
 * the music and the musician and fan animations, and MinigameUpdate then moves notes, spawns them
 * and raises difficulty each frame. Cleanup runs once lives reach zero. Notes come from a reusable
 * pool in which an active object means a note in play: a collected note adds a point through
 * CollectNote, and a note that passes NotesLiveDistance costs a life through LoseNote. The stored
 * coroutine doubles as the running flag, blocking a second Play until Cleanup clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using _Project._Scripts.Core;
using _Project._Scripts.Gameplay.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace _Project._Scripts.Gameplay.Minigames
{
    /// <summary>
    /// Tuning for one run; note speed and spawn rate each grow by their step once per difficulty
    /// level.
    /// </summary>
    [Serializable]
    public class RockBandGameSettings
    {
        public int LivesCount = 3;
        public float InitialNotesSpeed;
        public float InitialNotesPerSecond;
        public float SpeedGrowthStep;
        public float NotesPerSecondGrowthStep;
        public float DifficultyGrowthTimeout;
        public float NotesLiveDistance;
    }
    
    public class RockBandMinigame : MonoBehaviour
    {
        public RockBandGameSettings Settings;
        public AudioSource MiniGameAudio;
        public MinigameScore ScoreDisplay;
        public MinigameLivesUi LivesDisplay;
        public List<Animator> Musicians;
        public List<Transform> NoteSpawnPoints;
        public List<RockBandNote> NotesPool;
        public ParticleSystem NoteCollectedParticles;
        public List<Animator> Fans;
        

        /// <summary>
        /// Animator parameter hashes are computed once and shared by every instance.
        /// </summary>
        private static int IsDancingAnimatorParam = Animator.StringToHash("IsDancing");
        private static int IsPlayingAnimatorParam = Animator.StringToHash("IsPlaying");
        
        private Coroutine _playCycleCoroutine;

        private int _currentLivesCount;
        private float _timer;
        private float _lastNoteSpawnedTime;
        private float _lastDifficultyIncreaseTime;
        private int _difficultyLevel;
        private int _score;
        private int _lastSpawnPointIndex = -1;
        
        public void Play()
        {
            if (_playCycleCoroutine != null)
            {
                return;
            }
            _playCycleCoroutine = StartCoroutine(GameCycleCoroutine());
        }

        private IEnumerator GameCycleCoroutine()
        {
            Startup();
            // Several notes can be lost in one frame, so lives may drop below zero; the loop ends
            // as soon as lives are no longer positive.
            while (_currentLivesCount > 0)
            {
                MinigameUpdate();
                yield return null;
            }
            Cleanup();
        }

        private void MinigameUpdate()
        {
            _timer += Time.deltaTime;
            
            // Speed grows linearly: an initial speed of 2 with a step of 0.5 gives 3 units per
            // second at level 2.
            var notesDistanceDelta = (Settings.InitialNotesSpeed + Settings.SpeedGrowthStep * _difficultyLevel) * Time.deltaTime;
            NotesPool.FindAll(n => n.gameObject.activeSelf).ForEach(n =>
            {
                   n.transform.Translate(new Vector3(0, notesDistanceDelta));
                   n.DistanceMoved += notesDistanceDelta; 
                   if (n.DistanceMoved >= Settings.NotesLiveDistance)
                   {
                       LoseNote(n);
                   }
            } )
                ;

            float notesPerSecond = Settings.InitialNotesPerSecond + Settings.NotesPerSecondGrowthStep * _difficultyLevel;
            // For example, 1 per second plus 0.25 per level gives 2 per second at level 4, so a
            // note spawns once more than 0.5 s has passed.
            if (_timer - _lastNoteSpawnedTime > 1 / notesPerSecond)
            {
                SpawnNote();
            }

            // Difficulty rises one level each time more than DifficultyGrowthTimeout seconds pass;
            // with a 10 s timeout, level 1 arrives just after 10 s.
            if (_timer - _lastDifficultyIncreaseTime > Settings.DifficultyGrowthTimeout)
            {
                _difficultyLevel++;
                _lastDifficultyIncreaseTime = _timer;
            }
        }

        private void CollectNote(RockBandNote note)
        {
            note.gameObject.SetActive(false);
            _score++;
            ScoreDisplay.SetScore(_score);
            NoteCollectedParticles.transform.position = note.transform.position;
            NoteCollectedParticles.Play();
        }
        
        private void LoseNote(RockBandNote note)
        {
            note.gameObject.SetActive(false);
            _currentLivesCount--;
            LivesDisplay.SetLives(_currentLivesCount);
        }
        
        private void SpawnNote()
        {
            RockBandNote note = NotesPool.Find(n => !n.gameObject.activeSelf);
            if (note == null)
            {
                // When every pooled note is in play, the spawn time is left unchanged and the
                // spawn is retried next frame.
                return;
            }
            
            int spawnIndex;
            do
            {
                spawnIndex = Random.Range(0, NoteSpawnPoints.Count);
            }
            while (spawnIndex == _lastSpawnPointIndex && NoteSpawnPoints.Count > 1);

            Transform spawnPoint = NoteSpawnPoints[spawnIndex];
            _lastSpawnPointIndex = spawnIndex;
            _lastNoteSpawnedTime = _timer;
            note.gameObject.SetActive(true);
            note.DistanceMoved = 0;
            note.transform.position = spawnPoint.transform.position;
            // The callback is reassigned on each spawn so that the note's Execute routes back to
            // this game.
            note.OnNoteCollected = CollectNote;
        }

        private void Startup()
        {
            // Resets all per-run state, since the same component can be played again after
            // Cleanup.
            _score = 0;
            _timer = 0f;
            _lastNoteSpawnedTime = 0f;
            _lastDifficultyIncreaseTime = 0f;
            _difficultyLevel = 0;
            _lastSpawnPointIndex = -1;

            _currentLivesCount = Settings.LivesCount;
            ScoreDisplay.Reset();
            LivesDisplay.SetLives(_currentLivesCount);
            
            MiniGameAudio.Play();
            
            Musicians.ForEach(p => p.SetBool(IsPlayingAnimatorParam, true));
            
            Fans.ForEach(f => f.SetBool(IsDancingAnimatorParam, true));
        }

        private void Cleanup()
        {
            LivesDisplay.SetLives(0);
            ScoreDisplay.SaveCurrentScore();
            _playCycleCoroutine = null;
            MiniGameAudio.Stop();
            // Returning every note to the pool leaves none in play for the next run.
            NotesPool.ForEach(n =>
            {
                n.DistanceMoved = 0;
                n.gameObject.SetActive(false);
            });
            Musicians.ForEach(p => p.SetBool(IsPlayingAnimatorParam, false));
            Fans.ForEach(f => f.SetBool(IsDancingAnimatorParam, false));
        }
    }
}
