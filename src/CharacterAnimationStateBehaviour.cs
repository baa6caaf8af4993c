/*
 * Forwards each Animator state enter and exit on its layer to the CharacterAnimation on the
 * Animator's GameObject, which raises it as an event; that component must be present there.
 */
using UnityEngine;
using UnityEngine.Animations;

public class CharacterAnimationStateBehaviour : StateMachineBehaviour
{
	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, AnimatorControllerPlayable controller)
	{
		animator.GetComponent<CharacterAnimation>().SetExitState(stateInfo);
	}

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, AnimatorControllerPlayable controller)
	{
		animator.GetComponent<CharacterAnimation>().SetEnterState(stateInfo);
	}
}
