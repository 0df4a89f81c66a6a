/*
 * Holds Animator state-name hashes for the "Base." layer, so components such as Keeper can compare
 * nameHash against ints instead of hashing strings each frame. The values are filled in Awake, so
 * they are zero before it runs.
 */
using UnityEngine;

public class PlayerHashIds : MonoBehaviour {
	public int run;
	public int jump;
	public int samba;
	public int shoot;
	public int wait;
	public int freewait;
	public int tackle;
	public int turn;
	public int trip;
	public int standup;
	public int idle;
	public int kick;
	public int rungo;
	public int catchit;
	public int catchhigh;
	public int catchleft;
	public int catchright;
	public int direct;
	public int playeridle;
	public int keeperidle;
	
	
	private void Awake() { 
        run=Animator.StringToHash("Base.run");
		jump=Animator.StringToHash("Base.jump");
		samba=Animator.StringToHash("Base.samba");
		shoot=Animator.StringToHash("Base.shoot");
		wait=Animator.StringToHash("Base.wait");
		freewait=Animator.StringToHash("Base.freewait");
		tackle=Animator.StringToHash("Base.tackle");
		turn=Animator.StringToHash("Base.turn");
		trip=Animator.StringToHash("Base.trip");
		standup=Animator.StringToHash("Base.standup");
		idle=Animator.StringToHash("Base.idle");
		kick=Animator.StringToHash("Base.kick");
		rungo=Animator.StringToHash("Base.rungo");
		// Some field names differ from their state names: catchit maps to "Base.catch", and
		// catchleft and catchright map to "Base.jumpcatchLeft" and "Base.jumpcatchRight".
		catchit=Animator.StringToHash("Base.catch");
		catchhigh=Animator.StringToHash("Base.catchhigh");
		catchleft=Animator.StringToHash("Base.jumpcatchLeft");
		catchright=Animator.StringToHash("Base.jumpcatchRight");
		direct=Animator.StringToHash("Base.direct");
		playeridle=Animator.StringToHash("Base.playeridle");
		keeperidle=Animator.StringToHash("Base.keeperidle");
	}
}
