/*
 * Runs one opposing player in its Animator, using hashes from PlayerHashIds. ReTarget sets a
 * normal approach, where intendedAction 0, 1 or 2 is shown on a speech balloon and started within
 * 4.2 units of the origin. Barage instead sends the player to a point (action 3), where it waits
 * facing the camera (action 4). HoldResume pauses and resumes play, turning a waiting player into
 * a tackling blocker. Each frame also places the shadow under the hip, shows or hides the balloon
 * and turns it to the camera, and hands the object to the Game queue once it is behind the camera.
 */
using UnityEngine;

public class Competitor : MonoBehaviour {
	Transform competitor;
	PlayerHashIds hashIds;
	Animator playerAnimator;
	Animator competitorAnimator;
	bool competitorInAction = false;
	Transform playerHip;
	Renderer playerRenderer;
	bool paused = false;
	public Renderer balloon;
	Transform balloonT;
	Transform camT;
	Transform pShadow;
	Renderer shadowRenderer;
	public Vector3 target;
	bool bShown = false;
	public int intendedAction;
	Game game;

	void Awake() {
		balloonT = balloon.transform;
		competitor = GetComponent<Transform>();
		hashIds = GetComponent<PlayerHashIds>();
		competitorAnimator = competitor.GetComponent<Animator>();
		playerHip = transform.GetChild(0);
		pShadow = transform.FindChild("Shadow");
		shadowRenderer = pShadow.renderer;
		playerRenderer = transform.GetChild(1).GetComponent<Renderer>();
		camT = GameObject.Find("Main Camera").transform;
		game = camT.GetComponent<Game>();
	}

	public void ReTarget () {
		bShown = true;
		balloon.enabled = bShown;
		competitorInAction = false;
		paused = false;
		// The integer Random.Range excludes 3, so only actions 0, 1 and 2 are picked here.
		intendedAction = Random.Range(0, 3); //0 tackle, 1 kick
		switch(intendedAction){
		case 0:
			balloon.material.mainTextureOffset = new Vector2(0.5f, 0.5f);
			break;
		case 1:
			balloon.material.mainTextureOffset = new Vector2(0, 0.5f);
			break;
		case 2:
			balloon.material.mainTextureOffset = new Vector2(0, 0);
			break;
		}
		float dist = Game.distance;
		// Past distance 50, the balloon may switch to a fourth image with chance 1 / (int)max(1,
		// 10 - dist/20): 1 in 7 at 60, 1 in 5 at 100, and always from 180 on.
		if(dist > 50){
			if(Random.Range(0,(int)Mathf.Max(1f,10f-dist/20f)) == 0){
				balloon.material.mainTextureOffset = new Vector2(0.5f, 0);
			}
		}
	}

	void LateUpdate () {
		int state = competitorAnimator.GetCurrentAnimatorStateInfo(0).nameHash;
		float normalizedTime = competitorAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime;
		float length = competitorAnimator.GetCurrentAnimatorStateInfo(0).length;
		float actualTime = normalizedTime % 1;
		if(state == hashIds.rungo){
			if(competitor.position.z > 0) competitor.LookAt(target);
		}
		if(intendedAction == 3 && state == hashIds.run){
			competitor.LookAt(target);
			// A barrage run moves 0.03 * 100 = 3 units per second toward the target.
			competitor.Translate(Vector3.forward * 0.03f * Time.deltaTime*100, Space.Self);
		}
		if(intendedAction == 3){
			if((competitor.position - target).magnitude < 0.05f) {
				intendedAction = 4;
				paused = true;
				// On arrival, the animator is pushed forward by (1.6 - cycle fraction) * clip
				// length and set to wait.
				competitorAnimator.Update((1.6f - actualTime) * length);
				competitorAnimator.SetBool("wait", true);
			}
		}
		if(intendedAction == 4){
			competitor.LookAt(new Vector3(camT.position.x, 0, camT.position.z));
		}
		// The intended action starts once per approach; competitorInAction blocks any repeat.
		if((competitor.position-Vector3.zero).magnitude < 4.2f && competitorInAction == false && state == hashIds.rungo){
			switch(intendedAction){
			case 0:
				competitorAnimator.SetBool("tackle", true);
				competitorInAction = true;
				break;
			case 1:
				competitorAnimator.SetBool("kick", true);
				competitorInAction = true;
				break;
			case 2:
				competitorInAction = true;
				break;
			}
		}
		if(!competitorInAction && state != hashIds.rungo && state != hashIds.trip && !paused){
			// Outside the approach, trip and pause, the animator is pushed forward by (1.98 -
			// fraction) * length; at fraction 0.5 and length 2 that is 2.96 seconds.
			competitorAnimator.Update((1.98f - actualTime) * length);
		}
		if(competitorInAction){
			if(state == hashIds.kick || (state == hashIds.tackle && actualTime>0.3f)){
				// During a kick, or a tackle past 30% of its cycle, the player closes on the
				// target at 0.015 * 200 = 3 units per second.
				if(actualTime >= 0 && state != hashIds.run) competitor.position += (target-competitor.position).normalized*0.015f * Time.deltaTime*200;
			}
		}
		if(competitor.position.z < camT.position.z){
			// Called on every frame while the player stays behind the camera.
			game.PutCompInQueue(gameObject);
			
		}
		pShadow.position = new Vector3(playerHip.position.x, 0.01f, playerHip.position.z);
		// The shadow is drawn only within 25 units of the camera.
		shadowRenderer.enabled = (playerHip.position-camT.position).magnitude < 25;
		// Visibility changes only when the condition flips: an approach action, z between 5 and
		// 20, and not paused.
		if(bShown != (intendedAction < 3f && competitor.position.z > 5f && competitor.position.z < 20f && paused == false)){
			bShown = !bShown;
			balloon.enabled = bShown;
		}
		balloonT.rotation = Quaternion.LookRotation (camT.position - balloonT.position);
	}

	public void Barage(Vector3 aim){
		intendedAction = 3;
		target = aim;
		competitorAnimator.SetBool("idle", false);
		competitorAnimator.SetBool("wait", false);
		competitorAnimator.SetBool("tactic", false);
		competitorAnimator.SetBool("kick", false);
		competitorAnimator.SetBool("trip", false);
		competitorAnimator.SetBool("tackle", false);
		competitorAnimator.SetBool("runcont", true);
		bShown = false;
		balloon.enabled = false;
		// Setting this stops both the approach trigger and the animation skip in LateUpdate from
		// acting during the run.
		competitorInAction = true;
	}

	public void HoldResume(bool hold, int cnt){
		// Animator changes happen only when the pause state actually changes; paused itself is
		// always updated below.
		if(hold != paused)
		{
			if(hold == false){
				float normalizedTime = competitorAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime;
				float length = competitorAnimator.GetCurrentAnimatorStateInfo(0).length;
				float actualTime = normalizedTime % 1;
				competitorAnimator.SetBool("idle", hold);
				competitorAnimator.SetBool("runcont", hold);
				competitorAnimator.SetBool("tactic", hold);
				competitorAnimator.SetBool("wait", hold);
				competitorAnimator.SetBool("blockleft", false);
				competitorAnimator.SetBool("blockright", false);
				if(intendedAction == 4){
					// A small random extra skip keeps released blockers out of step, and with 95%
					// chance each one blocks toward its own side of x = 0.
					competitorAnimator.Update((1.98f - actualTime - Random.Range(0.01f, .1f)) * length);
					if(competitor.position.x <= 0){
						if(Random.Range(0f, 10f) < 9.5f) competitorAnimator.SetBool("blockleft", true);
					} else {
						if(Random.Range(0f, 10f) < 9.5f) competitorAnimator.SetBool("blockright", true);
					}
					// The new target sits on z = 0 at the player's own x, and action 0 then makes
					// it tackle straight forward.
					target = new Vector3(competitor.position.x, 0, 0);
					intendedAction = 0; // rough tackle
				} else {
					competitorAnimator.Update((1.98f - actualTime) * length);
				}
			} else{
				if(competitor.position.z > 10){
					// Only players beyond z = 10 take an idle pose, chosen by (cnt + whole
					// seconds) mod 3 so different players tend to pick different poses.
					switch((cnt+(int)Time.time)%3){
					case 0:
						competitorAnimator.SetBool("idle", hold);
						break;
					case 1:
						competitorAnimator.SetBool("wait", hold);
						break;
					case 2:
						competitorAnimator.SetBool("tactic", hold);
						break;
					}
				}
			}
		}
		paused = hold;
	}

}
