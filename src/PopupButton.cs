/*
 * After popupDelay, grows the object from zero through the scales table, eight steps per second,
 * giving an overshooting bounce. It then sets the original scale and removes this component.
 */
using UnityEngine;

public class PopupButton : MonoBehaviour {
	public Texture2D texture;
	public float popupDelay;
	private float timeStart;
	private Vector3 originalScale;
	private float [] scales = new float[7] {0f, 1.5f, 0.75f, 1.125f, 0.94f, 1.03f, 1f};
	
	private void Start() {
		if (texture!=null) renderer.material.mainTexture=texture;
		originalScale=transform.localScale;
		transform.localScale=Vector3.zero; timeStart=Time.time;
	}
	
	private void FixedUpdate() {
		// For example, 0.3 s after the delay idx is 2 and t is 0.4, so the scale is 0.75+0.375*0.4
		// = 0.9.
		int idx=(int)((Time.time-timeStart-popupDelay)*8f);
		if (Time.time>(timeStart+popupDelay) && idx<(scales.Length-1)) {
			float t=((Time.time-timeStart-popupDelay)*8f)%1;
			transform.localScale=originalScale*(scales[idx]+(scales[idx+1]-scales[idx])*t);
		}
		if (idx>=scales.Length-1) { transform.localScale=originalScale*scales[6]; Destroy(this);}
	}
}
