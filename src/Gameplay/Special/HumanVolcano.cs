/*
 * Spawns pooled walkers from one point at a rising rate. After StartAnimation, an endless
 * coroutine shrinks the spawn interval and on each tick takes an inactive follower from HumanPool.
 * Each spawn jumps that follower to a random point in LandingArea. It then gives the follower a
 * randomly chosen waypoint list and starts it moving after a pause.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using _Project._Scripts.Gameplay.Path;
using _Project._Scripts.Utils;
using DG.Tweening;
using UnityEngine;

namespace _Project._Scripts.Gameplay.Special {
  public class HumanVolcano : MonoBehaviour {
    public List<WaypointsFollower> HumanPool;
    public List<Waypoints> WaypointsPool;
    public Transform GenerationPos;
    public Collider2D LandingArea;
    public AudioSource ShonOutAudio;

    public float JumpPower = 3;
    public float JumpDuration = 1;

    public float SpawnInterval = 2;
    public float MinSpawnInterval = 0.5f;
    public float AccelerationTime = 10;

    private Coroutine _animationCoroutine;

    public void StartAnimation() {
      // A second call starts no parallel loop, because this reference is only ever assigned here.
      if (_animationCoroutine == null) {
        _animationCoroutine = StartCoroutine(AnimationCoroutine());
      }
    }

    private IEnumerator AnimationCoroutine() {
      float fullTimePassed = 0;
      float intervalTime = 0;

      while (true) {
        fullTimePassed += Time.deltaTime;
        intervalTime += Time.deltaTime;

        // Lerp clamps t to 0..1. With the defaults 2, 0.5 and 10, the interval is 1.25 s after 5 s
        // and stays 0.5 s from 10 s on.
        var currentInterval =
          Mathf.Lerp(SpawnInterval, MinSpawnInterval, fullTimePassed / AccelerationTime);

        if (intervalTime <= currentInterval) {
          yield return null;
          continue;
        }

        intervalTime = 0;

        // If every pooled follower is active, the tick is skipped. Since intervalTime was already
        // reset, the next try waits a full interval.
        var freeFollower = HumanPool.Find(f => !f.gameObject.activeSelf);
        if (freeFollower == null) {
          yield return null;
          continue;
        }

        StartCoroutine(Spawn(freeFollower));
      }
    }

    private IEnumerator Spawn(WaypointsFollower follower) {
      Vector3 landingPos;
      // If no point can be picked, the error is logged and the follower stays inactive, so it
      // remains free in the pool.
      try {
        landingPos = LandingArea.GetRandomPoint(100);
      }
      catch (Exception e) {
        Debug.LogError(e);
        yield break;
      }

      follower.transform.position = GenerationPos.position;
      follower.gameObject.SetActive(true);

      var sg = follower.GetComponent<UnityEngine.Rendering.SortingGroup>();
      var initialSorting = sg.sortingOrder;

      // Rebind followed by Update(0) puts a reused follower's Animator back to its default state
      // before the jump.
      follower.Animator.Rebind();
      follower.Animator.Update(0);

      sg.sortingOrder = 50;
      ShonOutAudio.Play();

      var jumpTween = follower.transform
        .DOJump(landingPos, JumpPower, 1, JumpDuration);

      while (jumpTween.IsActive() && jumpTween.IsPlaying()) {
        yield return null;
      }

      sg.sortingOrder = initialSorting;
      follower.Waypoints = GetWaypoints();
      follower.Animator.SetTrigger("Next");
      yield return new WaitForSeconds(3.5f);
      follower.StartMoving();
      yield return null;
    }

    private List<WaypointSettings> GetWaypoints() {
      return WaypointsPool[UnityEngine.Random.Range(0, WaypointsPool.Count)].WaypointsSettings;
    }
  }

  [Serializable]
  public class Waypoints {
    [SerializeField] public List<WaypointSettings> WaypointsSettings;
  }
}
