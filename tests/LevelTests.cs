/*
 * Plays a level through simulated input and checks what the player sees and what gets saved.
 * BootLevel boots to the main menu, then loads Level_01 with a populate callback that places
 * findables, sets, collectables and clickables. It keeps the resulting LevelScene in _level and
 * runs the start sequence before any input. The input helpers turn scene objects into screen
 * points and push mouse, key and axis state into the simulated Input. They then advance single
 * frames or whole seconds, so timed windows, hints and cutscenes can be checked at exact moments.
 * Saved state is read back through LevelScene.SavedProgress and SavedProfile.
 */
using System;
using System.Linq;
using _Project._Scripts._Animation;
using _Project._Scripts.Core;
using _Project._Scripts.Example;
using _Project._Scripts.Gameplay;
using _Project._Scripts.Gameplay.ActivationResults;
using _Project._Scripts.Gameplay.ActivationTriggers;
using _Project._Scripts.Gameplay.UI;
using I2.Loc;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using UnityEngine.UI;
using Xunit;
using State = _Project._Scripts.Gameplay.LevelController.LevelState;

namespace _Project._Scripts.Tests
{
    /// <summary>A level as a player plays it, in a scene built by <see cref="LevelScene"/>.</summary>
    public class LevelTests : GameTest
    {
        /// <summary>
        /// A screen position with no object under it. A tap here plays the empty-click particles
        /// and audio, hides hints and closes found windows.
        /// </summary>
        private static readonly Vector2 EmptySpot = new Vector2(960, 760);
        /// <summary>
        /// Assigned by BootLevel's load callback or directly by a test. LevelState reads through
        /// it, so it must be set before that property is used.
        /// </summary>
        private LevelScene _level;

        private State LevelState => _level.Level.CurrentLevelState;

        /// <summary>
        /// populate runs while the level is built, and the last argument keeps the scene. Running
        /// StartSeconds lets the level reach MainGameplay before the test acts, which the first
        /// test asserts.
        /// </summary>
        private GameManager BootLevel(Action<LevelScene> populate)
        {
            var gm = Boot("MainMenu");
            LevelScene.Load("Level_01", populate, l => _level = l);
            Engine.Run(LevelScene.StartSeconds);
            return gm;
        }

        /// <summary>
        /// The frame after the click lets click handlers run before the next assertion.
        /// </summary>
        private static void Tap(Vector2 position)
        {
            Click(position);
            Engine.Frame();
        }

        private void ClickOn(Component c) => Tap(_level.ScreenPoint(c));

        /// <summary>A tap on the interface, then the EventSystem's click on the target's handler.</summary>
        private static void ClickUi(Component target)
        {
            // The target's transform position is used directly as the screen point, both for the
            // tap and for the event data.
            var position = (Vector2)target.transform.position;
            Tap(position);
            // The handler is looked up from the target upward, so a child of a clickable element
            // also works.
            target.GetComponentInParent<IPointerClickHandler>().OnPointerClick(new PointerEventData(EventSystem.current) { position = position });
        }

        /// <summary>
        /// Holds the button without releasing it. This is used for triggers set to fire on mouse
        /// down.
        /// </summary>
        private static void Press(Vector2 position)
        {
            Input.SetMousePosition(position);
            Input.SetMouseButton(0, true);
            Engine.Frame();
        }

        /// <summary>
        /// The Mouse X axis carries the whole drag for one frame and is reset before release. Two
        /// 60 Hz frames then run after release.
        /// </summary>
        private static void Drag(Vector2 from, float pixels)
        {
            Press(from);
            Input.SetMousePosition(from + new Vector2(pixels, 0));
            Input.SetAxis("Mouse X", pixels);
            Engine.Frame();
            Input.SetAxis("Mouse X", 0);
            Input.SetMouseButton(0, false);
            Engine.Run(2 / 60f);
        }

        [Fact]
        public void LevelStartGathersTheSceneRestoresItBuildsTheInterfacePaintsItAndStartsPlay()
        {
            FindableObject cup = null;
            SpriteRenderer alternative = null, skipped = null;
            Animator bird = null;
            Image splash = null;
            // A probe clip covering seconds 9–10 of the hats set's 10-second timeline. Reached
            // being true after start shows that playback got that far during level start.
            var cutsceneEnd = ScriptableObject.CreateInstance<CutsceneEndProbe>();
            var gm = BootLevel(l =>
            {
                splash = GameManager.Instance.SceneService.SplashScreen.gameObject.AddComponent<Image>();
                splash.gameObject.AddComponent<ImageMaterialSetter>();
                cup = l.Findable("cup", new Vector2(2, 1));
                var hat = l.Findable("hat", new Vector2(4, 2));
                var cap = l.Findable("cap", new Vector2(5, 2));
                l.Persisted(hat);
                l.Persisted(cap);
                var timeline = (TimelineAsset)l.Set("hats", 10f, hat, cap).AnimationDirector.playableAsset;
                timeline.CreateTrack<TrackAsset>().CreateClip(cutsceneEnd, 9, 1);
                l.Set("tools", 1f, l.Findable("saw", new Vector2(-4, 2)), l.Findable("nail", new Vector2(4, 3)));
                l.Collectable("coin", new Vector2(0, 2));
                alternative = l.Clickable("sign", new Vector2(-5, 0)).GetComponent<SpriteRenderer>();
                alternative.tag = ColorSchemesSO.AlternativeColorTag;
                skipped = l.Clickable("poster", new Vector2(-6, 0)).GetComponent<SpriteRenderer>();
                skipped.tag = "skip-set-material";
                bird = l.Clickable("bird", new Vector2(6, 3)).gameObject.AddComponent<Animator>();
            });

            Assert.Equal(State.MainGameplay, LevelState);
            Assert.Single(_level.FindablesBar.GetComponentsInChildren<FindableObjectUi>());
            // The counter shows collectables left: the one coin here. In the collectables test,
            // two collectables minus one found also reads "1 X".
            Assert.Equal("1 X", _level.Collectables.CollectablesCounter.text);
            Assert.True(cutsceneEnd.Reached);

            // The first colour scheme's default is applied everywhere. Material goes to sprites,
            // Material2 to renderers tagged AlternativeColorTag, and nothing to
            // "skip-set-material". Material also goes to the input particles, the findable UI
            // image and the splash image, and the camera takes CameraBgColor.
            var scheme = gm.ColorSchemes.ColorSchemes_[0].DefaultScheme;
            Assert.Same(scheme.Material, cup.GetComponent<SpriteRenderer>().material);
            Assert.Same(scheme.Material2, alternative.material);
            Assert.NotSame(scheme.Material, skipped.material);
            Assert.Same(scheme.Material, _level.Input.GetComponentInChildren<ParticleSystemRenderer>().sharedMaterial);
            Assert.Same(scheme.Material, _level.UiOf(cup).GetComponent<Image>().material);
            Assert.Equal(scheme.CameraBgColor, _level.Camera.backgroundColor);
            Assert.Same(scheme.Material, splash.material);
            // Animators in the level get an AnimatorSoftCuller.
            Assert.NotNull(bird.GetComponent<AnimatorSoftCuller>());

            Assert.True(_level.Music.isPlaying);
            // Exposed mixer volumes are in decibels, so 0 means the SFX group is at full level
            // when play starts.
            gm.SoundService.GameMixer.GetFloat("SfxVolume", out var sfx);
            Assert.Equal(0f, sfx);
            Assert.Equal((true, "hint-saw"), (_level.Hint.gameObject.activeSelf, _level.HintTerm));
        }

        [Fact]
        public void ClickedFindablesAreFoundAndSavedAndTheAllFoundWindowOpensAfterItsDelay()
        {
            FindableObject cup = null;
            CollectableObject coin = null;
            var gm = BootLevel(l =>
            {
                cup = l.Findable("cup", new Vector2(2, 1));
                coin = l.Collectable("coin", new Vector2(0, 3));
            });
            var lc = _level.Level;

            Tap(EmptySpot);
            // A tap on nothing plays the click particles once, along with the empty-click sound.
            Assert.Equal(1, _level.Input.GetComponentInChildren<ParticleSystem>().PlayCount);
            Assert.True(_level.EmptyClickAudio.isPlaying);

            // Finding the cup moves the found animation to it, plays the found sound and marks its
            // UI. With cup as the only findable, saved progress is 1 found and completed, and
            // ach_l1 is saved.
            ClickOn(cup);
            Assert.True(lc.ObjectFoundAnimator.gameObject.activeSelf);
            Assert.Equal(cup.transform.position, lc.ObjectFoundAnimator.transform.position);
            Assert.True(lc.ObjectFoundAudio.isPlaying);
            Assert.True(_level.UiOf(cup).IsFoundMarker.activeSelf);
            var progress = LevelScene.SavedProgress();
            Assert.Equal((1, true), (progress.FoundObjectsCount, progress.IsCompleted));
            Assert.True(LevelScene.SavedProfile().Achievements["ach_l1"]);

            var window = _level.Interface.AllObjectsFoundModal;
            // The all-found window opens between 1.8 s and 2.2 s after the find and pauses the
            // level. Its text ends with the number of collectables left.
            Engine.Run(1.8f);
            Assert.False(window.IsOpened);
            Engine.Run(0.4f);
            Assert.Equal((true, State.Pause), (window.IsOpened, LevelState));
            Assert.EndsWith(" Collectables left: 1", window.MainText.text);
            window.Close();
            // Closing takes up to 0.6 s before play resumes.
            Engine.Run(0.6f);
            Assert.Equal((false, State.MainGameplay), (window.IsOpened, LevelState));

            // ach_all_l1 also needs the collectables, so it unlocks only once the coin is clicked.
            Assert.False(gm.ProfileService.IsAchievementUnlocked("ach_all_l1"));
            ClickOn(coin);
            Assert.True(gm.ProfileService.IsAchievementUnlocked("ach_all_l1"));
        }

        [Fact]
        public void ClicksOverTheInterfaceOrDragsAreIgnoredBlockingTriggersStopLowerOnesAndPressTriggersFireOnPress()
        {
            FindableObject low = null, lid = null, pot = null, bell = null;
            BootLevel(l =>
            {
                // low sits near the bottom of the view, under the interface, so the first click on
                // it is ignored. pot and lid share a position, and only lid blocks raycasts. bell
                // fires on mouse down.
                low = l.Findable("low", new Vector2(0, -4.5f));
                pot = l.Findable("pot", new Vector2(2, 1));
                lid = l.Findable("lid", new Vector2(2, 1));
                lid.GetComponent<ClickOrTapTrigger>().BlockRaycast = true;
                bell = l.Findable("bell", new Vector2(-2, 1));
                bell.GetComponent<ClickOrTapTrigger>().TriggerOnMouseDown = true;
            });
            ClickOn(low);
            // A 20-pixel drag that starts on lid is not treated as a click.
            Drag(_level.ScreenPoint(lid), 20);
            Assert.False(low.IsFound || lid.IsFound);

            // lid blocks the raycast, so pot behind it is not found.
            ClickOn(lid);
            Assert.True(lid.IsFound);
            Assert.False(pot.IsFound);
            // Moving the camera down brings low out from under the interface, and the same click
            // then finds it.
            _level.CameraControls.MoveInstantlyTo(new Vector2(0, -3));
            ClickOn(low);
            Assert.True(low.IsFound);

            Press(_level.ScreenPoint(bell));
            Assert.True(bell.IsFound);
        }

        [Fact]
        public void EachKindOfCompletionRequirementIsHintedAndCompletesTheLevelOnlyOnceItIsMet()
        {
            Boot("MainMenu");
            // One level per requirement kind. Kind 1 needs at least two objects, kind 2 needs
            // object c, and kind 3 needs the set made of b and c.
            foreach (var kind in new[] { 1, 2, 3 })
            {
                FindableObject a = null, b = null, c = null;
                _level = LevelScene.Load($"Level_0{kind}", l =>
                {
                    a = l.Findable("a", new Vector2(-3, 1));
                    b = l.Findable("b", new Vector2(0, 1));
                    c = l.Findable("c", new Vector2(3, 1));
                    var set = l.Set("bc", 0, b, c);
                    var requirements = l.Level.CompletionRequirements;
                    if (kind == 1) requirements.MinObjectsCount = 2;
                    if (kind == 2) requirements.RequiredObjects.Add(c);
                    if (kind == 3) requirements.RequiredSets.Add(set);
                });
                Engine.Run(LevelScene.StartSeconds);
                var next = _level.NextLevelButton;
                // The next-level button shows an object count for kind 1 and a star for the other
                // two kinds.
                Assert.Equal((kind == 1, kind != 1), (next.ObjectsCount.enabled, next.SetStar.enabled));
                if (kind == 1) Assert.Equal("2", next.ObjectsCount.text);
                // Clicking the still-locked button shows a hint whose term depends on the
                // requirement kind.
                ClickUi(next);
                Engine.Run(0.6f);
                Assert.Equal(kind == 1 ? "hint-min-objects" : "hint-target-objects", next.HintUi.GetComponent<Localize>().Term);
                if (kind == 1)
                {
                    // For kind 1 the bar scrolls so a's UI is centred (anchoredPosition.x =
                    // −localPosition.x), and the hint names a.
                    Assert.Equal(-_level.UiOf(a).transform.localPosition.x, _level.FindablesBar.anchoredPosition.x, 3);
                    Assert.Equal("hint-a", _level.HintTerm);
                }

                // Clicks go a, b, c. Kind 1 completes on b, the second object; kinds 2 and 3
                // complete only on c. The saved flag and the button's interactable state change on
                // the same click.
                foreach (var (findable, completed) in new[] { (a, false), (b, kind == 1), (c, true) })
                {
                    ClickOn(findable);
                    Engine.Frame();
                    Assert.Equal((completed, completed), (LevelScene.SavedProgress(kind).IsCompleted, next.Button.interactable));
                }
                Assert.False(next.ObjectsCount.enabled || next.SetStar.enabled);
            }
        }

        [Fact]
        public void ACompletedSetUpdatesItsUiAndPlaysItsCutsceneAfterTheLastObjectsDelay()
        {
            FindableObject cup = null, mug = null;
            FindableSet set = null;
            var completed = 0;
            BootLevel(l =>
            {
                cup = l.Findable("cup", new Vector2(2, 1));
                mug = l.Findable("mug", new Vector2(-2, 1));
                set = l.Set("dishes", 1f, cup, mug);
                // The mug's own 0.5 s delay overrides the set's 1 s, because the mug is the last
                // object found.
                set.AnimationDelays[mug] = 0.5f;
                set.OnSetCompleted.AddListener(() => completed++);
                l.Set("tools", 1f, l.Findable("saw", new Vector2(-4, 2)), l.Findable("nail", new Vector2(4, 2)), l.Findable("axe", new Vector2(0, 3)));
            });
            // SetUi widths are 110 per slot: 220 for two objects and 330 for three.
            var setUis = _level.FindablesBar.GetComponentsInChildren<SetUi>();
            Assert.Equal(State.MainGameplay, LevelState);
            Assert.Equal(new[] { 220f, 330f }, setUis.Select(ui => ((RectTransform)ui.transform).sizeDelta.x));
            var slots = setUis[0].GetAllContentTransforms();
            // Slots follow the order the objects were given to the set, so slot 1 shows the mug's
            // sprite.
            Assert.Same(mug.GetComponent<SpriteRenderer>().sprite, slots[1].GetComponentInChildren<SpriteRenderer>().sprite);
            bool Marked(int i) => slots[i].Find("Found").gameObject.activeSelf;

            ClickOn(cup);
            // OnSetCompleted fires once, on the second find. The level is locked for animation
            // straight away; the cutscene is still paused at 0.4 s and playing by 0.6 s. By 1.6 s
            // it has ended and play has resumed.
            Assert.Equal((0, true, false), (completed, Marked(0), Marked(1)));
            ClickOn(mug);
            Assert.Equal((1, true), (completed, Marked(1)));
            Engine.Run(0.4f);
            Assert.Equal((PlayState.Paused, State.AnimationLock), (set.AnimationDirector.state, LevelState));
            Engine.Run(0.2f);
            Assert.Equal((PlayState.Playing, State.AnimationLock), (set.AnimationDirector.state, LevelState));
            Engine.Run(1f);
            Assert.Equal((PlayState.Paused, State.MainGameplay), (set.AnimationDirector.state, LevelState));
        }

        [Fact]
        public void CollectablesAndCardsShowTheirWindowsUntilAClickAndAreSaved()
        {
            CollectableObject coin = null, gem = null;
            Result_CardCollect card = null;
            var gm = BootLevel(l =>
            {
                coin = l.Collectable("coin", new Vector2(2, 1));
                gem = l.Collectable("gem", new Vector2(-2, 1));
                card = l.Card("card25", new Vector2(0, 3));
            });
            // Level 1 needs both collectables. Every other level's progress is set to 5 and cards
            // 1–24 are pre-collected. With that, the gem and card25 complete ach_all_collectables
            // and ach_all_cards.
            gm.LevelsData.LevelsData[0].CollectablesCount = 2;
            for (var n = 2; n <= Prefabs.LevelsCount; n++) gm.ProfileService.GetLevelProgress(n).FoundCollectablesCount = 5;
            gm.ProfileService.CurrentProfile.CollectedCards.AddRange(Enumerable.Range(1, 24).Select(n => $"card{n}"));
            // The window stays up for 1.5 s. An empty tap then closes it and returns the level to
            // MainGameplay.
            void ShownUntilAClick(GameObject window)
            {
                Engine.Run(1.5f);
                Assert.True(window.activeSelf);
                Tap(EmptySpot);
                Engine.Frame();
                Assert.False(window.activeSelf);
                Assert.Equal(State.MainGameplay, LevelState);
            }

            ClickOn(coin);
            Assert.Equal("1 X", _level.Collectables.CollectablesCounter.text);
            Assert.Equal(1, LevelScene.SavedProgress().FoundCollectablesCount);
            Assert.True(_level.Level.CollectableObjectFoundAnimator.gameObject.activeSelf);
            ClickOn(gem);
            var found = _level.Interface.CollectablesFoundUi;
            // The found window shows level number 1 and that level's collection image.
            Assert.Equal("1", found.LvlNumber.text);
            Assert.Same(gm.CollectionData.LevelToCollectionScreen[1], found.LvlImage.sprite);
            Assert.True(gm.ProfileService.IsAchievementUnlocked("ach_all_collectables"));
            ShownUntilAClick(found.gameObject);

            ClickOn(card);
            var cardUi = _level.Interface.CardFoundUi;
            // A collected card hides its object, shows its image in CardFoundUi and is saved to
            // the profile.
            Assert.False(card.gameObject.activeSelf);
            Assert.Same(card.CardData.CardImage, cardUi.CardImage.sprite);
            Assert.Contains("card25", LevelScene.SavedProfile().CollectedCards);
            Assert.True(LevelScene.SavedProfile().Achievements["ach_all_cards"]);
            ShownUntilAClick(cardUi.gameObject);
        }

        [Fact]
        public void InterfaceClicksShowHintsAndScrollAWorldClickHidesThemAndCheatShiftClicksMoveTheCamera()
        {
            FindableObject hat = null, mug = null;
            CollectableObject coin = null;
            BootLevel(l =>
            {
                hat = l.Findable("hat", new Vector2(-2, 1));
                mug = l.Findable("mug", new Vector2(-6, -2));
                l.Set("dishes", 0, l.Findable("plate", new Vector2(6, 3)), mug);
                coin = l.Collectable("coin", new Vector2(3, 4));
            }).Config.CheatsEnabled = true;
            // A tap on nothing hides the starting hint once it has faded.
            Tap(EmptySpot);
            Engine.Run(0.6f);
            Assert.False(_level.Hint.gameObject.activeSelf);

            var hatUi = _level.UiOf(hat);
            ClickUi(hatUi);
            Engine.Run(0.6f);
            Assert.Equal((true, "hint-hat"), (_level.Hint.gameObject.activeSelf, _level.HintTerm));
            // Asking for a hint centres the bar on hat's UI.
            Assert.Equal(-hatUi.transform.localPosition.x, _level.FindablesBar.anchoredPosition.x, 3);
            // A hint asked for while it fades out fades back in full.
            Tap(EmptySpot);
            Engine.Run(0.2f);
            ClickUi(hatUi);
            Engine.Run(0.6f);
            Assert.Equal((true, 1f), (_level.Hint.gameObject.activeSelf, _level.Hint.GetComponent<CanvasGroup>().alpha));

            // With shift held, clicking set slot 1 hints the mug and moves the camera onto it.
            // Clicking the collectables panel shows its hint and moves the camera to the coin.
            Input.SetKey(KeyCode.LeftShift, true);
            ClickUi(_level.FindablesBar.GetComponentInChildren<SetUi>().GetContentTransformByFindableIndex(1));
            Assert.Equal("hint-mug", _level.HintTerm);
            Assert.Equal((Vector2)mug.transform.position, (Vector2)_level.Camera.transform.position);
            ClickUi(_level.Collectables);
            Engine.Run(0.3f);
            Assert.True(_level.Collectables.HintRect.gameObject.activeSelf);
            Assert.Equal("hint-collectables", _level.Collectables.HintRect.GetComponent<Localize>().Term);
            Assert.Equal((Vector2)coin.transform.position, (Vector2)_level.Camera.transform.position);

            // A collectable found during a findable's found animation ends that animation.
            ClickOn(hat);
            ClickOn(coin);
            // Time for the found animation to finish even without the coin; its object is expected
            // to be inactive afterward.
            Engine.Run(2.1f);
            Assert.False(_level.Level.ObjectFoundAnimator.gameObject.activeSelf);
        }

        [Fact]
        public void DragKeysAndTheWheelMoveAndZoomTheCameraInsideItsBounds()
        {
            var gm = BootLevel(_ => { });
            var camera = _level.Camera;
            var controls = _level.CameraControls;
            // A 100-pixel drag to the right moves the camera 0.5 units left. With InverseDrag on,
            // the same drag moves it back to 0.
            Drag(EmptySpot, 100);
            Assert.Equal(-0.5f, camera.transform.position.x, 3);
            controls.InverseDrag = true;
            Drag(EmptySpot, 100);
            Assert.Equal(0f, camera.transform.position.x, 3);

            // Each key moves the camera 0.15 units along its axis, giving (0.15, 0.15).
            PressKey(KeyCode.D);
            PressKey(KeyCode.UpArrow);
            Assert.Equal(0.15f, camera.transform.position.x, 3);
            Assert.Equal(0.15f, camera.transform.position.y, 3);

            // Scrolling −2 at this pointer zooms to 7 and keeps the world point under the pointer
            // fixed. The ambient volume becomes 20·log10(0.6) dB, which is 0.6 as a linear level.
            var pointer = new Vector2(1440, 810);
            var under = camera.ScreenToWorldPoint(pointer);
            Input.SetMousePosition(pointer);
            Input.SetScroll(-2);
            Engine.Frame();
            Assert.Equal(7f, controls.ZoomLevel, 3);
            Assert.Equal((Vector2)under, (Vector2)camera.ScreenToWorldPoint(pointer));
            gm.SoundService.GameMixer.GetFloat("AmbientVolume", out var ambient);
            Assert.Equal(20f * Mathf.Log10(0.6f), ambient, 3);
            // A large scroll stops the zoom at 10.
            Input.SetScroll(-20);
            Engine.Frame();
            Assert.Equal(10f, controls.ZoomLevel);

            // A far target is held inside the bounds. With a view half-width of 10 × aspect at
            // zoom 10, the centre stops at x = 20 − 10·aspect, and y is held at 0.
            controls.MoveInstantlyTo(new Vector2(100, -100));
            Engine.Frame();
            Assert.Equal(new Vector2(20 - 10 * camera.aspect, 0), (Vector2)camera.transform.position);
        }

        [Fact]
        public void EscPausesAndResumesResetClearsTheLevelAndCheatKeysChangeTheTimeScale()
        {
            FindableObject cup = null;
            BootLevel(l =>
            {
                cup = l.Findable("cup", new Vector2(2, 1));
                l.Findable("hat", new Vector2(-2, 1));
                // Persistent results make the cup's click save an object state.
                LevelScene.SetField(cup.GetComponent<ClickOrTapTrigger>(), "_persistentResults", true);
            }).Config.CheatsEnabled = true;
            ClickOn(cup);
            Assert.NotEmpty(LevelScene.SavedProgress().LevelObjectsStates);

            // After the reset and another start sequence, the cup is no longer found and the saved
            // found count is 0.
            _level.PauseMenu.GetComponent<PauseMenu>().ResetLevelProgress();
            Engine.Run(LevelScene.StartSeconds);
            Assert.False(cup.IsFound);
            Assert.Equal(0, LevelScene.SavedProgress().FoundObjectsCount);

            // Esc toggles the pause menu, which takes up to 0.5 s to close before play resumes.
            PressKey(KeyCode.Escape);
            Assert.Equal((true, State.Pause), (_level.PauseMenu.IsOpened, LevelState));
            PressKey(KeyCode.Escape);
            Engine.Run(0.5f);
            Assert.Equal((false, State.MainGameplay), (_level.PauseMenu.IsOpened, LevelState));

            // One plus press gives 1.5. Two minus presses then leave the time scale at 1, not
            // below it.
            PressKey(KeyCode.KeypadPlus);
            Assert.Equal(1.5f, Time.timeScale);
            PressKey(KeyCode.KeypadMinus);
            PressKey(KeyCode.KeypadMinus);
            Assert.Equal(1f, Time.timeScale);
        }

        /// <summary>A clip created once the cutscene reaches it.</summary>
        private class CutsceneEndProbe : PlayableAsset
        {
            public bool Reached;

            public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
            {
                // The test only needs the flag; the returned playable is the default value.
                Reached = true;
                return default;
            }
        }
    }
}
