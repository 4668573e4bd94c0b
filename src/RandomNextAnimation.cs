/*
 * On entering a state, picks a weighted random index from probabilities and writes it, plus one,
 * to the animator's transitionIndex integer; the weights need not sum to 1.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomNextAnimation : StateMachineBehaviour
{
    public List<float> probabilities = new List<float>();
    private float[] probabilitiesSum;
    private int count;

    private void Awake()
    {
        count = probabilities.Count;

        if (count <= 0)
            return;

        probabilitiesSum = new float[count];
        probabilitiesSum[0] = probabilities[0];

        // Running sums: weights [1, 3] give [1, 4], so a draw of 2.5 first falls below 4 and
        // selects index 1, sent as 2.
        for (int i = 1; i < count; i++)
            probabilitiesSum[i] = probabilitiesSum[i - 1] + probabilities[i];
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        OnState(animator);
    }

    private void OnState(Animator animator)
    {
        // With no weights, transitionIndex is left unchanged.
        if (count <= 0)
            return;

        var random = Random.Range(0.0f, probabilitiesSum[count - 1]);
        var index = 0;

        for (int i = 0; i < count; i++)
        {
            if (random < probabilitiesSum[i])
            {
                index = i;
                break;
            }
        }

        animator.SetInteger("transitionIndex", index + 1);
    }
}
