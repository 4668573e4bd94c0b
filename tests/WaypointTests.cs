/*
 * Tests for waypoint-driven characters. A WaypointsFollower acts on each waypoint's behaviour, and
 * a WaypointsGroupController releases walkers held at a wait-trigger point. A HumanVolcano throws
 * pooled walkers, and a ShonCloudController takes over path followers. Point makes a
 * WaypointSettings with its own new transform. BuildWalker keeps the walker inactive until its
 * route and speed are set. Because movement advances per frame, positions are checked either
 * exactly within 1e-4 or within ranges.
 */
using System.Linq;
using _Project._Scripts.Gameplay;
using _Project._Scripts.Gameplay.Path;
using _Project._Scripts.Gameplay.Special;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Rendering;
using UnityEngine.Timeline;
using Xunit;
using static _Project._Scripts.Gameplay.Path.WaypointBehaviour;
using static _Project._Scripts.Tests.PathTrafficTests;

namespace _Project._Scripts.Tests
{
    public class WaypointTests : GameTest
    {
        /// <summary>
        /// Each call creates a separate transform at (x, y), so routes built from one array share
        /// their waypoint transforms.
        /// </summary>
        private static WaypointSettings Point(float x, float y, WaypointBehaviour behaviour = NO,
            float waitTime = 0, float speed = 0, string animation = null)
        {
            var point = new GameObject("Waypoint").transform;
            point.position = new Vector3(x, y);
            return new WaypointSettings
                { WaypointTransform = point, Behaviour = behaviour, WaitTime = waitTime, Speed = speed, Animation = animation };
        }

        /// <summary>
        /// The object is activated only after Waypoints and InitialSpeed are assigned, so the
        /// follower starts with them.
        /// </summary>
        private static WaypointsFollower BuildWalker(float x, float y, float speed, params WaypointSettings[] waypoints)
        {
            var go = new GameObject("Walker");
            go.SetActive(false);
            go.transform.position = new Vector3(x, y);
            var walker = go.AddComponent<WaypointsFollower>();
            walker.Animator = go.AddComponent<Animator>();
            walker.InitialSpeed = speed;
            walker.Waypoints = waypoints.ToList();
            go.SetActive(true);
            return walker;
        }

        private static void AssertAt(float x, float y, Component c) =>
            Assert.True(Vector2.Distance(new Vector2(x, y), c.transform.position) < 1e-4f);

        private static float X(Component c) => c.transform.position.x;

        [Fact]
        public void GroupReleasesWaitingWalkersOneByOneForAnIntervalOrAllAtOnceAndVariesTheSpeed()
        {
            // Three walkers at x 2, -4 and -8 share a route to (0,0), then to (4,0), where they
            // wait for a trigger, all at speed 2. The first needs 1 + 2 = 3 s and the second 2 + 2
            // = 4 s, so both wait at 4 after 4.5 s. The third needs 6 s.
            var route = new[] { Point(0, 0), Point(4, 0, WAIT_TRIGGER) };
            var walkers = new[] { 2f, -4f, -8f }.Select(x => BuildWalker(x, 0, 2, route)).ToArray();
            var group = new GameObject("Group").AddComponent<WaypointsGroupController>();
            group.Followers = walkers.ToList();

            Engine.Run(4.5f);
            AssertAt(4, 0, walkers[0]);
            AssertAt(4, 0, walkers[1]);

            // Only the first walker is released. It heads back to (0,0), so after 1 s at speed 2
            // it is at x≈2. Its DirectionX equals the offset 0 − 4 = −4.
            group.ResetWaitTriggerNext();
            Engine.Run(1);
            Assert.InRange(X(walkers[0]), 1.9f, 2.1f);
            Assert.Equal(-4f, walkers[0].Animator.GetFloat("DirectionX"), 3);
            AssertAt(4, 0, walkers[1]);

            // Releases waiting walkers one per second: the second immediately, and the third after
            // it has arrived, so the third is only 1 unit back after this second.
            group.ResetWaitTriggerAllInterval(1);
            Engine.Run(1);
            Assert.InRange(X(walkers[1]), 1.9f, 2.1f);
            Assert.InRange(X(walkers[2]), 2.9f, 3.1f);
            Engine.Run(3.6f);
            AssertAt(4, 0, walkers[0]);
            // By now every walker is waiting at x 4 again. Releasing all at once moves each 1 unit
            // back in 0.5 s.
            group.ResetWaitTriggerAll();
            Engine.Run(0.5f);
            Assert.All(walkers, walker => Assert.InRange(X(walker), 2.9f, 3.1f));

            walkers[1].Speed = 10;
            // With Speed set to 10, the result stays within 1 of the initial speed 2, not of the
            // current 10.
            group.AddRandomSpeedDeltaCurrent(1);
            Assert.InRange(walkers[1].Speed, 1, 3);
        }

        [Fact]
        public void WalkerActsOnEachWaypointBehaviour()
        {
            // Speed 2: the walker reaches x 2 at 1 s (Look), then x 4 at 2 s, where it waits until
            // 3 s. It reaches x 6 at 4 s, where its speed becomes 4, and x 9 at 4.75 s, where its
            // colliders are toggled. It reaches x 11 at 5.25 s and teleports to the STOP point at
            // (20,5).
            var walker = BuildWalker(0, 0, 2,
                Point(2, 0, animation: "Look"),
                Point(4, 0, WAIT_TIME, waitTime: 1),
                Point(6, 0, SET_SPEED, speed: 4),
                Point(9, 0, TOGGLE_COLLIDERS),
                Point(11, 0, TELEPORT_NEXT),
                Point(20, 5, STOP),
                Point(0, 0));
            var collider = walker.gameObject.AddComponent<BoxCollider2D>();
            // Reaches its DISABLE waypoint after 0.5 s and deactivates itself.
            var leaver = BuildWalker(0, -3, 2, Point(1, -3, DISABLE));

            Engine.Run(1.5f);
            Assert.InRange(X(walker), 2.9f, 3.1f);
            Assert.Equal("Look", walker.Animator.CurrentState);
            Assert.False(leaver.gameObject.activeSelf);

            // At 2.5 s it waits at x 4 with speed 0. At 3.5 s it has walked 0.5 s past the wait,
            // reaching x≈5.
            Engine.Run(1);
            AssertAt(4, 0, walker);
            Assert.Equal(0f, walker.Speed);
            Engine.Run(1);
            Assert.InRange(X(walker), 4.9f, 5.1f);

            // At 4.5 s the collider is still on; by 5 s it has passed x 9 and the collider is off.
            Engine.Run(1);
            Assert.Equal(4f, walker.Animator.GetFloat("Speed"));
            Assert.True(collider.enabled);
            Engine.Run(0.5f);
            Assert.False(collider.enabled);

            Engine.Run(2);
            AssertAt(20, 5, walker);
            Assert.Equal(0f, walker.Speed);
            Assert.Equal(0f, walker.Animator.GetFloat("DirectionX"));
        }

        [Fact]
        public void VolcanoThrowsPooledWalkersOntoItsLandingAreaAtQuickeningIntervals()
        {
            var go = new GameObject("Volcano");
            // Built inactive so the pool, landing area and waypoint set are in place before the
            // volcano starts.
            go.SetActive(false);
            var volcano = go.AddComponent<HumanVolcano>();
            volcano.GenerationPos = go.transform;
            var area = AddChild<BoxCollider2D>(volcano, "LandingArea", 10, 0);
            area.size = new Vector2(4, 4);
            volcano.LandingArea = area;
            volcano.ShonOutAudio = go.AddComponent<AudioSource>();
            volcano.ShonOutAudio.clip = AudioClip.Create("shon", 44100, 1, 44100, false);
            volcano.AccelerationTime = 4;
            // One waypoint set, which ends at a DISABLE point, so each thrown walker disappears
            // there.
            volcano.WaypointsPool = new() { new() { WaypointsSettings = new() { Point(12, -5, DISABLE) } } };
            volcano.HumanPool = Enumerable.Range(0, 2).Select(_ =>
            {
                var walker = BuildWalker(0, 0, 4);
                // Pooled walkers start disabled and hidden with sorting order 3; the volcano
                // enables them when thrown.
                walker.enabled = false;
                walker.gameObject.SetActive(false);
                walker.gameObject.AddComponent<SortingGroup>().sortingOrder = 3;
                return walker;
            }).ToList();
            go.SetActive(true);
            var first = volcano.HumanPool[0];

            // Throws at 1.46 s and 2.51 s, each a 1 s jump.
            volcano.StartAnimation();
            // Mid-flight, the first walker is raised to sorting order 50, is above ground and the
            // throw sound plays. The second is still pooled.
            Engine.Run(1.9f);
            Assert.False(volcano.HumanPool[1].gameObject.activeSelf);
            Assert.Equal(50, first.GetComponent<SortingGroup>().sortingOrder);
            Assert.True(volcano.ShonOutAudio.isPlaying);
            Assert.True(first.transform.position.y > 0);

            // By 3 s the second has been thrown. The first has landed inside the area, its sorting
            // order is back to 3, Next has fired and its speed is 0.
            Engine.Run(1.1f);
            Assert.True(volcano.HumanPool[1].gameObject.activeSelf);
            Assert.True(area.OverlapPoint(first.transform.position));
            Assert.Equal(3, first.GetComponent<SortingGroup>().sortingOrder);
            Assert.Contains("Next", first.Animator.FiredTriggers);
            Assert.Equal(0f, first.Speed);

            while (first.gameObject.activeSelf && Time.time < 12) Engine.Frame();
            Assert.InRange(Time.time, 6.5f, 8.5f);
            Engine.Run(0.6f);
            Assert.True(first.gameObject.activeSelf);
        }

        /// <summary>
        /// Boots MainMenu, then loads Level_01 with a cloud at the origin, a zone at (4,3), a
        /// 2-second timeline and a cloud speed of 3. The cloud is created first, because the path's
        /// change-controller event at 4 takes it as its controller. The path is activated last, so
        /// its followers start fully set up.
        /// </summary>
        private static (LevelScene level, ShonCloudController cloud, PathFollower taken, PathFollower walking) BuildCloudLevel()
        {
            ShonCloudController cloud = null;
            PathFollower taken = null, walking = null;
            Boot("MainMenu");
            var level = LevelScene.Load("Level_01", l =>
            {
                cloud = AddChild<ShonCloudController>(l.World, "Cloud", 0, 0, shonCloud =>
                {
                    shonCloud.Speed = 3;
                    shonCloud.CloudZoneCollider = AddChild<BoxCollider2D>(shonCloud, "Zone", 4, 3);
                    var timeline = ScriptableObject.CreateInstance<TimelineAsset>();
                    timeline.CreateTrack<TrackAsset>().CreateClip(null, 0, 2);
                    shonCloud.QuestAnimationDirector = shonCloud.gameObject.AddComponent<PlayableDirector>();
                    shonCloud.QuestAnimationDirector.playableAsset = timeline;
                });
                var path = BuildPath(20);
                AddChild<PathEvent_ChangeController>(path, "ToCloud", 4).Controller = cloud;
                taken = AddFollower(path, 3, 2);
                taken.RotateInPathDirection = true;
                walking = AddFollower(path, 0, 0.5f);
                path.gameObject.SetActive(true);
            });
            return (level, cloud, taken, walking);
        }

        [Fact]
        public void CloudTakesOverFollowersWandersThemInItsZoneAndHidesThemForItsQuestAnimation()
        {
            var (level, cloud, taken, walking) = BuildCloudLevel();

            // Once the level has started, the taken follower is parented to the cloud, and its
            // rotation is level even though it rotates in the path direction.
            Engine.Run(LevelScene.StartSeconds);
            Assert.Same(cloud.transform, taken.transform.parent);
            Assert.Equal(0f, taken.transform.rotation.z, 3);
            Engine.Run(1.5f);
            // Four samples 0.25 s apart check that the follower keeps moving and stays inside the
            // cloud zone.
            for (var i = 0; i < 4; i++)
            {
                var from = taken.transform.position;
                Engine.Run(0.25f);
                Assert.True(cloud.CloudZoneCollider.OverlapPoint(taken.transform.position));
                Assert.NotEqual(from, taken.transform.position);
            }

            // Starting the quest animation locks the level and plays the director, hiding the
            // taken follower. When the 2-second timeline ends, gameplay resumes, while the walking
            // follower has gone on along its path.
            cloud.StartQuestAnimation();
            Assert.Equal(LevelController.LevelState.AnimationLock, level.Level.CurrentLevelState);
            Assert.Equal(PlayState.Playing, cloud.QuestAnimationDirector.state);
            Assert.False(taken.gameObject.activeSelf);
            Engine.Run(2.1f);
            Assert.Equal(LevelController.LevelState.MainGameplay, level.Level.CurrentLevelState);
            Assert.InRange(X(walking), 2.9f, 3.1f);
        }

        [Fact]
        public void CloudQuestAnimationOutsideGameplayRunsToItsEndAtOnceAndTakesThePathsFollowersAway()
        {
            var (level, cloud, taken, walking) = BuildCloudLevel();

            Engine.Frame();
            // Started before gameplay, the animation jumps straight to its end and hides both of
            // the path's followers.
            cloud.StartQuestAnimation();
            Assert.True(cloud.QuestAnimationDirector.playableGraph.IsDone());
            Assert.False(taken.gameObject.activeSelf);
            Assert.False(walking.gameObject.activeSelf);

            Engine.Run(LevelScene.StartSeconds);
            Assert.Equal(LevelController.LevelState.MainGameplay, level.Level.CurrentLevelState);
            // Re-enabled after gameplay starts, the walking follower stays put: its x does not
            // change over 1 s.
            walking.gameObject.SetActive(true);
            var x = X(walking);
            Engine.Run(1);
            Assert.Equal(x, X(walking));
        }
    }
}
