using UnityEngine;
using DG.Tweening;

public class DestroyTutorial1 : StateMachineBehaviour
{
	void OnStateEnter()
	{
		// Deactivates rather than destroys the object, so SetActive(true) can show it again.
		GameManager.instance.tutorial1GO.SetActive(false);
	}
}
