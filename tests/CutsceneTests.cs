/*
 * Plays timelines through PlayableDirector in two scenes and checks what the custom tracks do to
 * the objects bound to them. The Authors test builds its canvas in the Boot callback, which runs
 * when that scene loads. The level test binds a move clip, two camera clips and a teleport clip to
 * a walker, the camera and a portal through exposed names and generic bindings. It then samples
 * the state at times that fall inside each clip and after the last one.
 */
using _Project._Scripts.Gameplay;
using _Project._Scripts.Gameplay.UI;
using _Project._Scripts.TimelineExtensions;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.Timeline;
using Xunit;

namespace _Project._Scripts.Tests
{
    public class CutsceneTests : GameTest
    {
        /// <summary>
        /// SetParent with false keeps the local position at zero, so the child starts at its
        /// parent's origin.
        /// </summary>
        private static Transform Child(string name, Transform parent)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go.transform;
        }

        [Fact]
        public void AuthorsScenePlaysItsDirectorScrollingTheListThenLoadsTheMainMenu()
        {
            Transform list = null;
            Boot("Authors", () =>
            {
                var timeline = ScriptableObject.CreateInstance<TimelineAsset>();
                // The single move clip gives the timeline a length of three seconds; the scene is
                // expected to have switched to MainMenu once four seconds have run.
                timeline.CreateTrack<MoveControlTrack>().CreateClip(ScriptableObject.CreateInstance<MoveControlAsset>(), 0, 3);
                var canvas = new GameObject("Canvas");
                // Unity holds back Awake and OnEnable on an inactive object, so the controller
                // only wakes at activation, with the list, speed and director already set.
                canvas.SetActive(false);
                list = Child("AuthorsList", canvas.transform);
                var scene = canvas.AddComponent<AuthorsSceneController>();
                scene.AuthorsListTransform = list;
                scene.ScrollSpeed = 100f;
                scene.Director = canvas.AddComponent<PlayableDirector>();
                scene.Director.playableAsset = timeline;
                canvas.SetActive(true);
            });

            Engine.Run(2f);
            // At ScrollSpeed 100 for two seconds the list should have risen about 200 units; the
            // range allows for frame timing.
            Assert.InRange(list.localPosition.y, 190f, 210f);
            Engine.Run(2f);
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void LevelCutsceneFollowsAWalkerWithTheCameraThenTeleportsItAsTheCameraMovesAndZooms()
        {
            Boot("MainMenu");
            var level = LevelScene.Load("Level_01");
            var street = Child("Street", level.World);
            var walker = Child("Walker", street);
            walker.localScale = new Vector3(2, 2, 1);
            walker.gameObject.AddComponent<SpriteRenderer>();
            var animator = walker.gameObject.AddComponent<Animator>();
            var portal = Child("Portal", level.World);
            portal.position = new Vector3(8, 1, 0);
            var particles = new GameObject("TeleportParticles", typeof(ParticleSystem), typeof(ParticleSystemRenderer));
            Engine.AddAsset("TeleportParticles", particles);

            var timeline = ScriptableObject.CreateInstance<TimelineAsset>();
            var move = ScriptableObject.CreateInstance<MoveControlAsset>();
            move.EndPoint = new Vector2(4, 2);
            move.CharacterAnimator.exposedName = "walker";
            // Move runs 0–2 s toward (4, 2) and follow shares that span. Zoom runs 2–3 s and
            // teleport 2–4 s, which sets the sample times below.
            timeline.CreateTrack<MoveControlTrack>().CreateClip(move, 0, 2);
            var cameraTrack = timeline.CreateTrack<CameraControlTrack>();
            var follow = ScriptableObject.CreateInstance<CameraControlAsset>();
            follow.FollowMode = true;
            follow.FollowTransform.exposedName = "walker-transform";
            cameraTrack.CreateClip(follow, 0, 2);
            var zoom = ScriptableObject.CreateInstance<CameraControlAsset>();
            zoom.TargetZoom = 6;
            zoom.FollowTransform.exposedName = "portal";
            cameraTrack.CreateClip(zoom, 2, 1);
            var teleportTrack = timeline.CreateTrack<TeleportTrack>();
            var teleport = ScriptableObject.CreateInstance<TeleportAsset>();
            teleport.EndpointTransform.exposedName = "portal";
            teleport.TeleportationParticles = particles.GetComponent<ParticleSystem>();
            teleportTrack.CreateClip(teleport, 2, 2);
            var director = new GameObject("Cutscene").AddComponent<PlayableDirector>();
            director.playableAsset = timeline;
            director.SetReferenceValue("walker", animator);
            director.SetReferenceValue("walker-transform", walker);
            director.SetReferenceValue("portal", portal);
            director.SetGenericBinding(cameraTrack, level.Camera.gameObject);
            director.SetGenericBinding(teleportTrack, walker.gameObject);
            Engine.Run(LevelScene.StartSeconds);

            level.Level.PlayCutscene(director);
            Engine.Run(1f, 0.25f);
            // One second into the two-second move the walker should be near halfway, x about 2 of
            // 4.
            Assert.InRange(walker.position.x, 1f, 3f);
            Assert.Equal((Vector2)walker.position, (Vector2)level.Camera.transform.position);
            // 2/√5 is the x part of the unit vector along (4, 2), that is 4/√20, the heading from
            // the origin.
            Assert.Equal(2f / Mathf.Sqrt(5), animator.GetFloat("DirectionX"), 4);
            Assert.True(animator.GetFloat("Speed") > 0);

            Engine.Run(1.5f, 0.25f);
            // At 2.5 s the move is over, so the walker rests on its endpoint with Speed 0. The
            // running teleport clip has set its scale to 1.25 and added a particle child that
            // shares the sprite's material.
            Assert.Equal(new Vector2(4, 2), (Vector2)walker.position);
            Assert.Equal(0f, animator.GetFloat("Speed"));
            Assert.Equal(new Vector3(1.25f, 1.25f, 1), walker.localScale);
            var effect = walker.GetComponentInChildren<ParticleSystem>();
            Assert.True(effect.isPlaying);
            Assert.Same(walker.GetComponent<SpriteRenderer>().sharedMaterial, effect.GetComponent<ParticleSystemRenderer>().sharedMaterial);
            Assert.Equal(15f, effect.emission.rateOverTime.constant, 3);

            Engine.Run(1f, 0.25f);
            // At 3.5 s the walker hangs under the portal and the zoom clip has left the camera on
            // (8, 1) at zoom 6, with the level still locked.
            Assert.Same(portal, walker.parent);
            Assert.Equal(new Vector3(1.25f, 1.25f, 1), walker.localScale);
            Assert.Equal(new Vector2(8, 1), (Vector2)level.Camera.transform.position);
            Assert.Equal(6f, level.CameraControls.ZoomLevel);
            Assert.Equal(LevelController.LevelState.AnimationLock, level.Level.CurrentLevelState);

            Engine.Run(0.75f, 0.25f);
            // At 4.25 s the director is paused and the walker is back under Street at the portal's
            // position. The effect child is gone and gameplay is unlocked again.
            Assert.Equal(PlayState.Paused, director.state);
            Assert.Same(street, walker.parent);
            Assert.Equal(new Vector2(8, 1), (Vector2)walker.position);
            Assert.Null(walker.GetComponentInChildren<ParticleSystem>());
            Assert.Equal(LevelController.LevelState.MainGameplay, level.Level.CurrentLevelState);

            // A cutscene run at once over a playing one leaves the level unlocked.
            level.Level.PlayCutscene(director);
            level.Level.PlayCutscene(director, 0, true);
            Assert.Equal(LevelController.LevelState.MainGameplay, level.Level.CurrentLevelState);
        }
    }
}
