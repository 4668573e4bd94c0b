/*
 * Character that moves along a vertex path under a PathController and mirrors its motion into
 * animator parameters. The Speed and Direction setters push values to the animator unless
 * NotAnimated is set, and Direction can also rotate the transform. Start fetches the Animator if
 * needed, applies InitialSpeed and registers with the controller. MovePause sets speed to zero for
 * a while, and the controller does not move a follower at zero speed.
 */
using PathCreation;
using UnityEngine;
using UnityEngine.Serialization;

namespace _Project._Scripts.Gameplay.Path
{
    public class PathFollower : VertexPathMoover, IMovingCharacterInteractions
    {
        /// <summary>
        /// Hashed once, so the setters avoid string lookups.
        /// </summary>
        public static readonly int SpeedParam = Animator.StringToHash("Speed");
        public static readonly int DirectionXParam = Animator.StringToHash("DirectionX");
        public static readonly int DirectionYParam = Animator.StringToHash("DirectionY");

        /// <summary>
        /// Serialized values saved under the name Speed load into this field.
        /// </summary>
        [FormerlySerializedAs("Speed")] public float InitialSpeed = 1f;

        public PathController PathController;
        /// <summary>
        /// Minimum gap that PathController keeps to the follower or obstacle ahead before it stops
        /// moving this one.
        /// </summary>
        public float ObstacleSearchRadius = 1f;
        public Animator Animator;
        public bool IsBlockingPath;

        public bool NotAnimated;
        public bool RotateInPathDirection;

        public Vector2 Direction
        {
            get => _direction;
            set
            {
                _direction = value;
                if (RotateInPathDirection)
                {
                    // Subtracting 90 degrees turns the transform's up axis toward the direction. A
                    // direction of (1, 0) gives -90, so up points right.
                    float angle = Mathf.Atan2(_direction.y, _direction.x) * Mathf.Rad2Deg - 90f;
                    transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
                }

                if (!NotAnimated)
                {
                    Animator.SetFloat(DirectionXParam, _direction.x);
                    Animator.SetFloat(DirectionYParam, _direction.y);
                }
            }
        }

        public float Speed
        {
            get => _speed;
            set
            {
                _speed = value;
                if (!NotAnimated)
                {
                    Animator.SetFloat(SpeedParam, Speed);
                }
            }
        }

        public EndOfPathInstruction EndOfPathInstruction { get; }

        private Vector2 _direction;
        private float _speed;
        private float _distanceTravelled;
        private Coroutine _movePauseCoroutine;

        /// <summary>
        /// A new pause cancels a running one, so the latest call sets the end. Speed then returns
        /// to InitialSpeed, not to the speed before the pause.
        /// </summary>
        public void MovePause(float pause)
        {
            if (_movePauseCoroutine != null)
            {
                StopCoroutine(_movePauseCoroutine);
            }

            _movePauseCoroutine = StartCoroutine(MovePauseCoroutine(pause));
        }

        private System.Collections.IEnumerator MovePauseCoroutine(float pause)
        {
            Speed = 0;
            yield return new WaitForSeconds(pause);
            Speed = InitialSpeed;
        }

        private void Start()
        {
            if (!NotAnimated && Animator == null)
            {
                Animator = GetComponent<Animator>();
            }

            Speed = InitialSpeed;
            // Without a controller set here, the follower stays unregistered until something calls
            // AddFollower.
            if (PathController != null)
            {
                PathController.AddFollower(this);
            }
        }
    }
}
