using UnityEngine;
using UnityEngine.Events;

public class ControllerForFolderBehavior : StateMachineBehaviour
{
    /// <summary>
    /// Starts as an empty delegate, so Invoke works with no listener attached.
    /// </summary>
    public UnityAction OnAnimationFinished = () => { };

    // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateEnter(animator, stateInfo, layerIndex);
        Debug.Log("onstateenter");
    }

    // OnStateExit is called when a transition ends and the state machine finishes evaluating this state
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateExit(animator, stateInfo, layerIndex);

        // Fires on leaving any state except "Idle", so returning to Idle never reports a finish.
        if (!stateInfo.IsName("Idle"))
        {
            OnAnimationFinished.Invoke();
        }
    }
}
