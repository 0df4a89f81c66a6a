/*
 * Passes this object's trigger contacts to the Game component on "Main Camera", along with the
 * other object's tag and the object itself.
 */
using UnityEngine;

public class Player : MonoBehaviour {
	private Game game;
	
	private void Awake() {
		game=GameObject.Find("Main Camera").GetComponent<Game>();
	}
	
	private void OnTriggerEnter(Collider col) {
		GameObject other=col.gameObject;
		if (!other.transform.CompareTag(null)) game.Collided(other.tag, other);
	}
}
