/*
 * Draws one speed between minSpeed and maxSpeed per behaviour instance in Awake, applies it to the
 * animator's speed float on every entry into the state, and sets transitionIndex to 1 on every
 * update.
 */
using UnityEngine;

public class StartRandomSetting : StateMachineBehaviour
{
    public float minSpeed = 0.9f;
    public float maxSpeed = 1.2f;
    private float speed;

    private void Awake()
    {
        speed = Random.Range(minSpeed, maxSpeed);
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetFloat("speed", speed);
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetInteger("transitionIndex", 1);
    }
}
