/*
 * Moves the goalkeeper's transform by hand in LateUpdate while catch and dive states play. The
 * moves depend on the state hash, compared against PlayerHashIds. Execute clears every action
 * bool, fast-forwards the current state and sets the requested one. LateUpdate then drifts the
 * keeper toward the ball's side, raises or lowers it, and drops it back to y=0. The shadow follows
 * the hip each frame.
 */
using UnityEngine;

public class Keeper : MonoBehaviour {
	public Transform ball;
	public Transform leftHand;
	public Transform rightHand;
	
	private Transform keeper;
	private PlayerHashIds hashIds;
	private Animator playerAnimator;
	private Animator keeperAnimator;
	private Transform playerHip;
	private Renderer playerRenderer;
	private Transform pShadow;
	private float jumpAgg=0f;
	private Vector3 catchTarget=Vector3.zero;


	
	private void Awake() 
	{
		keeper=transform;
        hashIds=GetComponent<PlayerHashIds>();
        keeperAnimator = keeper.GetComponent<Animator>();
		playerHip=transform.GetChild(0);
		pShadow=transform.FindChild("Shadow");
		playerRenderer=transform.GetChild(1).GetComponent<Renderer>();
	}
	
	private void LateUpdate() 
    {
		int state=keeperAnimator.GetCurrentAnimatorStateInfo(0).nameHash;
		float pAnimTime = keeperAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime;
		float nTime = pAnimTime % 1f;
		Vector3 cPos=keeper.position;
		// Recomputed every frame: +0.03 when the ball is to the right and -0.03 when it is to the
		// left, which is about 3 units per second sideways once multiplied by deltaTime*100.
		jumpAgg=Mathf.Sign(ball.position.x-cPos.x)*0.03f;
		// Side dives move only during the first 18% of the clip. The rise is 0.03*15 =
		// 0.45*catchTarget.y units per second.
		if (state==hashIds.catchleft && pAnimTime<0.18f) {
			keeper.position=new Vector3(cPos.x+jumpAgg*Time.deltaTime*100f, 
			                                cPos.y+Mathf.Abs(jumpAgg)*Time.deltaTime*15f*catchTarget.y, cPos.z);
		} else if (state==hashIds.catchright && pAnimTime<0.18f) {
			keeper.position=new Vector3(cPos.x+jumpAgg*Time.deltaTime*100f, 
			                                cPos.y+Mathf.Abs(jumpAgg)*Time.deltaTime*15f*catchTarget.y, cPos.z);
		} else if (state==hashIds.catchhigh && pAnimTime<0.4f) {
			keeper.position=new Vector3(cPos.x+(jumpAgg+0.005f)*Time.deltaTime*100f,
			                                Mathf.Max(0f, cPos.y+(pAnimTime<0.4f ? (pAnimTime<0.2f ? 0.02f : -0.02f): 0f)*Time.deltaTime*100f), cPos.z);
		} else if (state==hashIds.catchit && pAnimTime<0.5f) {
			keeper.position=new Vector3(cPos.x+(jumpAgg+0.005f)*Time.deltaTime*100f,
			                                cPos.y, cPos.z);
		} else {
			// Outside the active dive windows the keeper falls at 12 units per second and snaps to
			// y=0.
			cPos=keeper.position;
			if (cPos.y>0f) keeper.position=new Vector3(cPos.x, Mathf.Max(0f, cPos.y-0.12f*Time.deltaTime*100f), cPos.z);
			else keeper.position=new Vector3(cPos.x, 0f, cPos.z);
		}
		// Steps back at 0.5 units per second during the first half of the clip, then clears
		// "direct" so the state is not re-entered.
		if (state==hashIds.direct) {
			if (pAnimTime<0.5f) keeper.position+=Vector3.back*0.005f*Time.deltaTime*100f;
			else keeperAnimator.SetBool("direct", false);
		}
		pShadow.position=new Vector3(playerHip.position.x, 0.01f, playerHip.position.z-0.1f);
	}
	
	public void Execute(string action, float far, Vector3 target) {
		int state=keeperAnimator.GetCurrentAnimatorStateInfo(0).nameHash;
		float pAnimTime = keeperAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime;
		float aLength = keeperAnimator.GetCurrentAnimatorStateInfo(0).length;
		float nTime = pAnimTime % 1f;
		keeperAnimator.SetBool("catchleft", false);
		keeperAnimator.SetBool("catchright", false);
		keeperAnimator.SetBool("catch", false);
		keeperAnimator.SetBool("catchhigh", false);
		keeperAnimator.SetBool("direct", false);

		// Advances the animator to normalized time 1.99 of the current state before the new bool
		// is set. For example, at nTime 0.25 with a 1 s clip it advances 1.74 s.
		keeperAnimator.Update((1.99f-nTime)*aLength);
		keeperAnimator.SetBool(action, true);
		jumpAgg=far;
		catchTarget=target;
	}	
	
	public void KeepBall() {
		int state=keeperAnimator.GetCurrentAnimatorStateInfo(0).nameHash;
		// Only acts from idle, so a dive already in progress is not replaced by a catch.
		if (state == hashIds.keeperidle) Execute("catch", 0f, Vector3.zero);
	}
	
}
