/*
 * Spins the object about its local Z axis at 160 degrees per second of game time.
 */
using UnityEngine;

public class Target : MonoBehaviour {
	private Transform t;
	void Awake(){
		t=transform;
	}
	void LateUpdate () {
		t.localRotation=Quaternion.Euler(0,0,Time.time * 160);
	}
}
