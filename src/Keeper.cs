using UnityEngine;

public class Keeper : MonoBehaviour {
	public Transform ball;
	public Transform leftHand;
	public Transform rightHand;
	
	private Transform competitor;
	private PlayerHashIds hashIds;
	private Animator playerAnimator;
	private Animator competitorAnimator;
	private Transform playerHip;
	private Renderer playerRenderer;
	private Transform pShadow;
	private float jumpAgg=0f;
	private Vector3 catchTarget=Vector3.zero;


	
	private void Awake() 
	{
		competitor=transform;
        hashIds=GetComponent<PlayerHashIds>();
        competitorAnimator = competitor.GetComponent<Animator>();
		playerHip=transform.GetChild(0);
		pShadow=transform.FindChild("Shadow");
		playerRenderer=transform.GetChild(1).GetComponent<Renderer>();
	}
	
	private void LateUpdate() 
    {
		int hashco=competitorAnimator.GetCurrentAnimatorStateInfo(0).nameHash;
		float pAnimTime = competitorAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime;
		float nTime = pAnimTime % 1f;
		Vector3 cPos=competitor.position;
		jumpAgg=Mathf.Sign(ball.position.x-cPos.x)*0.03f;
		if (hashco==hashIds.catchleft && pAnimTime<0.18f) {
			competitor.position=new Vector3(cPos.x+jumpAgg*Time.deltaTime*100f, 
			                                cPos.y+Mathf.Abs(jumpAgg)*Time.deltaTime*15f*catchTarget.y, cPos.z);
		} else if (hashco==hashIds.catchright && pAnimTime<0.18f) {
			competitor.position=new Vector3(cPos.x+jumpAgg*Time.deltaTime*100f, 
			                                cPos.y+Mathf.Abs(jumpAgg)*Time.deltaTime*15f*catchTarget.y, cPos.z);
		} else if (hashco==hashIds.catchhigh && pAnimTime<0.4f) {
			competitor.position=new Vector3(cPos.x+(jumpAgg+0.005f)*Time.deltaTime*100f,
			                                Mathf.Max(0f, cPos.y+(pAnimTime<0.4f ? (pAnimTime<0.2f ? 0.02f : -0.02f): 0f)*Time.deltaTime*100f), cPos.z);
		} else if (hashco==hashIds.catchit && pAnimTime<0.5f) {
			competitor.position=new Vector3(cPos.x+(jumpAgg+0.005f)*Time.deltaTime*100f,
			                                cPos.y, cPos.z);
		} else {
			cPos=competitor.position;
			if (cPos.y>0f) competitor.position=new Vector3(cPos.x, Mathf.Max(0f, cPos.y-0.12f*Time.deltaTime*100f), cPos.z);
			else competitor.position=new Vector3(cPos.x, 0f, cPos.z);
		}
		if (hashco==hashIds.direct) {
			if (pAnimTime<0.5f) competitor.position+=Vector3.back*0.005f*Time.deltaTime*100f;
			else competitorAnimator.SetBool("direct", false);
		}
		pShadow.position=new Vector3(playerHip.position.x, 0.01f, playerHip.position.z-0.1f);
	}
	
	public void Execute(string action, float far, Vector3 target) {
		int hashco=competitorAnimator.GetCurrentAnimatorStateInfo(0).nameHash;
		float pAnimTime = competitorAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime;
		float aLength = competitorAnimator.GetCurrentAnimatorStateInfo(0).length;
		float nTime = pAnimTime % 1f;
		competitorAnimator.SetBool("catchleft", false);
		competitorAnimator.SetBool("catchright", false);
		competitorAnimator.SetBool("catch", false);
		competitorAnimator.SetBool("catchhigh", false);
		competitorAnimator.SetBool("direct", false);

		competitorAnimator.Update((1.99f-nTime)*aLength);
		competitorAnimator.SetBool(action, true);
		jumpAgg=far;
		catchTarget=target;
	}	
	
	public void KeepBall() {
		int hashco=competitorAnimator.GetCurrentAnimatorStateInfo(0).nameHash;
		if (hashco == hashIds.keeperidle) Execute("catch", 0f, Vector3.zero);
	}
	
}
