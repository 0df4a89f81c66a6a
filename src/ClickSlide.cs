/*
 * Slides an object along one local axis while the left mouse button is held over its own collider,
 * using the same layer-8 ray from the last camera. It eases back to its start once the button is
 * released. Each frame it covers 40% of the remaining distance, so the motion slows as it nears
 * either end.
 */
using UnityEngine;

public class ClickSlide : MonoBehaviour {
	Ray ray;
	RaycastHit hit = new RaycastHit();
	bool isOver;
	float pos;
	public float toPos = 0.4f;
	public bool isDone = true;
	float lastClick;
	public bool reverse;
	public Axis axis = Axis.X;

	void LateUpdate () {
		if(isDone){
			isOver = false;
			if(Input.GetMouseButton(0)){
				ray = Camera.allCameras[Camera.allCameras.Length-1].ScreenPointToRay (Input.mousePosition);
				if(Physics.Raycast(ray, out hit, 60, 1 << 8)){
					isOver = hit.collider.Equals(collider);
					if(isOver && Input.GetMouseButtonDown(0)){
						// Press time is stored so the release check below can ask for a hold
						// longer than 0.25 seconds.
						lastClick = Time.time;
					}
				}
			}
			if(Input.GetMouseButtonUp(0)){
				ray = Camera.allCameras[Camera.allCameras.Length-1].ScreenPointToRay (Input.mousePosition);
				if( Time.time > lastClick + .25f  
					&& Physics.Raycast(ray, out hit, 60, 1 << 8)
					&& hit.collider.Equals(collider)){
				}
			}
			if(isOver && pos < toPos){
				// With toPos 0.4, the first step is 0.16, then 0.096, and so on, and pos never
				// passes toPos.
				float s = (toPos-pos)*.4f;
				pos = Mathf.Min(toPos, pos+s);
				if(reverse) s*= -1;
				// Z moves opposite in sign to X and Y; reverse flips all three.
				transform.Translate(axis == Axis.X? s : 0, axis == Axis.Y? s : 0, axis == Axis.Z? -s : 0);
			}
			if(!isOver && pos > 0){
				float s = (pos)*.4f;
				pos = Mathf.Max(0, pos-s);
				if(reverse) s*= -1;
				transform.Translate(axis == Axis.X? -s : 0, axis == Axis.Y? -s : 0, axis == Axis.Z? s : 0);
			}
		}
	}

	/// <summary>
	/// Values start at 1; only the X, Y and Z comparisons above use them.
	/// </summary>
	public enum Axis {X=1,Y=2,Z=3};
}
