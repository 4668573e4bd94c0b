/*
 * Runs a dialog asset as a coroutine over a message box and a set of animated characters.
 * PlayDialog slides the box in, spawns each element prefab the dialog uses into a name-keyed
 * cache, fades the box in, then shows statements one by one, waiting for a mouse release or touch
 * end before moving on. Each element transition becomes a DOTween sequence kept in
 * _activeTweeners; these are completed and killed when the statement ends. SkipDialog sets a flag
 * that ends both the wait and the statement loop. SetMaterial should run before PlayDialog so that
 * newly spawned elements get the scheme.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using _Project._Scripts.Core;
using Febucci.UI;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace _Project._Scripts.Gameplay.UI.Dialog
{
    public class DialogController : MonoBehaviour, IUiMaterialSetter
    {
        public RectTransform AnimationParent;
        public Localize NameText;
        public TextAnimatorPlayer TextAnimatorPlayer;
        public CanvasGroup MessageCanvasGroup;
        public CanvasGroup BgCanvasGroup;
        public AudioClip NextReplicaSfx;
        
        public float FadeDuration = 0.5f;
        public float StartLevelMusicDelay = 5f;

        private Coroutine _dialogCoroutine;
        /// <summary>
        /// Set by SkipDialog, polled during the statement wait and after each statement, and reset
        /// by PlayDialog after the slide-in.
        /// </summary>
        private bool _skipCheck;
        
        /// <summary>
        /// Holds one spawned copy per prefab name, reused across statements and across later
        /// dialogs on this controller.
        /// </summary>
        private readonly List<DialogAnimatedElement> _elementsCache = new();
        /// <summary>
        /// Holds the sequences started for the current statement; CleanupTweeners empties it.
        /// </summary>
        private readonly List<Sequence> _activeTweeners = new();
        
        /// <summary>
        /// Kept so that elements spawned later by PrepareAnimatedElements get the same scheme.
        /// </summary>
        private ColorSchemeData _dialogColorScheme;

        /// <summary>
        /// A speaker missing from this map makes the lookup in ShowStatementCoroutine throw.
        /// </summary>
        private static Dictionary<CharacterType, string> CharacterNameKeys = new()
        {
            { CharacterType.Blob, "character-blob"},
            { CharacterType.Grey, "character-grey"},
            { CharacterType.Reptiloid, "character-reptiloid"},
            { CharacterType.Shon, "character-shon"},
            { CharacterType.Slime, "character-slime"},
        };

        public IEnumerator FadeOut()
        {
            AnimationParent.gameObject.SetActive(false);
            // Only the background tween is awaited; the message fade runs alongside it for the
            // same FadeDuration.
            var fadeOutTween = DOTween.To(() => BgCanvasGroup.alpha, x => BgCanvasGroup.alpha = x, 0f, FadeDuration);
            DOTween.To(() => MessageCanvasGroup.alpha, x => MessageCanvasGroup.alpha = x, 0f, FadeDuration);
            while (fadeOutTween.IsActive() && fadeOutTween.IsPlaying())
            {
                yield return null;
            }
            // The whole object is deactivated once the background fade finishes.
            gameObject.SetActive(false);
        }
        
        public void SetMaterial(ColorSchemeData colorScheme)
        {
            _dialogColorScheme = colorScheme;
            // GetComponentsInChildren also returns this component, since it implements
            // IUiMaterialSetter itself, so it is excluded here to avoid calling SetMaterial on
            // itself again; inactive children are included.
            List<IUiMaterialSetter> setters = GetComponentsInChildren<IUiMaterialSetter>(true).Except(new []{this}).ToList();
            for (int i = 0; i < setters.Count; i++)
            {
                setters[i].SetMaterial(colorScheme);
            }
        }

        public IEnumerator PlayDialog(DialogSO dialogData, Action startLevelMusicAction)
        {
            if (dialogData == null)
            {
                Debug.LogError("DialogController::PlayDialog - dialogData is null.");
                yield break;
            }
            
            // An empty delayed call whose OnComplete starts the level music after
            // StartLevelMusicDelay seconds, running in parallel with the dialog.
            var startLevelMusic = DOVirtual.DelayedCall(StartLevelMusicDelay, () => {}).OnComplete(() =>
            {
                startLevelMusicAction.Invoke();
            });
            yield return StartupAnimation();
            
            // Cleared after the slide-in, so a SkipDialog call made before this point has no
            // effect.
            _skipCheck = false;
            PrepareAnimatedElements(dialogData);
            
            // One frame passes between spawning the elements and starting the fade-in.
            yield return null;
            
            var dialogBoxFadeTween = DOTween.To(() => MessageCanvasGroup.alpha, x => MessageCanvasGroup.alpha = x, 1f, FadeDuration);

            while (dialogBoxFadeTween.IsActive() && dialogBoxFadeTween.IsPlaying())
            {
                yield return null;
            }

            foreach (var statement in dialogData.Statements)
            {
                yield return ShowStatementCoroutine(statement);
                
                if (_skipCheck)
                {
                    break;
                }
            }
            
            // If the dialog ends before the delay runs out, completing the call fires OnComplete
            // now, so the music starts at whichever comes first: the delay or the dialog's end.
            if (startLevelMusic.IsActive() && startLevelMusic.IsPlaying())
            {
                startLevelMusic.Complete();
            }
        }

        private IEnumerator StartupAnimation()
        {
            RectTransform dialogRect = MessageCanvasGroup.GetComponent<RectTransform>();
            // Starts the box two of its own heights below its anchor, then slides it up to y 0
            // over one second.
            dialogRect.anchoredPosition = new Vector2(dialogRect.anchoredPosition.x, -dialogRect.rect.height * 2f);
            
            // Clears the previous text and speaker name so nothing stale shows during the slide.
            TextAnimatorPlayer.ShowText(null);
            NameText.GetComponent<TMPro.TextMeshProUGUI>().text = "";
            yield return null;
            
            var tween = DOTween.To(() => dialogRect.anchoredPosition, 
                x => dialogRect.anchoredPosition = x, 
                new Vector2(dialogRect.anchoredPosition.x, 0), 
                1f);
            while (tween.IsActive() && tween.IsPlaying())
            {
                yield return null;
            }
        }

        public void SkipDialog()
        {
            _skipCheck = true;
        }

        private void PrepareAnimatedElements(DialogSO dialogData)
        {
            foreach (var statement in dialogData.Statements)
            {
                foreach (DialogAnimatedElement animatedElementPrefab in statement.AnimatedElements.Keys)
                {
                    // Instantiate changes the copy's name, so the copy is renamed to the prefab's
                    // name below; that name is the cache key here and in ShowStatementCoroutine.
                    DialogAnimatedElement cachedElement = _elementsCache.Find(obj => obj.gameObject.name == animatedElementPrefab.gameObject.name);
                    if (cachedElement == null)
                    {
                        cachedElement = Instantiate(animatedElementPrefab, AnimationParent);
                        cachedElement.gameObject.name = animatedElementPrefab.gameObject.name;
                        cachedElement.SetMaterial(_dialogColorScheme);
                        // New copies start hidden; a Move transition shows them.
                        cachedElement.Hide();
                        _elementsCache.Add(cachedElement);
                    }
                }
            }
        }

        private IEnumerator ShowStatementCoroutine(DialogStatement statement)
        {
            TextAnimatorPlayer.ShowText(null);
            // Each transition gets its own sequence, so transitions of one element run in
            // parallel, ordered only by their Delay values.
            foreach (var animatedElementPrefab in statement.AnimatedElements.Keys)
            {
                DialogAnimatedElement animatedElement = _elementsCache.Find(obj => obj.gameObject.name == animatedElementPrefab.gameObject.name);
                var list = statement.AnimatedElements[animatedElementPrefab];
                foreach (var animatedElementTransition in list.Transitions)
                {
                    ExecuteAnimatedElementTransition(animatedElement, animatedElementTransition);
                }
            }
            
            // Sets the speaker label through its localization term.
            string nameTerm = CharacterNameKeys[statement.CharacterTypeSpeaking];
            NameText.SetTerm(nameTerm);
            
            string translation = LocalizationManager.GetTranslation(statement.TranslationKey);
            
            if (statement.ShowTextDelay > 0)
            {
                yield return new WaitForSeconds(statement.ShowTextDelay);
            }
            
            TextAnimatorPlayer.ShowText(translation);
            // The click check starts one frame after the text appears.
            yield return null;
            while (!GameManager.Instance.Input.MouseUpOrTouchEnd)
            {
                yield return null;
                if (_skipCheck)
                {
                    // On skip, running sequences are finished and the statement ends without the
                    // click sound or autohiding.
                    CleanupTweeners();
                    yield break;
                }
            }
            
            GameManager.Instance.SoundService.PlayOneShot(NextReplicaSfx);
            
            // Completing the sequences snaps unfinished moves to their end positions before the
            // next statement starts.
            CleanupTweeners();
            
            foreach (var animatedElementPrefab in statement.AnimatedElements.Keys)
            {
                var list = statement.AnimatedElements[animatedElementPrefab];
                // Only elements whose list has Autohide set are hidden after the click; the others
                // stay for the next statement.
                if (list.Autohide)
                {
                    DialogAnimatedElement animatedElement = _elementsCache.Find(obj => obj.gameObject.name == animatedElementPrefab.gameObject.name);
                    animatedElement.Hide();
                }
            }
        }

        private void CleanupTweeners()
        {
            for (int i = 0; i < _activeTweeners.Count; i++)
            {
                var tweener = _activeTweeners[i];
                if (tweener == null)
                {
                    continue;
                }
                
                if (tweener.IsActive())
                {
                    // Complete applies each sequence's end state before Kill removes it.
                    tweener.Complete();
                    tweener.Kill();
                    _activeTweeners[i] = null;
                }
            }
            
            _activeTweeners.Clear();
        }
        
        private void ExecuteAnimatedElementTransition(DialogAnimatedElement element, DialogAnimatedElementTransition transition)
        {
            // Positions are fractions of the parent: a parent 1000 wide and 600 high with
            // MovePositionX 0.5 and MovePositionY 1.5 gives (500, 900).
            Sequence s = DOTween.Sequence();
           
            // The interval delays everything appended after it in this sequence.
            if (transition.Delay > 0)
            {
                s.AppendInterval(transition.Delay);
            }

            // An instant change waits out the delay in the sequence; with no delay it happens at once.
            void Change(Action change)
            {
                if (transition.Delay > 0) s.Append(DOVirtual.DelayedCall(0, change.Invoke));
                else change();
            }
            
            switch (transition.Type)
            {
                case AnimatedElementTransitionType.Move:
                    // A hidden element appears at the target through Show instead of moving there.
                    if (element.IsHidden)
                    {
                        float x = AnimationParent.rect.width * transition.MovePositionX;
                        float y = AnimationParent.rect.height * transition.MovePositionY;
                        Vector2 pos = new Vector2(x, y);
                        s.Append(element.Show(pos));
                    }
                    else
                    {
                        RectTransform rect = element.GetComponent<RectTransform>();
                        float x = AnimationParent.rect.width * transition.MovePositionX;
                        float y = AnimationParent.rect.height * transition.MovePositionY;
                        s.Append(DOTween.To(() => rect.anchoredPosition, 
                            x => rect.anchoredPosition = x, 
                            new Vector2(x, y),
                            transition.MoveDuration));
                    }
                    break;
                case AnimatedElementTransitionType.PlayAnimation:
                    // Wrapped in a zero-length call so it fires after the Delay interval, or at
                    // once when there is none.
                    Tween animationTween = DOVirtual.DelayedCall(0, () =>
                    {
                        element.PlayAnimation(transition.AnimationName);
                    });
                    s.Append(animationTween);
                    break;
                case AnimatedElementTransitionType.Highlight:
                    // Images are gathered now but recoloured when the change runs; white marks a
                    // highlighted element and grey a dimmed one.
                    Image[] images = element.gameObject.GetComponentsInChildren<Image>();
                    Color color = transition.HighlightEnabled ? Color.white : Color.grey;
                    Change(() =>
                    {
                        foreach (var image in images)
                        {
                            image.color = color;
                        }
                    });
                    break;
                case AnimatedElementTransitionType.Hide:
                    Change(element.Hide);
                    break;
                case AnimatedElementTransitionType.Flip:
                    // Negates the x scale, so each Flip mirrors the element and two flips restore
                    // it.
                    Change(() => element.transform.localScale = Vector3.Scale(element.transform.localScale, new Vector3(-1, 1, 1)));
                    break;
            }
            
            // Kept so that CleanupTweeners can finish this sequence when the statement ends.
            _activeTweeners.Add(s);
        }
    }
}
