/*
 * Builds straight paths along the x axis with followers, spawners, obstacles, path events, a road
 * trap and traffic controls. It then runs the simulated clock and checks positions, speeds, counts
 * and sorting orders. Every object is created under an inactive path root, and the root is
 * activated only after all setup, so each component starts with its fields already set. Private
 * fields are written through LevelScene.SetField.
 */
using System.Linq;
using _Project._Scripts.Gameplay.ActivationResults;
using _Project._Scripts.Gameplay.Path;
using _Project._Scripts.Gameplay.Special;
using _Project._Scripts.Utils;
using PathCreation;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;

namespace _Project._Scripts.Tests
{
    public class PathTrafficTests : GameTest
    {
        /// <summary>
        /// The path runs from the origin to (length, 0), so a follower's x is its distance along
        /// the path; the root is left inactive for the caller to activate.
        /// </summary>
        internal static PathController BuildPath(float length)
        {
            var go = new GameObject("Path");
            go.SetActive(false);
            var controller = go.AddComponent<PathController>();
            controller.Path = go.AddComponent<PathCreator>();
            controller.Path.SetPoints(new[] { Vector3.zero, new Vector3(length, 0) });
            return controller;
        }

        internal static PathFollower AddFollower(PathController path, float x, float speed, float radius = 1f)
        {
            return AddChild<PathFollower>(path, "Follower", x, 0, follower =>
            {
                follower.gameObject.AddComponent<Animator>();
                follower.gameObject.AddComponent<SortingGroup>();
                follower.gameObject.AddComponent<BoxCollider2D>();
                follower.InitialSpeed = speed;
                follower.ObstacleSearchRadius = radius;
                follower.PathController = path;
            });
        }

        /// <summary>
        /// The child is set up while inactive and activated only after setUp, so its Awake and
        /// OnEnable see the configured fields.
        /// </summary>
        internal static T AddChild<T>(Component parent, string name, float x, float y = 0,
            System.Action<T> setUp = null) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(false);
            go.transform.SetParent(parent.transform);
            go.transform.position = new Vector3(x, y);
            var component = go.AddComponent<T>();
            setUp?.Invoke(component);
            go.SetActive(true);
            return component;
        }

        private static PathObstacle AddObstacle(PathController path, float x, bool blocking)
        {
            return AddChild<PathObstacle>(path, "Obstacle", x, 0, obstacle =>
            {
                LevelScene.SetField(obstacle, "_pathController", path);
                LevelScene.SetField(obstacle, "_isBlockingOnStart", blocking);
            });
        }

        /// <summary>A spawner on the path, auto-spawning a follower prefab with that speed.</summary>
        private static PathSpawner AddSpawner(PathController path, float speed)
        {
            // The car template stays inactive and is registered under the asset name Car for the
            // spawner to copy.
            var car = new GameObject("Car");
            car.SetActive(false);
            car.AddComponent<Animator>();
            car.AddComponent<SortingGroup>();
            car.AddComponent<PathFollower>().InitialSpeed = speed;
            Engine.AddAsset("Car", car);
            var spawner = path.gameObject.AddComponent<PathSpawner>();
            spawner.SpawnTransform = path.transform;
            spawner.followerToSpawn = car.GetComponent<PathFollower>();
            spawner.AutoSpawn = true;
            return spawner;
        }

        private static float X(Component c) => c.transform.position.x;

        /// <summary>
        /// FindObjectsOfType skips inactive objects by default, so the inactive car template is not
        /// counted.
        /// </summary>
        private static int FollowersCount => Object.FindObjectsOfType<PathFollower>().Length;

        [Fact]
        public void SpawnerSendsFollowersRoundThePathAndRetiresThemAfterTheirLaps()
        {
            var path = BuildPath(9);
            var spawner = AddSpawner(path, 4);
            spawner.MaxConcurrentFollowers = 2;
            spawner.FollowerLifecycles = 2;
            spawner.AutoSpawnCooldown = 1;
            path.gameObject.SetActive(true);

            // The first car appears within 1.5 seconds and a second by 4.5, with no more than two
            // at once. One lap of 9 units at speed 4 takes 2.25 seconds, so two laps take 4.5. By
            // 5.75 seconds the first car is destroyed, so it compares false as a Unity object, and
            // another car spawns by 6.25.
            Engine.Run(1.5f);
            var first = Object.FindObjectOfType<PathFollower>();
            Assert.Equal(1, FollowersCount);

            Engine.Run(3);
            Assert.Equal(2, FollowersCount);

            Engine.Run(1.25f);
            Assert.False(first);
            Assert.Equal(1, FollowersCount);
            Engine.Run(0.5f);
            Assert.Equal(2, FollowersCount);
        }

        [Fact]
        public void FollowersKeepTheirSearchRadiusPauseAndAreThrownBackToTheStartByTheRoadTrap()
        {
            var path = BuildPath(30);
            var leader = AddFollower(path, 4, 1);
            var pause = leader.gameObject.AddComponent<Result_FollowerMovePause>();
            pause.PauseTime = 2;
            var chaser = AddFollower(path, 0, 3, 1.5f);
            var trap = AddChild<RoadTrap>(path, "Trap", 8, 0, roadTrap =>
            {
                roadTrap.gameObject.AddComponent<AudioSource>();
                roadTrap.TrapZone = roadTrap.gameObject.AddComponent<BoxCollider2D>();
                roadTrap.TrapAnimator = roadTrap.gameObject.AddComponent<AnimatorEvents>();
                roadTrap.HitSfx = AudioClip.Create("hit", 44100, 1, 44100, false);
                roadTrap.Direction = Vector2.up;
                roadTrap.Length = 3;
                roadTrap.Duration = 1;
            });
            path.gameObject.SetActive(true);

            // The leader starts at x 4 with speed 1 and is near x 7 after 3 seconds; the 2-second
            // pause keeps it there through the next second.
            Engine.Run(3);
            pause.Execute();
            Engine.Run(1);
            Assert.InRange(X(leader), 6.9f, 7.1f);

            Engine.Run(4);
            // Four seconds on, the chaser at speed 3 is held 1.45 to 1.5 units behind the slower
            // leader, in line with its search radius of 1.5.
            Assert.InRange(X(leader) - X(chaser), 1.45f, 1.5f);
            Assert.Equal(1f, leader.Animator.GetFloat("Speed"));
            Assert.Equal(1f, leader.Animator.GetFloat("DirectionX"), 3);

            // The hit event plays the trap sound and lifts only the chaser, which is near the trap
            // at x 8. The chaser is drawn at sorting order 100 and rises above y 1, while the
            // leader stays on y 0.
            trap.TrapAnimator.InvokeSyncEvent("hit");
            Assert.Same(trap.HitSfx, trap.GetComponent<AudioSource>().LastOneShot);
            Assert.Equal(100, chaser.GetComponent<SortingGroup>().sortingOrder);
            Engine.Run(0.5f);
            Assert.True(chaser.transform.position.y > 1);
            Assert.Equal(0f, leader.transform.position.y);

            // After landing, the chaser is back at order 0 and near the path start. The 1.2 to 1.8
            // window fits about half a second of travel at speed 3 from x 0.
            Engine.Run(1);
            Assert.Equal(0, chaser.GetComponent<SortingGroup>().sortingOrder);
            Assert.InRange(X(chaser), 1.2f, 1.8f);
        }

        [Fact]
        public void PathEventsActOnTheFollowerAtTheirDistances()
        {
            var path = BuildPath(20);
            var setSpeed = AddChild<PathEvent_SetSpeed>(path, "SetSpeed", 2);
            setSpeed.TargetSpeed = 4;
            setSpeed.AccelerationTime = 1;
            AddChild<PathEvent_DisplayOrder>(path, "DisplayOrder", 5).DisplayOrder = 7;
            var stop = AddChild<PathEvent_StopAndWait>(path, "Stop", 8);
            stop.WaitPoint = new GameObject("WaitPoint").transform;
            stop.WaitPoint.position = new Vector3(9, 2);
            stop.WaitTime = 1;
            stop.DisableAnimator = true;
            AddChild<PathEvent_Teleport>(path, "Teleport", 16).WaitTime = 0.5f;
            AddSpawner(path, 2).MaxConcurrentFollowers = 1;
            path.gameObject.SetActive(true);

            // At 1.5 seconds the speed is between 2 and 4, part way through the 1-second change.
            // By 2.5 seconds it is 4, and the order 7 from the event at x 5 is set.
            Engine.Run(1.5f);
            var follower = Object.FindObjectOfType<PathFollower>();
            Assert.InRange(follower.Speed, 2.1f, 3.9f);
            Engine.Run(1);
            Assert.Equal(4f, follower.Speed);
            Assert.Equal(7, follower.GetComponent<SortingGroup>().sortingOrder);

            // At x 8 the follower moves to the wait point at (9, 2) with its animator off, and
            // after the 1-second wait it goes on along the path.
            Engine.Run(2);
            Assert.Equal(new Vector3(9, 2), follower.transform.position);
            Assert.False(follower.Animator.enabled);

            Engine.Run(1.5f);
            Assert.True(follower.Animator.enabled);
            Assert.InRange(X(follower), 9.1f, 16);

            // Reaching x 16 fires the Teleport trigger and puts the follower back near the start
            // of the path.
            Engine.Run(3.5f);
            Assert.Contains("Teleport", follower.Animator.FiredTriggers);
            Assert.InRange(X(follower), 0.1f, 5);
        }

        [Fact]
        public void TrafficSwapsItsObstaclesAfterItsDelayAndAGroupOpensItsObstacleTillTheCooldown()
        {
            var path = BuildPath(30);
            var follower = AddFollower(path, 0, 5);
            var traffic = AddChild<PathTrafficController>(path, "Traffic", 0);
            traffic.Obstacles = new() { AddObstacle(path, 5, true), AddObstacle(path, 10, false) };
            var group = AddChild<ObstaclesGroupController>(path, "Group", 10);
            group.PathObstacle = traffic.Obstacles[1];
            group.Cooldown = 3;
            group.ObstacleInteractionComponents = new[] { 1f, -1f }.Select(y =>
                AddChild<Result_ObstacleGroupRemoveObstacle>(group, "Part", 10, y, part =>
                {
                    part.MovePointRelative = new Vector2(0, 2 * y);
                    part.SpeedRemove = 4;
                    part.SpeedReturn = 2;
                    part.IsInBlockingState = true;
                })).ToList();
            var parts = group.ObstacleInteractionComponents;
            path.gameObject.SetActive(true);

            // The follower at speed 5 is held about 1 unit before the blocking obstacle at x 5.
            // SwitchTraffic blocks the second obstacle at once but frees the first only after its
            // delay, so by 4 seconds the follower is held just before x 10.
            Engine.Run(1);
            traffic.SwitchTraffic();
            Assert.True(group.PathObstacle.IsBlockingPath);
            Engine.Run(1.5f);
            Assert.InRange(X(follower), 3.9f, 4.01f);
            Engine.Run(1.5f);
            Assert.False(traffic.Obstacles[0].IsBlockingPath);
            Assert.InRange(X(follower), 8.9f, 9.01f);

            // One removed part moves from y 1 to y 3, which is 2 units at speed 4, but the
            // obstacle keeps blocking until both parts are out.
            parts[0].Execute();
            Engine.Run(1);
            Assert.Equal(new Vector3(10, 3), parts[0].transform.position);
            Assert.True(group.PathObstacle.IsBlockingPath);

            parts[1].Execute();
            Engine.Run(1);
            Assert.False(group.PathObstacle.IsBlockingPath);

            // The 3-second cooldown closes the obstacle again. The parts return at speed 2, so
            // part 0 covers its 2 units and is back at y 1 one second later.
            Engine.Run(3);
            Assert.True(group.PathObstacle.IsBlockingPath);
            Engine.Run(1);
            Assert.Equal(new Vector3(10, 1), parts[0].transform.position);
        }
    }
}
