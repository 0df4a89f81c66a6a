/*
 * Drives one kicked ball: each frame it applies sideways spin force, removes itself when it stalls
 * near the kick spot or leaves the field, and casts rays ahead to predict where it will cross the
 * goal so the Game can send the keeper there. Collision and trigger callbacks report bar, stadium,
 * keeper, save, goal, near-miss and target hits to the same Game object. keeperTriggered is the
 * shared latch: once set, no more predictions are made and the trail stays as last set. The
 * component removes itself after three seconds, and OnDestroy always reports the ball as finished.
 */
using UnityEngine;

public class Ball : MonoBehaviour {
	public float forceSpining;
	public float initialSpining;
	Rigidbody rigid;
	float timeStarted;
	Game game;
	Transform t;
	ParticleEmitter emitter;
	public Transform tGoal;
	RaycastHit hit = new RaycastHit();

	bool keeperTriggered;
	float nextRay;

	TrailRenderer tr;

	void Awake() {
		t = transform;
		tr = GetComponent<TrailRenderer>();
		rigid = rigidbody;
		timeStarted = Time.time;
		// Removing only this component ends prediction and fires OnDestroy, while the Rigidbody
		// lives two seconds longer so the ball keeps moving physically.
		Destroy(this, 3);
		Destroy(rigid, 5);
		game = GameObject.Find("Main Camera").GetComponent<Game>();
		tr.enabled = true;
	}

	void LateUpdate() {
		if (forceSpining != 0) {
			// Spin pushes only along x and is scaled by deltaTime*100, so the curve per second
			// does not depend on frame rate.
			rigid.AddForce(forceSpining * Time.deltaTime * 100, 0, 0);
		}
		else if(t.position.z < 2) {
			// A ball that never got going (still within z < 2 and slower than 1) is ended early
			// instead of waiting for the timer.
			if (rigid.velocity.magnitude < 1) Destroy(this);
		}
		if(t.position.y < -2 || t.position.z > tGoal.position.z + 2) Destroy(this);

		if (Time.time > nextRay && !keeperTriggered) {
			// Look-ahead grows with forward speed: at velocity.z 15, ahead is 5, so the flat cast
			// starts once z passes goal.z - 5.5.
			float ahead = Mathf.Max(0, rigidbody.velocity.z / 3f);
			nextRay += 0.01f;
			if (t.position.z > tGoal.position.z - 0.5f - ahead) {
				Vector3 dir = new Vector3(rigid.velocity.x, 0f, rigid.velocity.z);
				// First guess: a horizontal cast along the ball's ground direction; hitting the
				// KeepCheck plane gives a keeper target at height 0.5, relative to the goal.
				if (Physics.Raycast(t.position, dir, out hit, 10) && hit.collider.CompareTag("KeepCheck")) {
					Vector3 hit2d = new Vector3(hit.point.x, .5f, hit.point.z);
					game.TriggerKeeper(hit2d - tGoal.position);
					keeperTriggered = true;
				}
			}
			if (!keeperTriggered) {
				// Fallback guess from farther out: follow the velocity with a downward bias and
				// allow one bounce off whatever is hit first.
				if (t.position.z > tGoal.position.z - 2.5f - ahead) {
					Vector3 origin = t.position;
					Vector3 dir = rigid.velocity + 1 * Vector3.down;
					for (int i = 0; i < 2; i++) {
						if (Physics.Raycast(origin, dir, out hit, 10)) {
							if (hit.collider.CompareTag("KeepCheck")) {
								// The hit point is lowered by 2 * distance-to-goal / forward speed
								// and shifted by total spin / 3; for example, 4 units at speed 20
								// lowers it by 0.4.
								Vector3 hit2d = hit.point + Vector3.down*2f*Mathf.Abs(tGoal.position.z - t.position.z) / Mathf.Max(0.001f, Mathf.Abs(rigid.velocity.z)) + Vector3.right * (initialSpining + forceSpining) / 3f;
								hit2d = new Vector3(hit2d.x, Mathf.Max(0, hit2d.y), hit2d.z);
								game.TriggerKeeper(hit2d - tGoal.position);
								keeperTriggered = true;
								break;
							}
							origin = hit.point;
							// After a bounce, the ray continues from the contact point along the
							// reflected direction, pulled further down by 2.
							dir = Vector3.Reflect(dir, hit.normal) + Vector3.down*2f;
						}
					}
				}
			}
		}

		// The trail shows only while the ball moves faster than 0.4, and is frozen once an outcome
		// is latched.
		if(!keeperTriggered) tr.enabled = rigid.velocity.magnitude > .4f;
	}

	void OnCollisionEnter(Collision col) {
		// Every contact counts as a hit, even when a tag below also applies.
		game.BallHit();
		if (col.gameObject.CompareTag("Bar") || col.gameObject.CompareTag("Stadium")) game.VeryClose();
		if (col.gameObject.CompareTag("Keeper")) {
			game.VeryClose();
			keeperTriggered = true;
			tr.enabled = false;
		}
	}

	void OnTriggerEnter(Collider col) {
		if (col.gameObject.CompareTag("KeepHand")) {
			game.BallKept();
			keeperTriggered = true;
			tr.enabled = false;
		}
		if (col.gameObject.CompareTag("Goal")) {
			game.Goal();
			keeperTriggered = true;
			tr.enabled = false;
		}
		if (col.gameObject.CompareTag("Close")){
			game.VeryClose();
			keeperTriggered = true;
		}
		if (col.gameObject.CompareTag("HitTarget") && col.transform.parent != null){
			// The target's parent is detached from its holder and removed after one second; if it
			// holds a "Can" child, it gets a Rigidbody and flies off with half the ball's velocity
			// and a fixed spin.
			col.transform.parent.parent = null;
			Destroy(col.transform.parent.gameObject, 1);
			if (col.transform.parent.FindChild("Can") != null){
				Rigidbody canR = col.transform.parent.FindChild("Can").parent.gameObject.AddComponent<Rigidbody>();
				canR.velocity = rigid.velocity * 0.5f;
				canR.angularVelocity = new Vector3(8,2,3);
			}
			Transform t = col.transform;
			// The texture offset switches the hit piece's look before it is detached and removed
			// after two seconds.
			t.renderer.material.mainTextureOffset = new Vector2(0.15f, 0);
			t.parent.collider.enabled = false;
			t.parent = null;
			Destroy(t.gameObject, 2);
			game.TargetHit();
		}
	}

	void OnTriggerStay (Collider col) {
		Vector3 dir;
		if (col.gameObject.CompareTag("Target")) {
			dir = col.transform.position - t.position;
			// Attraction applies only while the target is ahead (dir.z >= 0); force is 50 / max(1,
			// distance), so at distance 5 it is 10.
			if(dir.z >= 0) rigid.AddForce(50/Mathf.Max(1,dir.magnitude)*dir.normalized);
		}
	}

	void OnDestroy () {
		// Also reached after a goal or save, because the timer in Awake removes the component
		// either way.
		game.Missed();
		tr.enabled = false;
	}
}
