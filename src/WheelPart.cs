/*
 * Attaches an integer hintValue to a scene object; Start and Update do nothing.
 */
using UnityEngine;

public class WheelPart : MonoBehaviour {

    public int hintValue;

    void Start () {
	}
	
	void Update () {
	}
}
