/*
 * Runs the shooting game as one coroutine. Play starts it, Startup resets counters and lowers all
 * targets, and MinigameUpdate then raises a target each time the show interval passes and raises
 * difficulty on a timer. Cleanup runs once lives reach zero. Targets report back through callbacks
 * wired in Start: a hit adds a point and a loss removes a life. The stored coroutine is the
 * running flag; it blocks a second Play and makes the callbacks ignore hits and losses outside a
 * run, such as on targets shown after Cleanup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using _Project._Scripts.Core;
using _Project._Scripts.Gameplay.UI;
using _Project._Scripts.Utils;
using UnityEngine;

namespace _Project._Scripts.Gameplay.Minigames
{
    [Serializable]
    public class ShootingGameSettings
    {
        public int LivesCount = 3;
        public float InitialTargetsLifetime;
        public float InitialTargetsPerSecond;
        public float TargetsLifetimeStep;
        public float TargetsPerSecondStep;
        public float DifficultyGrowthTimeout;
        public float TargetMinLifetime = 1.0f;
    }
    
    public class ShootingMiniGame : MonoBehaviour
    {
        public ShootingGameSettings Settings;
        public MinigameScore ScoreDisplay;
        public MinigameLivesUi LivesDisplay;
        public List<ShootingGameTarget> Targets;

        private Coroutine _playCycleCoroutine;
        
        private int _currentLivesCount;
        private float _timer;
        private float _lastTargetShownTime;
        private float _lastDifficultyIncreaseTime;
        private int _difficultyLevel;
        private int _score;

        
        private void Start()
        {
            foreach (var t in Targets)
            {
                t.OnTargetHit = OnTargetHit;
                t.OnTargetLost = OnTargetLost;
            }
        }
        
        private void OnTargetHit(ShootingGameTarget target)
        {
            if (_playCycleCoroutine == null) return;
            _score++;
            ScoreDisplay.SetScore(_score);
        }

        private void OnTargetLost(ShootingGameTarget target)
        {
            if (_playCycleCoroutine == null) return;
            _currentLivesCount--;
            LivesDisplay.SetLives(_currentLivesCount);
        }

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
            
            var targetsPerSecond = Settings.InitialTargetsPerSecond + Settings.TargetsPerSecondStep * _difficultyLevel;
            // For example, 0.5 targets per second plus 0.1 per level gives 1 per second at level
            // 5, so a target rises once more than 1 s has passed.
            if (_timer - _lastTargetShownTime > 1 / targetsPerSecond)
            {
                Debug.Log("Show target called");
                ShowTarget();
            }

            if (_timer - _lastDifficultyIncreaseTime > Settings.DifficultyGrowthTimeout)
            {
                _difficultyLevel++;
                _lastDifficultyIncreaseTime = _timer;
            }
        }

        private void ShowTarget()
        {
            Targets.Shuffle();
            // Only a fully lowered target can be picked, and the first hidden one in the shuffled
            // list is used.
            var target = Targets.Find(t => t.IsHidden);

            // When no target is lowered, the show time is left unchanged and the show is retried
            // next frame.
            if (target == null)
            {
                return;
            }
            _lastTargetShownTime = _timer;
            float targetLifetime =
                Settings.InitialTargetsLifetime + Settings.TargetsLifetimeStep * _difficultyLevel;
            
            // For example, an initial lifetime of 3 with a step of -0.25 gives 2 s at level 4;
            // level 12 gives 0, which is raised to TargetMinLifetime (1 by default).
            targetLifetime = Mathf.Max(Settings.TargetMinLifetime, targetLifetime);
                
            target.Show(targetLifetime);
        }

        private void Startup()
        {
            _score = 0;
            _timer = 0f;
            _lastDifficultyIncreaseTime = 0f;
            _lastTargetShownTime = 0f;
            _difficultyLevel = 0;
            _currentLivesCount = Settings.LivesCount;
            LivesDisplay.SetLives(_currentLivesCount);
            ScoreDisplay.Reset();
            
            foreach (var t in Targets)
            {
                // Targets count as hidden only after their lowering tween ends, so the first shows
                // wait for it.
                t.Hide();
            }
        }

        private void Cleanup()
        {
            LivesDisplay.SetLives(0);
            ScoreDisplay.SaveCurrentScore();
            _playCycleCoroutine = null;

            foreach (var t in Targets)
            {
                t.Show();
            }
        }
    }
}
