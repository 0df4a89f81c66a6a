/*
 * Pulses each child along local Z and in scale between 1 and 3 once per second, with each index
 * shifted in phase by a/1.5, while its texture scrolls sideways twice per second. Only the
 * children present at Awake are animated.
 */
using UnityEngine;

public class Sinusial : MonoBehaviour {
	Transform[] t;
	Material[] m;
	
	void Awake () {
	    t=new Transform[transform.childCount];
		m=new Material[transform.childCount];
		for(int a=0;a<t.Length;a++)t[a]=transform.GetChild(a);
		for(int a=0;a<m.Length;a++)m[a]=transform.GetChild(a).renderer.material;
	}
	
	void Update () {
		for(int a=0;a<t.Length;a++){
			float v=2+1*Mathf.Sin(Time.time*2*Mathf.PI+a/1.5f);
			t[a].localPosition=new Vector3(0,0,v);
			t[a].localScale=Vector3.one*v;
			m[a].mainTextureOffset=new Vector2(Time.time * 2 % 1,0);
		}
	}
}
