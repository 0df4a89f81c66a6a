/*
 * Animates a popup that spins toward 1800 degrees with easing, rises, and grows with its angle,
 * then destroys itself after three seconds.
 */
using UnityEngine;

public class ScoreUp : MonoBehaviour {
	private float angle=0;
	public float scale=1;
	void Awake () {
		Destroy(gameObject,3);
	}
	void LateUpdate(){
		float acc=(1800f-angle) * 0.02f;
		angle+=acc * Time.deltaTime * 150;		
		transform.localRotation=Quaternion.Euler(0,angle,0);
		transform.Translate(0,0.01f*Time.deltaTime*150,0);
		transform.localScale=new Vector3(scale,scale/4.0f,scale) * angle / 1800f;		
	}
}
