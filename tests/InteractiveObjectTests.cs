/*
 * Tests the building blocks of interactive objects: triggers that fire results, requirements that
 * gate them, fallbacks that run when a requirement fails, trigger-layer filtering, step results
 * and persistent results saved per object path. The helpers create deactivated GameObjects and
 * attach components with a private _triggerLayer set through LevelScene.SetField. Triggers get a
 * fresh UnityEvent so listeners can be attached before the object is switched on. Most tests set
 * every field on inactive objects first and then call SetActive(true). Results are driven either
 * by activating a trigger or by calling Execute directly. A shared string log records the order in
 * which listeners fire.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _Project._Scripts.Gameplay;
using _Project._Scripts.Gameplay.ActivationFallbacks;
using _Project._Scripts.Gameplay.ActivationRequirements;
using _Project._Scripts.Gameplay.ActivationResults;
using _Project._Scripts.Gameplay.ActivationTriggers;
using _Project._Scripts.Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering;
using Xunit;

namespace _Project._Scripts.Tests
{
    /// <summary>Triggers, requirements, results, fallbacks, trigger layers and persistent results.</summary>
    public class InteractiveObjectTests : GameTest
    {
        /// <summary>
        /// Level scene name. Tests that boot straight into a level use it, and it is also the key
        /// for that level's saved progress.
        /// </summary>
        private const string Level = "Level_01";

        /// <summary>
        /// Unity defers Awake and OnEnable of components added to an inactive GameObject until it
        /// is activated, so anything added here can be configured first.
        /// </summary>
        private static GameObject Inactive(string name)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            return go;
        }

        /// <summary>
        /// T is expected to carry a private _triggerLayer field. The helper writes it by name
        /// because it is not public.
        /// </summary>
        private static T Layered<T>(GameObject go, TriggerLayer layer) where T : Component
        {
            var component = go.AddComponent<T>();
            LevelScene.SetField(component, "_triggerLayer", layer);
            return component;
        }

        /// <summary>
        /// Trigger layer defaults to Any. OnActivated is replaced with a new UnityEvent so callers
        /// can add listeners right away.
        /// </summary>
        private static T Trigger<T>(GameObject go, TriggerLayer layer = TriggerLayer.Any) where T : AbstractTrigger
        {
            var trigger = Layered<T>(go, layer);
            trigger.OnActivated = new UnityEvent();
            return trigger;
        }

        /// <summary>
        /// Builds an inactive object with a ConditionalTrigger that appends the watcher's name to
        /// the log when activated. The caller adds a requirement and then activates the object.
        /// executeOnce goes into the private _executeOnce field.
        /// </summary>
        private static GameObject Watcher(string name, List<string> log, bool executeOnce = false)
        {
            var go = Inactive(name);
            var trigger = Trigger<ConditionalTrigger>(go);
            LevelScene.SetField(trigger, "_executeOnce", executeOnce);
            trigger.OnActivated.AddListener(() => log.Add(name));
            return go;
        }

        /// <summary>
        /// A Result_UnityEvent on the given layer that appends name to the log when executed. Tests
        /// compare these names to check which results ran and in what order.
        /// </summary>
        private static Result_UnityEvent Recorder(GameObject go, List<string> log, string name, TriggerLayer layer = TriggerLayer.Any)
        {
            var result = Layered<Result_UnityEvent>(go, layer);
            result.Event = new UnityEvent();
            result.Event.AddListener(() => log.Add(name));
            return result;
        }

        /// <summary>
        /// Reads after each Execute, never before the first, so the list holds the state after
        /// every step. For example, times = 4 gives four readings.
        /// </summary>
        private static List<T> Steps<T>(AbstractActivationResult result, int times, Func<T> read)
        {
            var values = new List<T>();
            for (var i = 0; i < times; i++)
            {
                result.Execute();
                values.Add(read());
            }
            return values;
        }

        [Fact]
        public void ClickRunsAnObjectsResultsAndPersistentOnesAreSavedByPathAndReappliedAtOnceOnTheNextVisit()
        {
            var gm = Boot("MainMenu");
            ClickOrTapTrigger door = null, lamp = null;
            Animator doorAnimator = null;
            GameObject light = null;
            // The door persists its results and carries both an animator trigger result and an
            // achievement counter result. The lamp has no persistence and enables a separate
            // inactive light.
            var level = LevelScene.Load(Level, l =>
            {
                door = l.Clickable("Door", new Vector2(2, 1));
                LevelScene.SetField(door, "_persistentResults", true);
                doorAnimator = door.gameObject.AddComponent<Animator>();
                var open = door.gameObject.AddComponent<Result_AnimatorTrigger>();
                open.Animator = doorAnimator;
                open.TriggerName = "Open";
                door.gameObject.AddComponent<Result_IncAchDataCounter>().CountableDataType = AchCountableData.PeopleClicked;
                lamp = l.Clickable("Lamp", new Vector2(-2, 1));
                light = Inactive("Light");
                lamp.gameObject.AddComponent<Result_EnableObject>().TargetObject = light;
            });
            // Waits out the level start so clicks are handled as gameplay input.
            Engine.Run(LevelScene.StartSeconds);

            Click(level.ScreenPoint(door));
            Engine.Frame();
            Click(level.ScreenPoint(lamp));
            Assert.Equal(new[] { "Open" }, doorAnimator.FiredTriggers);
            Assert.True(light.activeSelf);
            // Only the door, which has _persistentResults, is saved, keyed by its hierarchy path
            // "World/Door". The lamp's result leaves no entry.
            Assert.Equal(new[] { "World/Door" }, LevelScene.SavedProfile().Progress[Level].LevelObjectsStates.Keys);

            // Leaving and re-entering the level rebuilds it from the saved profile.
            gm.SceneService.SwitchScene("MainMenu");
            gm.SceneService.SwitchScene(Level);
            Engine.Frame();
            // The door's saved trigger is reapplied already finished: the Open state has
            // normalizedTime of at least 1, so it does not play from the start. The light stays
            // off because the lamp was not persisted. The counter is still 1, so reapplying the
            // door's results did not count the click twice.
            Assert.Equal("Open", doorAnimator.CurrentState);
            Assert.True(doorAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1);
            Assert.False(light.activeSelf);
            Assert.Equal(1, gm.ProfileService.CurrentProfile.AchievementsData["people-clicked"]);
        }

        [Fact]
        public void TriggersUseTheResultsRequirementsAndFallbacksOfTheirLayerOrAnyAndLogAFailingResult()
        {
            Boot(Level);
            var errors = new List<string>();
            // Collects every logged message so the failing result's error can be checked at the
            // end.
            Application.logMessageReceived += (text, _, _) => errors.Add(text);
            var log = new List<string>();
            var lever = Inactive("Lever");
            var leverTrigger = Trigger<ClickOrTapTrigger>(lever);
            // The lever's trigger is on Any while its recorder is on Layer3. The expected log
            // still contains "lever" after the lever is activated.
            Recorder(lever, log, "lever", TriggerLayer.Layer3);
            var door = Inactive("Door");
            var click = Trigger<ClickOrTapTrigger>(door, TriggerLayer.Layer1);
            click.OnActivated.AddListener(() => log.Add("clicked"));
            // The door carries two triggers: the click on Layer1 and the conditional on Layer2.
            var conditional = Trigger<ConditionalTrigger>(door, TriggerLayer.Layer2);
            // Added without a TargetObject. The test expects an error that names Door and this
            // result type, while the remaining results still run.
            door.AddComponent<Result_EnableObject>();
            Recorder(door, log, "click", TriggerLayer.Layer1);
            Recorder(door, log, "conditional", TriggerLayer.Layer2);
            Recorder(door, log, "both", TriggerLayer.Layer1 | TriggerLayer.Layer2);
            // The requirements form a chain: the click (Layer1) needs the conditional trigger to
            // have fired, and the conditional (Layer2) needs the lever trigger.
            Layered<Requirement_TriggerActivated>(door, TriggerLayer.Layer1).RelatedTrigger = conditional;
            Layered<Requirement_TriggerActivated>(door, TriggerLayer.Layer2).RelatedTrigger = leverTrigger;
            var animator = door.AddComponent<Animator>();
            // The fallback has no layer set. It runs when the click's requirement is not met.
            var fallback = door.AddComponent<Fallback_AnimatorTrigger>();
            fallback.TargetAnimator = animator;
            fallback.TriggerName = "Locked";
            lever.SetActive(true);
            door.SetActive(true);

            // The conditional trigger has never fired, so the click runs no results and does not
            // invoke OnActivated ("clicked" is absent). The fallback fires Locked instead.
            click.Activate();
            Assert.Empty(log);
            Assert.Equal(new[] { "Locked" }, animator.FiredTriggers);

            leverTrigger.Activate();
            click.Activate();
            // Trace: the lever logs "lever". "conditional" and "both" are logged next, before the
            // click runs; "both" matches Layer1 | Layer2. The click then logs "click" and "both",
            // and its own OnActivated "clicked" comes last. Locked was fired only once, so the
            // fallback did not run again.
            Assert.Equal(new[] { "lever", "conditional", "both", "click", "both", "clicked" }, log);
            Assert.Single(animator.FiredTriggers);
            Assert.Contains(errors, e => e.Contains("Door") && e.Contains(nameof(Result_EnableObject)));
        }

        [Fact]
        public void ConditionalTriggersRunOnceUnlessToldOtherwiseWhenTheirQuestSchemeAnimatorIntParamOrFilteredSyncEventIsMet()
        {
            Boot(Level);
            var log = new List<string>();
            // Two quests with 3 states each. Every Result_NextQuestState.Execute advances its
            // quest by one state.
            var quests = new[] { "Quest1", "Quest2" }.Select(n => new GameObject(n).AddComponent<QuestStatesObject>()).ToList();
            quests.ForEach(q => q.StatesCount = 3);
            var nextStates = quests.Select(q => q.gameObject.AddComponent<Result_NextQuestState>()).ToList();
            // Two watchers share the scheme Quest1 = 2, Quest2 = 3. NOT inverts the check for the
            // "Not" watcher.
            foreach (var not in new[] { false, true })
            {
                var scheme = Watcher(not ? "Not" : "All", log).AddComponent<Requirement_QuestStatesScheme>();
                scheme.NOT = not;
                scheme.QuestScheme = new QuestObjectToStateDict { [quests[0]] = 2, [quests[1]] = 3 };
                scheme.gameObject.SetActive(true);
            }
            var animator = new GameObject("Clock").AddComponent<Animator>();
            // Three watchers wait for the animator int Hour to equal 12. "once" sets _executeOnce,
            // "disabled" sets IsDisabled, and "repeat" has neither.
            foreach (var name in new[] { "once", "repeat", "disabled" })
            {
                var requirement = Watcher(name, log, name == "once").AddComponent<Requirement_AnimatorIntParam>();
                requirement.GetComponent<ConditionalTrigger>().IsDisabled = name == "disabled";
                requirement.TargetAnimator = animator;
                requirement.AnimatorParamName = "Hour";
                requirement.AnimatorParamValue = 12;
                requirement.gameObject.SetActive(true);
            }
            var events = animator.gameObject.AddComponent<AnimatorEvents>();
            // Four watchers wait for the "step" sync tag. Only "first" has
            // InvokeStateChangeEveryTime off. "odd" and "even" filter by the parity of matching
            // events.
            foreach (var name in new[] { "first", "every", "odd", "even" })
            {
                var requirement = Watcher(name, log).AddComponent<Requirement_AnimationSyncEvent>();
                requirement.AnimatorEventsComponent = events;
                requirement.EventTag = "step";
                requirement.InvokeStateChangeEveryTime = name != "first";
                requirement.InvokeOddTimesOnly = name == "odd";
                requirement.InvokeEvenTimesOnly = name == "even";
                requirement.gameObject.SetActive(true);
            }

            // Advancing Quest1 once fires only the NOT watcher. Two advances of Quest2 then meet
            // the scheme and fire "All", with no second "Not".
            nextStates[0].Execute();
            Assert.Equal(new[] { "Not" }, log);
            nextStates[1].Execute();
            nextStates[1].Execute();
            Assert.Equal(new[] { "Not", "All" }, log);

            log.Clear();
            // Hour goes 12, 1, 12 with a frame after each. "once" fires only on the first 12,
            // "repeat" fires on both, and "disabled" never fires.
            foreach (var hour in new[] { 12, 1, 12 })
            {
                animator.SetInteger("Hour", hour);
                Engine.Frame();
            }
            Assert.Equal(new[] { "once", "repeat", "repeat" }, log);

            log.Clear();
            for (var round = 0; round < 4; round++)
            {
                // "jump" does not match the tag and changes nothing; "|" marks the end of each
                // round. Per round: first, every, odd; then every, even; then every, odd; then
                // every, even. "odd" gets the 1st and 3rd matching events and "even" the 2nd and
                // 4th.
                events.InvokeSyncEvent("jump");
                events.InvokeSyncEvent("step");
                log.Add("|");
            }
            Assert.Equal("first every odd | every even | every odd | every even |", string.Join(" ", log));
        }

        [Fact]
        public void StepResultsWalkTheirSpritesOrIntParamStoppingBouncingOrLoopingAtTheEnds()
        {
            Boot(Level);
            // Three blank sprites named s0, s1 and s2.
            var sprites = Enumerable.Range(0, 3).Select(i => Example.Prefabs.BlankSprite($"s{i}")).ToList();
            var poster = Inactive("Poster");
            var renderer = poster.AddComponent<SpriteRenderer>();
            var next = poster.AddComponent<Result_NextSprite>();
            next.Sprites = sprites;
            next.TargetRenderer = renderer;
            var pingPong = poster.AddComponent<Result_SpritePingPong>();
            pingPong.Sprites = sprites;
            pingPong.TargetRenderer = renderer;
            pingPong.InitialIndex = 1;
            poster.SetActive(true);
            // Result_NextSprite shows s0, s1, s2 and then stays on s2. Result_SpritePingPong
            // shares the renderer and starts at InitialIndex 1. It steps to s2, then bounces back
            // through s1 and s0 to s1.
            Assert.Equal(new[] { "s0", "s1", "s2", "s2" }, Steps(next, 4, () => renderer.sprite.name));
            Assert.Equal(new[] { "s2", "s1", "s0", "s1" }, Steps(pingPong, 4, () => renderer.sprite.name));

            var animator = new GameObject("Machine").AddComponent<Animator>();
            // Every result shares the Level parameter left by the one before it, yet each sequence
            // starts next to Value 2. Increase (3, 4) and Decrease (1, 0) ignore the bounds 1..3.
            // IncreaseLoop goes 3, then wraps past 3 to 1. DecreaseLoop goes 1, then wraps below 1
            // to 3.
            foreach (var (mode, expected) in new[]
                     {
                         (Result_AnimatorIntParam.AnimatorIntParamMode.Increase, new[] { 3, 4 }),
                         (Result_AnimatorIntParam.AnimatorIntParamMode.Decrease, new[] { 1, 0 }),
                         (Result_AnimatorIntParam.AnimatorIntParamMode.IncreaseLoop, new[] { 3, 1 }),
                         (Result_AnimatorIntParam.AnimatorIntParamMode.DecreaseLoop, new[] { 1, 3 }),
                     })
            {
                var result = animator.gameObject.AddComponent<Result_AnimatorIntParam>();
                result.Animator = animator;
                result.ParamName = "Level";
                result.Mode = mode;
                result.Value = 2;
                LevelScene.SetField(result, "_loopBounds", new Vector2Int(1, 3));
                Assert.Equal(expected, Steps(result, 2, () => animator.GetInteger("Level")));
            }
        }

        [Fact]
        public void JumpTweenJumpsWithTheAnimatingSortingAndDelayedEventFiresOnceAfterItsDelay()
        {
            Boot(Level);
            var cat = new GameObject("Cat");
            var group = cat.AddComponent<SortingGroup>();
            group.sortingOrder = 4;
            // One jump of length 2 along the right direction, with power 1, lasting 1 second. The
            // sorting order is 10 while animating.
            var jump = cat.AddComponent<Result_JumpTween>();
            jump.TargetTransform = cat.transform;
            jump.Direction = Vector2.right;
            jump.Length = 2;
            jump.JumpPower = 1;
            jump.Duration = 1;
            jump.JumpsCount = 1;
            jump.ChangeSortingWhileAnimating = true;
            jump.SortingOrderWhileAnimating = 10;
            var log = new List<string>();
            var delayed = Recorder(cat, log, "meow");
            // The event fires 1 second after Execute.
            delayed.Delay = 1;

            jump.Execute();
            delayed.Execute();
            Engine.Run(0.5f);
            // Halfway through, the group sits at order 10 on the "AboveDefault" layer and the cat
            // is still high in its arc.
            Assert.Equal((10, "AboveDefault"), (group.sortingOrder, group.sortingLayerName));
            Assert.True(cat.transform.position.y > 0.5f);
            // A second Execute at 0.5 s, while the first is pending. The log holds one entry at
            // 1.05 s and still one after another second, so this call added no event.
            delayed.Execute();
            Engine.Run(0.45f);
            Assert.Empty(log);
            Engine.Run(0.1f);
            // At 1.05 s the cat has landed at Direction × Length = (2, 0, 0). The sorting is back
            // to order 4 on Default.
            Assert.Equal(0f, Vector3.Distance(new Vector3(2, 0, 0), cat.transform.position), 4);
            Assert.Equal((4, "Default"), (group.sortingOrder, group.sortingLayerName));
            Assert.Single(log);
            Engine.Run(1f);
            Assert.Single(log);
        }

        [Fact]
        public void ToggleAndSoundResultsSwitchObjectsCollidersAndTheSourceAndPlayOneOrRandomSounds()
        {
            Boot(Level);
            var lamp = new GameObject("Lamp");
            var colliders = new List<Collider2D> { lamp.AddComponent<BoxCollider2D>(), lamp.AddComponent<CircleCollider2D>() };
            // Colliders start as [enabled, disabled]. The toggle flips each one on its own, so
            // they become [false, true].
            colliders[1].enabled = false;
            var toggleColliders = lamp.AddComponent<Result_ToggleActiveColliders>();
            toggleColliders.TargetCollider2Ds = colliders;
            var toggleLamp = new GameObject("Switch").AddComponent<Result_ToggleActive>();
            toggleLamp.TargetObject = lamp;
            // Has no TargetObject. The assertion below shows it switched off its own GameObject.
            var disable = new GameObject("Fuse").AddComponent<Result_DisableObject>();
            // One second of mono audio: 44100 samples at 44100 Hz, not streamed.
            AudioClip Clip(string name) => AudioClip.Create(name, 44100, 1, 44100, false);
            var radio = Inactive("Radio");
            var source = radio.AddComponent<AudioSource>();
            source.playOnAwake = false;
            source.clip = Clip("song");
            var sfx = radio.AddComponent<Result_PlaySfx>();
            var toggleSource = radio.AddComponent<Result_ToggleAudioLoop>();
            var random = radio.AddComponent<Result_PlayRandomSfx>();
            random.SkipFirst = true;
            random.UseSecondSoundsList = true;
            random.Sounds = new List<AudioClip> { Clip("a1") };
            random.Sounds2 = new List<AudioClip> { Clip("b1") };
            radio.SetActive(true);

            toggleColliders.Execute();
            toggleLamp.Execute();
            disable.Execute();
            Assert.Equal(new[] { false, true }, colliders.Select(c => c.enabled));
            Assert.False(lamp.activeSelf);
            Assert.False(disable.gameObject.activeSelf);
            toggleLamp.Execute();
            Assert.True(lamp.activeSelf);

            sfx.Execute();
            Assert.True(source.isPlaying);
            // The first toggle stops the playing source. The second toggle comes before the random
            // steps.
            toggleSource.Execute();
            Assert.False(source.isPlaying);
            toggleSource.Execute();
            // SkipFirst makes the first Execute play nothing, leaving LastOneShot null. With
            // UseSecondSoundsList, the plays then alternate between the lists: a1, b1, a1.
            Assert.Equal(new[] { null, "a1", "b1", "a1" }, Steps(random, 4, () => source.LastOneShot?.name));
        }
    }
}
