/*
 * Applies the inspector values x and y as the material's main texture offset once, on Awake.
 */
using UnityEngine;

public class SetTexOffset : MonoBehaviour {
	public float x,y;
	void Awake(){
		renderer.material.mainTextureOffset=new Vector2(x,y);
	}
}
