/*
 * Moves the object in a circle of radius r around its starting local position in the XY plane, at
 * speed/2 radians per second, with the phase offset by fluc.
 */
using UnityEngine;

public class TargetAround : MonoBehaviour {
	public float r=1;
	public float speed=1;
	public float fluc;
	Transform t;	
	Vector3 center;
	void Start () {
		t=transform;
		center=t.localPosition;
	}
	
	void LateUpdate () {
		float a=Time.time*speed/2+fluc;
		float y=r*Mathf.Sin(a);
		float x=r*Mathf.Cos(a);
		t.localPosition=center + new Vector3(y,x,0);
	}
}
