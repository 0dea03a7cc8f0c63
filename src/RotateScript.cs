/*
 * Spins the attached object one degree about its local z axis each frame.
 */
using UnityEngine;

public class RotateScript : MonoBehaviour {

    Vector3 rotVec = new Vector3(0, 0, 1);

	void Start () {
	
	}

    void Update () {
        transform.Rotate(rotVec);
	}
}
