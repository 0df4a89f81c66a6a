/*
 * Places the object at a random point inside x -2.5 to 2.8 and y 0.9 to 1.8, with a random
 * diagonal direction. It then moves 0.6 units per second on each axis and turns back at the box
 * edges.
 */
using UnityEngine;

public class TargetGoal : MonoBehaviour {
	private Transform t;
	private float dx=0.003f,dy=0.003f;
	void Awake () {
		t=transform;
		dx*=Random.Range(0,10)<5?1:-1;
		dy*=Random.Range(0,10)<5?1:-1;
		t.position=new Vector3(Random.Range(-2.5f,2.8f),Random.Range(0.9f,1.8f),t.position.z);
	}
	
	void LateUpdate () {
		t.position+=Vector3.right*dx*Time.deltaTime*200+Vector3.up*dy*Time.deltaTime*200;
		if(t.position.x<-2.5f)dx=0.003f;
		if(t.position.x>2.8f)dx=-0.003f;
		if(t.position.y<0.9f)dy=0.003f;
		if(t.position.y>1.8f)dy=-0.003f;
	}
}
