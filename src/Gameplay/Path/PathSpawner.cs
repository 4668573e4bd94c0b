/*
 * Spawns followers onto the sibling PathController and destroys each one after a set number of
 * laps. Spawned followers are tracked with their remaining laps. OnMoveCycleFinished counts a
 * follower down each time it loops and removes it at zero. AutoSpawn runs a loop that tries a
 * spawn every AutoSpawnCooldown seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace _Project._Scripts.Gameplay.Path
{
    [RequireComponent(typeof(PathController))]
    public class PathSpawner : MonoBehaviour
    {
        public int MaxConcurrentFollowers = 4;
        public int FollowerLifecycles = 1;
        private readonly Dictionary<PathFollower, int> _followerLifecyclesLeft = new Dictionary<PathFollower, int>();

        public Transform SpawnTransform;
        public PathFollower followerToSpawn;

        private PathController _pathController;

        public bool AutoSpawn;
        public float AutoSpawnCooldown;
        private Coroutine _autoSpawnCoroutine;

        public void SpawnNewFollower()
        {
            // Only followers this spawner created and has not yet destroyed count toward the
            // limit; a spawn beyond it is skipped silently.
            if (_followerLifecyclesLeft.Count >= MaxConcurrentFollowers)
            {
                return;
            }

            PathFollower newFollower = Instantiate(followerToSpawn, SpawnTransform);
            // The follower's own Start will call AddFollower again, and the controller's set stops
            // a second insert.
            _pathController.AddFollower(newFollower);
            newFollower.transform.localPosition = Vector3.zero;
            _followerLifecyclesLeft.Add(newFollower, FollowerLifecycles);
        }

        private void Start()
        {
            _pathController = GetComponent<PathController>();
            _pathController.OnMoveCycleFinished.AddListener(OnMoveCycleFinished);
            if (AutoSpawn)
            {
                _autoSpawnCoroutine = StartCoroutine(AutoSpawnCoroutine());
            }
        }


        private void OnMoveCycleFinished(PathFollower follower)
        {
            // Followers not spawned here are ignored. With FollowerLifecycles 2, the first lap
            // leaves 1 and the second reaches 0 and destroys the follower. A value of 0 or less
            // destroys it on its first lap.
            if (_followerLifecyclesLeft.ContainsKey(follower))
            {
                _followerLifecyclesLeft[follower] -= 1;
                if (_followerLifecyclesLeft[follower] <= 0)
                {
                    _pathController.RemoveFollower(follower);
                    _followerLifecyclesLeft.Remove(follower);
                    Destroy(follower.gameObject);
                }
            }
        }

        private IEnumerator AutoSpawnCoroutine()
        {
            while (true)
            {
                yield return new WaitForSeconds(AutoSpawnCooldown);
                SpawnNewFollower();
            }
        }
    }
}
