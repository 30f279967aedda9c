/*
 * On Awake, replays the Animator's current base-layer state from a random normalized time between
 * 0 and 1.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class AnimatorRandomStartFrame : MonoBehaviour
{
    void Awake()
    {
        Animator animator = GetComponent<Animator>();
        AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
        animator.Play(stateInfo.fullPathHash, -1, Random.value);
    }
}
