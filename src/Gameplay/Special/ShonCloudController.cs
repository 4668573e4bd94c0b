/*
 * Moves followers off their paths to drift inside a cloud area, and plays a quest cutscene once.
 * GainControl detaches a follower, parents it here and gives it a random target in
 * CloudZoneCollider. Update steps each tracked follower toward its target at Speed and picks a new
 * target on arrival. StartQuestAnimation hides every path follower outside main gameplay, and only
 * the cloud's own followers otherwise.
 */
using System.Collections.Generic;
using System.Linq;
using _Project._Scripts.Gameplay.Path;
using _Project._Scripts.Utils;
using DG.Tweening;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.Playables;

namespace _Project._Scripts.Gameplay.Special {
  public class ShonCloudController : MonoBehaviour {
    public float Speed = 2;
    public Collider2D CloudZoneCollider;
    public PlayableDirector QuestAnimationDirector;

    private Dictionary<PathFollower, Vector3> _followers = new();

    private bool _isPlayed;

    public void StartQuestAnimation() {
      if (_isPlayed) return;

      _isPlayed = true;

      var levelController = FindObjectOfType<LevelController>();

      if (levelController.CurrentLevelState != LevelController.LevelState.MainGameplay) {
        levelController.PlayCutscene(QuestAnimationDirector, 0f, true);

        FindObjectsOfType<PathController>().ForEach(p => {
          foreach (var pf in p.GetComponentsInChildren<PathFollower>()) {
            p.RemoveFollower(pf);
            pf.gameObject.SetActive(false);
          }
        });
      }
      else {
        levelController.PlayCutscene(QuestAnimationDirector, 0f, false);
        
        _followers.ForEach(f => {
          f.Key.gameObject.SetActive(false);
        });
      }
    }

    public void GainControl(PathFollower follower) {
      follower.PathController.RemoveFollower(follower);
      follower.transform.SetParent(transform);
      follower.transform.DORotate(Vector3.zero, 0.5f);
      AssignNewMoveTarget(follower);
    }

    private void AssignNewMoveTarget(PathFollower follower) {
      if (!_followers.ContainsKey(follower)) {
        _followers.Add(follower, Vector3.zero);
      }

      // A new random point is drawn each time the old one is reached, so each follower keeps
      // wandering.
      _followers[follower] = CloudZoneCollider.GetRandomPoint(100);
    }

    private void Update() {
      // The keys are copied so that AssignNewMoveTarget can write to the dictionary while this
      // loop runs.
      var followersList = _followers.Keys.ToList();

      foreach (var follower in followersList) {
        var targetPoint = _followers[follower];

        follower.transform.position = Vector2.MoveTowards(
          follower.transform.position, targetPoint, Speed * Time.deltaTime);

        // This compares only x and y. MoveTowards returns the target itself once it is within one
        // step, so arrival is detected.
        if ((Vector2) follower.transform.position == (Vector2) targetPoint) {
          AssignNewMoveTarget(follower);
        }
      }
    }
  }
}
