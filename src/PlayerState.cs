using UnityEngine;

public class PlayerState : MonoBehaviour {


	// Use this for initialization
	void Start () {

		// Login runs once, when this component starts in the scene.
		User.Login ();
	}
}
