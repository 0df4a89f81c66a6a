/*
 * Gives a pressable 3D button a squeeze effect. While the left mouse button is held over its own
 * collider, it shrinks by 5% per frame to 0.1 below toScale, then springs back at 5% per frame
 * once released. It stays inactive while a PopupButton component is present, polling for that
 * every 0.2 seconds.
 */
using UnityEngine;

public class ClickAnimation : MonoBehaviour {
	[HideInInspector]public Vector3 actualScale;
	public bool resizeCollider = true;
	Vector3 colliderScale;
	BoxCollider collidr;
	Ray ray;
	RaycastHit hit = new RaycastHit();
	bool isOver;
	float scale = 1f;
	float toScale = 1f;
	bool isDone;
	float nextCheck;
	public string id = string.Empty;
	public string command;

	void Start () {
		collidr = transform.GetComponent<BoxCollider>();
		actualScale = transform.localScale;
		if (collidr != null) colliderScale = collidr.size;
	}

	void Update () {
		if(!isDone && Time.time > nextCheck){
			nextCheck =  Time.time + 0.2f;
			// Each poll also refreshes actualScale, so any resize made by a popup animation
			// becomes the new base.
			isDone = (GetComponent("PopupButton") == null);
			actualScale = transform.localScale;
		}
		if(isDone){
			isOver = false;
			if(Input.GetMouseButton(0)){
				ray = Camera.allCameras[Camera.allCameras.Length-1].ScreenPointToRay (Input.mousePosition);
				// The ray comes from the last camera in the list, is limited to 60 units and hits
				// only layer 8.
				if(Physics.Raycast(ray, out hit, 60, 1 << 8)){
					isOver = hit.collider.Equals(collider);
				}
			}
			if(isOver && scale > toScale - 0.1f){
				scale = Mathf.Max(toScale-0.1f, scale*0.95f);
				transform.localScale = actualScale*scale;
				// The collider grows by the inverse of the scale, keeping its world size; at scale
				// 0.9 it is about 1.11 times its stored size, so the pointer stays over it.
				if(collidr != null && scale > 0 && resizeCollider) collidr.size = colliderScale/scale;
			}
			if(!isOver && scale < toScale){
				scale = Mathf.Min(toScale, scale*1.05f);
				if(scale > toScale) scale = toScale;
				transform.localScale = actualScale*scale;
				if(collidr != null && scale > 0 && resizeCollider) collidr.size = colliderScale/scale;
			}
			if(!isOver && scale > toScale){
				scale = Mathf.Max(toScale, scale*0.95f);
				if(scale < toScale) scale = toScale;
				transform.localScale = actualScale*scale;
				if(collidr != null && scale > 0 && resizeCollider) collidr.size = colliderScale/scale;
			}
		}
	}
}
