using UnityEngine;

public class MecanimPlayRandomAnim : StateMachineBehaviour {
    public int _maxAnimations;
    public string _animationParameter;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        // Randomly set the animator to play a random animation at the beginning of the idle
        animator.SetInteger(_animationParameter, Random.Range(0, _maxAnimations));
    }

    public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
    {
        // Also picks when the sub-state machine is entered, so that entry path gets a fresh index
        // too.
        animator.SetInteger(_animationParameter, Random.Range(0, _maxAnimations));
    }
}
