/*
 * Plays short game scenarios against the engine and checks their outcomes: achievements unlocking
 * and showing on a sliding panel, the dream mask sending clicks to the dream layer, and the
 * scriptable animator driving properties from curves. Each test boots a scene through the GameTest
 * base and then steps time with Engine.Frame or Engine.Run, so each assertion depends on how many
 * frames or seconds have passed since an action. Achievement unlocks and counter data are also
 * read back after the engine is reset and the game booted again.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using _Project._Scripts.Gameplay.ActivationResults;
using _Project._Scripts.Gameplay.ActivationTriggers;
using _Project._Scripts.Gameplay.DreamLayer;
using _Project._Scripts.Utils;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace _Project._Scripts.Tests
{
    /// <summary>Achievements, the dream mask and the scriptable animator.</summary>
    public class AchievementDreamAnimatorTests : GameTest
    {
        /// <summary>
        /// Scene booted by the achievement and animator tests, and loaded with the dream-mask
        /// setup.
        /// </summary>
        private const string Level = "Level_01";

        [Fact]
        public void AchievementsUnlockOnceSlidingThePanelInAndOutInTurnByCounterOrWithAllTheOthersAndAreSaved()
        {
            var profiles = Boot(Level).ProfileService;
            var panel = profiles.AchievementPanel.gameObject;
            // The panel's first child is the part that slides, and its anchored position before
            // any unlock is the rest position it must return to.
            var rect = (RectTransform)panel.transform.GetChild(0);
            var texts = panel.GetComponentsInChildren<TMPro.TMP_Text>(true);
            var title = texts[0];
            var up = rect.anchoredPosition;

            // An id not in the list does not unlock, and the repeated ach_l1 adds no further
            // showing, so only two titles are expected below.
            new[] { "ach_unknown", "ach_l1", "ach_l2", "ach_l1" }.ToList().ForEach(profiles.UnlockAchievement);
            Assert.False(profiles.IsAchievementUnlocked("ach_unknown"));

            var shown = new List<string>();
            // 1200 frames give the panels time to slide in and out in turn; a title is recorded
            // only when it differs from the last one recorded, so each showing counts once.
            for (var frame = 0; frame < 60 * 20; frame++)
            {
                Engine.Frame();
                if (panel.activeSelf && shown.LastOrDefault() != title.text) shown.Add(title.text);
                // At frame 240 (60 * 4) the first panel is fully in: 150 units below its rest
                // position and showing the level 1 description.
                if (frame != 60 * 4) continue;
                Assert.Equal(up.y - 150, rect.anchoredPosition.y, 2);
                Assert.Equal("Complete level 1.", texts[1].text);
            }

            Assert.Equal(new[] { "Level 1 Complete", "Level 2 Complete" }, shown);
            Assert.Equal(up.y, rect.anchoredPosition.y, 2);
            Assert.False(panel.activeSelf);

            var counter = new GameObject("Burger").AddComponent<Result_IncAchDataCounter>();
            counter.CountableDataType = AchCountableData.FoodClicked;

            // Four Execute calls leave the food achievement locked and the fifth unlocks it; its
            // panel shows after one more frame.
            for (var i = 0; i < 4; i++) counter.Execute();
            Assert.False(profiles.IsAchievementUnlocked("ach_food"));
            counter.Execute();
            Assert.True(profiles.IsAchievementUnlocked("ach_food"));
            Engine.Frame();
            Assert.Equal(("Food Lover", "Click the food 5 times."), (title.text, texts[1].text));

            // Every achievement still locked except the one standing for all the others; unlocking
            // all of them but the first leaves that one locked, and the last unlock triggers it.
            var others = profiles.AchievementsList.Achievements.Select(a => a.name).Where(n => !profiles.IsAchievementUnlocked(n) && n != "ach_all_achievements").ToList();
            others.Skip(1).ToList().ForEach(profiles.UnlockAchievement);
            Assert.False(profiles.IsAchievementUnlocked("ach_all_achievements"));
            profiles.UnlockAchievement(others[0]);
            Assert.True(profiles.IsAchievementUnlocked("ach_all_achievements"));

            // The game is booted again with streaming assets under the test's temp folder; the new
            // profile must still hold both unlocks and a food-clicked count of 5 from the five
            // Execute calls.
            Engine.Reset();
            Application.streamingAssetsPath = Path.Combine(TempFolder, "StreamingAssets");
            var profile = Boot(Level).ProfileService.CurrentProfile;
            Assert.True(profile.Achievements["ach_food"] && profile.Achievements["ach_all_achievements"]);
            Assert.Equal(5, profile.AchievementsData["food-clicked"]);
        }

        [Fact]
        public void ClicksOverTheDreamMaskReachTheDreamLayerAndToggleDreamMaskHidesAndShowsItWithAScaleTween()
        {
            // The main menu boots first; the level is then loaded with a callback that adds a mask
            // and five clickables.
            Boot("MainMenu");
            var log = new List<string>();
            // Builds an event that appends its name to the shared log, so mask events and clicks
            // land in one ordered sequence.
            UnityEvent Logs(string name)
            {
                var e = new UnityEvent();
                e.AddListener(() => log.Add(name));
                return e;
            }
            var triggers = new Dictionary<string, ClickOrTapTrigger>();
            GameObject maskGo = null;
            var level = LevelScene.Load(Level, l =>
            {
                var dream = LayerMask.NameToLayer("DreamLayer");
                // The mask sits at the world's origin on the dream layer at twice its size, tagged
                // as the mask collider and given a circle collider.
                maskGo = new GameObject("DreamMask") { layer = dream, tag = DreamMask.DreamMaskColliderTag };
                maskGo.transform.SetParent(l.World, false);
                maskGo.transform.localScale = new Vector3(2, 2, 1);
                maskGo.AddComponent<CircleCollider2D>();
                var mask = maskGo.AddComponent<DreamMask>();
                LevelScene.SetField(mask, "_visibleOnStart", true);
                mask.OnShowStart = Logs("show");
                mask.OnShowEnd = Logs("shown");
                mask.OnHideStart = Logs("hide");
                mask.OnHideEnd = Logs("hidden");
                // Sofa and ghost share x 0 under the mask, chair and spirit share x 5 away from
                // it, and bed at x -5 toggles the mask; ghost and spirit are on the dream layer.
                foreach (var (name, x, layer) in new[] { ("sofa", 0, 0), ("ghost", 0, dream), ("chair", 5, 0), ("spirit", 5, dream), ("bed", -5, 0) })
                {
                    var trigger = triggers[name] = l.Clickable(name, new Vector2(x, 0));
                    trigger.gameObject.layer = layer;
                    trigger.OnActivated.AddListener(() => log.Add(name));
                }
                LevelScene.SetField(triggers["bed"].gameObject.AddComponent<Result_ToggleDreamMask>(), "_dreamMask", mask);
            });
            Engine.Run(LevelScene.StartSeconds);
            // Clicks at a trigger's screen point, then runs one frame so that click is handled
            // before the next one.
            void ClickOn(string name)
            {
                Click(level.ScreenPoint(triggers[name]));
                Engine.Frame();
            }

            // Sofa lies under the mask, so its click reaches ghost; chair's click reaches chair;
            // bed starts hiding the mask.
            ClickOn("sofa");
            ClickOn("chair");
            ClickOn("bed");
            // Hiding disables the collider at once and then shrinks the scale: 0.25 s in it lies
            // between 2 and 0, and by 0.55 s the object is inactive.
            Assert.False(maskGo.GetComponent<Collider2D>().enabled);
            Engine.Run(0.25f);
            Assert.InRange(maskGo.transform.localScale.x, 0.1f, 1.9f);
            Engine.Run(0.3f);
            Assert.False(maskGo.activeSelf);

            // With the mask hidden, sofa gets its own click; bed shows the mask, which is back at
            // scale 2, 2, 1 after 0.5 s, so the next sofa click reaches ghost again.
            ClickOn("sofa");
            ClickOn("bed");
            Engine.Run(0.5f);
            Assert.Equal(new Vector3(2, 2, 1), maskGo.transform.localScale);
            ClickOn("sofa");

            // On each toggle the mask's start event is logged before bed's own listener, and the
            // end event only once the tween has finished.
            Assert.Equal(new[] { "ghost", "chair", "hide", "bed", "hidden", "sofa", "show", "bed", "shown", "ghost" }, log);
        }

        /// <summary>
        /// A straight line from 'from' at time 0 to 'to' at time 1: both keys use the slope as
        /// their tangents, so Linear(0, 2) gives 0.5 at 0.25.
        /// </summary>
        private static AnimationCurve Linear(float from, float to) =>
            new AnimationCurve(new Keyframe(0, from, to - from, to - from), new Keyframe(1, to, to - from, to - from));

        /// <summary>
        /// Builds an animation asset of the given length whose curves each drive one property type
        /// on the object at a transform path; an empty path is the animator's own object.
        /// </summary>
        private static AnimationSO Clip(float time, params (AnimationPropertyType type, string path, AnimationCurve curve)[] curves)
        {
            var clip = ScriptableObject.CreateInstance<AnimationSO>();
            clip.AnimationTime = time;
            clip.PropertyAnimations = curves.Select(c => new PropertyAnimation { Type = c.type, TransformPath = c.path, Curve = c.curve }).ToList();
            return clip;
        }

        [Fact]
        public void ScriptableAnimatorPlaysANamedClipDrivingChildPropertiesOverItsTimeOrARandomOneAndLogsAnUnknownOne()
        {
            Boot(Level);
            var errors = new List<string>();
            // Log messages are collected so the warning about an unknown clip can be found.
            Application.logMessageReceived += (text, _, _) => errors.Add(text);
            var robot = new GameObject("Robot");
            var sprite = robot.AddComponent<SpriteRenderer>();
            var collider = robot.AddComponent<BoxCollider2D>();
            var lamp = new GameObject("Lamp");
            lamp.transform.SetParent(robot.transform, false);
            var animator = robot.AddComponent<ScriptableAnimator>();
            // wave runs for 1 s: the robot moves from 0 to 2 in x, stretches from 1 to 2 in y,
            // fades out and loses its collider, while the child Lamp turns from 0 to 90 degrees
            // and goes from inactive to active.
            animator.Animations["wave"] = Clip(1f,
                (AnimationPropertyType.LocalPosX, "", Linear(0, 2)),
                (AnimationPropertyType.LocalScaleY, "", Linear(1, 2)),
                (AnimationPropertyType.SpriteRendererAlpha, "", Linear(1, 0)),
                (AnimationPropertyType.ColliderEnabled, "", Linear(1, 0)),
                (AnimationPropertyType.LocalEulerZ, "Lamp", Linear(0, 90)),
                (AnimationPropertyType.IsActive, "Lamp", Linear(0, 1)));
            // rest holds x at -1 throughout, which tells a rest start apart from a wave start,
            // whose x is 0 at time 0.
            animator.Animations["rest"] = Clip(0.1f, (AnimationPropertyType.LocalPosX, "", Linear(-1, -1)));
            var play = robot.AddComponent<Result_ScriptableAnimatorPlay>();
            play.ClipName = "wave";
            var random = robot.AddComponent<Result_ScriptableAnimatorPlayRandom>();

            // A quarter of the way in, x is 2 × 0.25 = 0.5, and the IsActive curve, at 0.25, has
            // made the Lamp inactive.
            play.Execute();
            Engine.Run(0.25f);
            Assert.Equal(0.5f, robot.transform.localPosition.x, 2);
            Assert.False(lamp.activeSelf);

            // After 1.05 s in all, the clip is past its end and every property holds its final
            // value.
            Engine.Run(0.8f);
            Assert.Equal(2f, robot.transform.localPosition.x, 4);
            Assert.Equal(2f, robot.transform.localScale.y, 4);
            Assert.Equal(90f, lamp.transform.localEulerAngles.z, 2);
            Assert.Equal(0f, sprite.color.a, 4);
            Assert.False(collider.enabled);
            Assert.True(lamp.activeSelf);

            // An unknown clip name leaves the position as it was and logs a message naming the
            // clip.
            robot.transform.localPosition = Vector3.one;
            animator.Play("jump");
            Engine.Frame();
            Assert.Equal(Vector3.one, robot.transform.localPosition);
            Assert.Contains(errors, e => e.Contains("jump"));

            // A fixed seed makes the picks repeatable, and with no clip name the plain play result
            // picks at random too. Positions are read straight after Execute with no frame, so
            // each start sets x at time 0: 0 for wave and -1 for rest, and twenty tries must see
            // both.
            Random.InitState(7);
            play.ClipName = null;
            foreach (var result in new AbstractActivationResult[] { random, play })
            {
                var positions = new HashSet<float>();
                for (var i = 0; i < 20; i++)
                {
                    result.Execute();
                    positions.Add(robot.transform.localPosition.x);
                }
                Assert.Equal(new HashSet<float> { 0, -1 }, positions);
            }
        }
    }
}
