/*
 * Throws path followers off the road when the trap's animator sends its sync event. Every
 * PathFollower overlapping TrapZone under TrapFilter is detached from its PathController and
 * hopped JumpsCount times along Direction by Length. It is then placed at distance 0 of the path
 * and re-added.
 */
using System.Collections;
using System.Linq;
using _Project._Scripts.Gameplay.Path;
using _Project._Scripts.Utils;
using DG.Tweening;
using UnityEngine;

namespace _Project._Scripts.Gameplay.Special {
  public class RoadTrap : MonoBehaviour {
    public Collider2D TrapZone;
    public ContactFilter2D TrapFilter;
    public AnimatorEvents TrapAnimator;
    public AudioClip HitSfx;

    public Vector2 Direction;
    public float Length;
    public float JumpPower;
    public float Duration;
    public int JumpsCount;

    private void Awake() {
      TrapAnimator.AnimatorSyncEvent.AddListener(OnTrapAnimationSync);
    }

    private void OnTrapAnimationSync(string eventTag) {
      // A cast with a zero direction reports only current overlaps, and at most 10 are kept.
      // Unused slots stay default and fail the filter below.
      var hits = new RaycastHit2D[10];
      TrapZone.Cast(Vector2.zero, TrapFilter, hits);

      var unitsForTrap = hits.ToList()
        .FindAll(r => r && r.collider && r.collider.gameObject.GetComponent<PathFollower>() != null)
        .Select(r => r.collider.gameObject.GetComponent<PathFollower>())
        .ToList();

      if (unitsForTrap.Count > 0) {
        GetComponent<AudioSource>().PlayOneShot(HitSfx);
        unitsForTrap.ForEach(f => {
          StartCoroutine(TrapCoroutine(f));
        });
      }
    }

    private IEnumerator TrapCoroutine(PathFollower follower) {
      var pathController = follower.PathController;
      follower.PathController.RemoveFollower(follower);

      // The order is raised by 100 for the flight and lowered by the same amount after it, which
      // restores the previous order.
      follower.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder += 100;
      var pos = follower.transform.position + new Vector3(Direction.x, Direction.y, 0) * Length;

      var tween = follower.transform.DOJump(pos, JumpPower, JumpsCount, Duration);

      while (tween.IsActive() && tween.IsPlaying()) {
        yield return null;
      }
      
      follower.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder -= 100;
      follower.transform.position = follower.PathController.Path.path.GetPointAtDistance(0);
      pathController.AddFollower(follower);
    }
  }
}
