/*
 * Scrolls the material texture diagonally over time, at different speeds on each axis.
 */
using UnityEngine;

public class Electricity : MonoBehaviour {
	Material mat;

	void Awake () {
		mat = renderer.material;
	}

	void Update () {
		mat.mainTextureOffset = new Vector2(Time.time*1.021f, Time.time*0.372f);
	}
}
