/*
 * Base for triggers placed along a path. Init stores the controller's vertex path and the distance
 * along it closest to this object. TryApplyToFollower runs the subclass's ApplyToFollower only
 * when CheckIfApplicable agrees, which it does by default.
 */
using PathCreation;
using UnityEngine;

namespace _Project._Scripts.Gameplay.Path {
  public abstract class AbstractPathEvent : MonoBehaviour {
    protected VertexPath Path;
    protected PathController PathController;

    public float Distance { get; private set; }

    public void TryApplyToFollower(PathFollower follower) {
      if (CheckIfApplicable(follower)) {
        ApplyToFollower(follower);
      }
    }

    public abstract void ApplyToFollower(PathFollower follower);

    public virtual bool CheckIfApplicable(PathFollower follower) => true;

    public void Init(PathController pathController) {
      PathController = pathController;
      Path = pathController.Path.path;
      Distance = Path.GetClosestDistanceAlongPath(transform.position);

      if (Path == null) {
        this.enabled = false;
      }
    }

    /// <summary>
    /// Draws a blue sphere at the point of the parent PathCreator's path nearest this object, so
    /// its placement shows without Init having run.
    /// </summary>
    private void OnDrawGizmos() {
      var pathCreator = GetComponentInParent<PathCreator>();
      if (!pathCreator) return;
      var closestPoint = pathCreator.path.GetClosestPointOnPath(transform.position);
      Gizmos.color = Color.blue;
      Gizmos.DrawSphere(closestPoint, 0.2f);
    }
  }
}
