/*
 * Deactivates the first tutorial object when its animator state is entered.
 */
using UnityEngine;
using DG.Tweening;

public class DestroyTutorial1 : StateMachineBehaviour
{
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		GameManager.instance.tutorial1GO.SetActive(false);
	}
}
