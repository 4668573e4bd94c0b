/*
 * Runs level dialogs and the tutorial in Level_01 and checks what each click, skip or trigger
 * changes on screen. Character registers an inactive UI prefab under "Dialog/<name>", which the
 * dialog places under AnimationParent, and Say maps such prefabs to the transitions one statement
 * runs on them. LoadWithDialog hands the statements and a music delay to the level as it loads.
 * Tutorial adds one message per entry with its timeout and an optional close-condition component,
 * and ClosesOn checks that a shown message hides after a given action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _Project._Scripts.Core;
using _Project._Scripts.Example;
using _Project._Scripts.Gameplay;
using _Project._Scripts.Gameplay.ActivationTriggers;
using _Project._Scripts.Gameplay.Tutorial;
using _Project._Scripts.Gameplay.UI.Dialog;
using Febucci.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static _Project._Scripts.Gameplay.UI.Dialog.AnimatedElementTransitionType;

namespace _Project._Scripts.Tests
{
    public class DialogTutorialTests : GameTest
    {
        private static DialogAnimatedElement Character(string name)
        {
            // The prefab is left inactive, so the components added here do not run on the template
            // itself.
            var go = Prefabs.UiObject(name, null);
            go.SetActive(false);
            var element = go.AddComponent<DialogAnimatedElement>();
            element.Animator = go.AddComponent<Animator>();
            go.AddComponent<Image>();
            Engine.AddAsset("Dialog/" + name, go);
            return element;
        }

        /// <summary>
        /// Each tuple gives an element, whether it autohides, and its transitions; an element
        /// listed twice keeps only its last entry, since the dictionary key is overwritten.
        /// </summary>
        private static DialogStatement Say(string term, CharacterType speaker, params (DialogAnimatedElement element, bool autohide, DialogAnimatedElementTransition[] transitions)[] elements)
        {
            var statement = new DialogStatement { TranslationKey = term, CharacterTypeSpeaking = speaker, AnimatedElements = new DialogElementToTransitionsListDict() };
            foreach (var (element, autohide, transitions) in elements)
                statement.AnimatedElements[element] = new TransitionsList { Autohide = autohide, Transitions = transitions.ToList() };
            return statement;
        }

        private static DialogAnimatedElementTransition Move(float x, float y) =>
            new DialogAnimatedElementTransition { Type = AnimatedElementTransitionType.Move, MovePositionX = x, MovePositionY = y, MoveDuration = 0.5f };

        private static DialogAnimatedElementTransition Do(AnimatedElementTransitionType type, string animation = null) =>
            new DialogAnimatedElementTransition { Type = type, AnimationName = animation };

        private static LevelScene LoadWithDialog(float musicDelay, params DialogStatement[] statements)
        {
            Boot("MainMenu");
            var data = ScriptableObject.CreateInstance<DialogSO>();
            data.Statements = statements.ToList();
            return LevelScene.Load("Level_01", l =>
            {
                l.Level.StartDialogData = data;
                l.Dialog.StartLevelMusicDelay = musicDelay;
            });
        }

        private static string Text(Component c) => c.GetComponent<TextMeshProUGUI>().text;

        [Fact]
        public void DialogPlaysItsStatementsOneClickAtATimeThenFadesOut()
        {
            var blobPrefab = Character("Blob");
            var greyPrefab = Character("Grey");
            var level = LoadWithDialog(3f,
                Say("ach_l1_desc", CharacterType.Blob, (blobPrefab, false, new[] { Move(0.25f, 0.5f) }), (greyPrefab, false, new[] { Move(0.75f, 0.5f), Do(Flip) })),
                Say("ach_l2_desc", CharacterType.Grey, (blobPrefab, true, new[] { Do(Highlight), Move(0.5f, 1f) }),
                    (greyPrefab, false, new[] { Do(PlayAnimation, "talk") })),
                Say("ach_l3_desc", CharacterType.Shon, (greyPrefab, false, new[] { Do(Hide) })));
            var dialog = level.Dialog;

            Engine.Run(2.5f);
            var blob = dialog.AnimationParent.Find("Blob").GetComponent<DialogAnimatedElement>();
            var grey = dialog.AnimationParent.Find("Grey").GetComponent<DialogAnimatedElement>();
            // Move(0.25, 0.5) ends at (480, 300) and Move(0.75, 0.5) at (1440, 300); with
            // Move(0.5, 1) giving (960, 600) later, these asserts scale x by 1920 and y by 600.
            Assert.Equal(new Vector2(480, 300), ((RectTransform)blob.transform).anchoredPosition);
            Assert.Equal(new Vector2(1440, 300), ((RectTransform)grey.transform).anchoredPosition);
            Assert.Equal(-1f, grey.transform.localScale.x);
            Assert.Equal("Blob", Text(dialog.NameText));
            // The music delay is 3 s, so at 2.5 s the music has not started and at 3.5 s it has.
            Assert.False(level.Music.isPlaying);

            Engine.Run(1f);
            Assert.True(level.Music.isPlaying);
            Assert.Equal("Complete level 1.", Text(dialog.TextAnimatorPlayer));

            // A click anywhere advances to the next statement and plays NextReplicaSfx. The second
            // statement then greys Blob through Highlight, moves it to (960, 600) and starts
            // Grey's "talk" animation.
            Click(Vector2.zero);
            Engine.Run(1f);
            Assert.Same(dialog.NextReplicaSfx, GameManager.Instance.SoundService.OneShotAudioSource.LastOneShot);
            Assert.Equal("Grey", Text(dialog.NameText));
            Assert.Equal("Complete level 2.", Text(dialog.TextAnimatorPlayer));
            Assert.Equal(Color.grey, blob.GetComponentInChildren<Image>().color);
            Assert.Equal(new Vector2(960, 600), ((RectTransform)blob.transform).anchoredPosition);
            Assert.Equal("talk", grey.Animator.CurrentState);

            Click(Vector2.zero);
            Engine.Run(1f);
            // Blob was marked autohide in the second statement and the third no longer lists it,
            // while Grey goes through its Hide transition.
            Assert.False(blob.gameObject.activeSelf);
            Assert.False(grey.gameObject.activeSelf);
            Assert.Equal("Shon", Text(dialog.NameText));

            // The music position is read before the last click to show the music keeps advancing
            // while the background fades to alpha 0 and the dialog object is deactivated.
            var musicPlayed = level.Music.timeSamples;
            Click(Vector2.zero);
            Engine.Run(1f);
            Assert.True(level.Music.timeSamples > musicPlayed);
            Assert.Equal(0f, dialog.BgCanvasGroup.alpha);
            Assert.False(dialog.gameObject.activeSelf);
        }

        [Fact]
        public void SkipEndsTheDialogAtOnceAndStartsTheMusic()
        {
            // A 100 s music delay lies far past the test's run, so music playing afterwards can
            // only come from SkipDialog.
            var level = LoadWithDialog(100f, Say("ach_l1_desc", CharacterType.Blob), Say("ach_l2_desc", CharacterType.Grey));

            Engine.Run(2.5f);
            level.Dialog.SkipDialog();
            Engine.Run(1f);

            Assert.True(level.Music.isPlaying);
            // The name still shows the first statement's speaker, so skipping does not step
            // through the remaining statements.
            Assert.Equal("Blob", Text(level.Dialog.NameText));
            Assert.False(level.Dialog.gameObject.activeSelf);
        }

        private static List<TutorialMessage> Tutorial(LevelScene level, params (float timeout, Type condition)[] messages)
        {
            var tutorial = new GameObject("Tutorial").AddComponent<TutorialController>();
            tutorial.TutorialMessages = messages.Select((m, i) =>
            {
                var go = Prefabs.UiObject($"Message{i}", level.Interface.transform);
                go.SetActive(false);
                var message = go.AddComponent<TutorialMessage>();
                message.VisibilityTimeout = m.timeout;
                message.ConditionCloseDelay = 0.2f;
                // The condition type is added as a component beside the message. Null adds none,
                // as for the first two messages, which close on timeout and click.
                if (m.condition != null) go.AddComponent(m.condition);
                return message;
            }).ToList();
            level.Level.Tutorial = tutorial;
            return tutorial.TutorialMessages;
        }

        private static void ClosesOn(TutorialMessage message, Action act)
        {
            // The 0.8 s wait after the act is longer than the 0.2 s ConditionCloseDelay that
            // Tutorial sets.
            Engine.Run(1.5f);
            Assert.True(message.gameObject.activeSelf);
            act();
            Engine.Run(0.8f);
            Assert.False(message.gameObject.activeSelf);
        }

        [Fact]
        public void TutorialShowsItsMessagesInTurnClosingOnTimeoutClickOrConditionOnlyOnce()
        {
            var gm = Boot("MainMenu", null, GameMode.BigFish_SE);
            List<TutorialMessage> messages = null;
            FindableObject cup = null;
            ClickOrTapTrigger door = null;
            var level = LevelScene.Load("Level_01", l =>
            {
                cup = l.Findable("cup", new Vector2(3, 1));
                door = l.Clickable("door", new Vector2(-3, 1));
                // Message 0 times out after 1 s. The rest have 100 s timeouts, so each must close
                // on its own trigger: a click on it, a drag, a click on the door, opening the
                // cup's UI hint or a scroll.
                messages = Tutorial(l, (1f, null), (100f, null), (100f, typeof(CameraMoveCloseCondition)),
                    (100f, typeof(ObjectClickedCloseCondition)), (100f, typeof(UiHintShownCloseCondition)), (100f, typeof(ZoomCloseCondition)));
            });
            var first = messages;

            Engine.Run(LevelScene.StartSeconds);
            Assert.True(first[0].gameObject.activeSelf);
            Assert.False(first[1].gameObject.activeSelf);
            Engine.Run(2f);
            Assert.False(first[0].gameObject.activeSelf);
            ClosesOn(first[1], () => first[1].OnPointerClick(new PointerEventData(EventSystem.current)));
            ClosesOn(first[2], () =>
            {
                // Holding the button across two frames, at x 960 and then 1000, drags the view,
                // which CameraMoveCloseCondition waits for.
                Input.SetMouseButton(0, true);
                foreach (var x in new[] { 960, 1000 })
                {
                    Input.SetMousePosition(new Vector2(x, 700));
                    Engine.Frame();
                }
                Input.SetMouseButton(0, false);
                Engine.Frame();
            });
            ClosesOn(first[3], () => Click(level.ScreenPoint(door)));
            ClosesOn(first[4], () => level.UiOf(cup).OnPointerClick(new PointerEventData(EventSystem.current)));
            ClosesOn(first[5], () => Input.SetScroll(1));
            // Closing the last message marks the tutorial as completed in saved progress.
            Assert.True(LevelScene.SavedProgress().TutorialCompleted);

            gm.SceneService.SwitchScene("Level_01");
            Engine.Run(LevelScene.StartSeconds + 1f);
            // Reloading reruns the Load callback, which builds a fresh message list; NotSame
            // proves the fresh list is checked, and none of it shows once completion is saved.
            Assert.NotSame(first, messages);
            Assert.All(messages, m => Assert.False(m.gameObject.activeSelf));
        }
    }
}
