/*
 * Turns its object in twelve 30-degree steps, ten steps per second.
 */
using UnityEngine;

public class Indicator : MonoBehaviour {
	private Transform t;
	
	private void Awake() {
		t=transform;
	}
	
	private void LateUpdate() {
		t.localRotation=Quaternion.Euler(0f,0f,(int)(Time.time*10f)%12*30f);
	}
}
