/*
 * Runs a timed input sequence on top of MiniGame. The start event launches a coroutine that waits
 * for the current animation to finish, then plays each RhythmGameElement in turn. For each element
 * it scores the first click or Space press within its duration, then waits for the success or
 * failure animation before moving on. After the last element it logs the score and ends the
 * minigame; the finish event, whether it comes from that call or from Escape, stops the coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using _Project._Scripts.Core;
using UnityEngine;
using UnityEngine.Serialization;

namespace _Project._Scripts.Gameplay.Minigames
{
    public class RhythmGame : MiniGame
    {
        public Animator GameAnimator;
        public string StartGameTrigger;
        public string SuccessTrigger;
        public string FailureTrigger;
        
        public string SpeedParam;
        public List<RhythmGameElement> GameSequence;
        
        private Coroutine _gameplayCoroutine;
        
        private int _score;


        private void Start()
        {
            OnMiniGameFinished.AddListener(MiniGameFinished);
            OnMiniGameStarted.AddListener(MiniGameStarted);
        }


        private void MiniGameFinished()
        {
            if (_gameplayCoroutine != null)
            {
                StopCoroutine(_gameplayCoroutine);
            }
        }
        
        /// <summary>
        /// Stopping any previous run first keeps two coroutines from driving the same animator.
        /// </summary>
        private void MiniGameStarted()
        {
            if (_gameplayCoroutine != null)
            {
                StopCoroutine(_gameplayCoroutine);
            }
            _gameplayCoroutine = StartCoroutine(GameplayCycle());
        }

        private IEnumerator GameplayCycle()
        {
            _score = 0;

            while (true)
            {
                // A normalizedTime of 1 or more on layer 0 means the current state has played
                // through once.
                if (GameAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
                {
                    break;
                }
                yield return null;
            }
            
            foreach (var instruction in GameSequence)
            {
                float instructionDuration = instruction.Duration;
                
                // For example, a 2 s element sets the speed parameter to 0.5; a Duration of 0
                // skips the wait loop and scores nothing.
                float animationSpeed = 1.0f / instructionDuration;
                 
               
                GameAnimator.SetTrigger(StartGameTrigger);
                GameAnimator.SetFloat(SpeedParam, animationSpeed);

                while (instructionDuration > 0)
                {
                    if (InputCheck())
                    {
                        // Elapsed time before this frame's deltaTime is taken: with a Duration of
                        // 2 and 0.8 s remaining, inputTime is 1.2.
                        float inputTime = instruction.Duration - instructionDuration;
                        yield return OnPlayerInput(instruction, inputTime);
                        break;
                    }

                    instructionDuration -= Time.deltaTime;
                    
                    if (instructionDuration <= 0)
                    {
                        // No input in time is scored as a press at the full Duration.
                        yield return OnPlayerInput(instruction, instruction.Duration);
                        break;
                    }

                    yield return null;
                }
                
            }

            Debug.Log($"Rhythm Game score: {_score}");
            EndMiniGame();
        }

        private IEnumerator OnPlayerInput(RhythmGameElement rhythmGameElement, float inputTime)
        {
            int points = rhythmGameElement.GetPoints(inputTime);
            switch (points)
            {
                case 1:
                case 2:
                    GameAnimator.SetTrigger(SuccessTrigger);
                    break;
                case 0:
                    GameAnimator.SetTrigger(FailureTrigger);
                    break;
            }

            _score += points;
            // Waiting one frame lets the animator enter the triggered state before its
            // normalizedTime is checked.
            yield return null;

            while (true)
            {
                if (GameAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
                {
                    break;
                }
                yield return null;
            }
        }
        
        private bool InputCheck() => Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Space);
    }
}
