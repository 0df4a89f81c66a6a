/*
 * Main menu scene built on SceneBase. Half a second after showing, Tick starts the music if sound
 * is on, and it dispatches taps by collider name to game modes, scene loads, Facebook sign-on or
 * sign-out, and the sound toggle. Multiplayer asks the server for its state; the async reply fills
 * timing and match settings and sets loadPage, which the next Tick turns into a load of "Game".
 * Facebook callbacks refresh the name label from IFacebook.fbInfo. ArrangeScreen lays out items
 * for landscape or portrait.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class Menu : SceneBase {
	public AudioSource menuMusic;
	public GameObject multiMode;
	public GameObject tournamentsInfo;
	private string loadPage="";
	private bool played;
	private float lastRequest=-10f;
	private static Dictionary<string, int> w;
	
	
	protected override void OnShown() {
		gameMode=GameModes.NONE; autoStart=false;
		escapeAction="Close";
        PlayerPrefs.SetInt("LastLevel", 1);
	}
	

	private void RequestMultiplay() {
		// Requests are throttled to one per 5 s; lastRequest starts at -10 so the first tap goes
		// through at once.
		if (Time.time>lastRequest+5f) {
			ShowBusy();
			lastRequest=Time.time;
			RequestAsync("c=state");
		}
	}
	
	
	public override void AsyncWebDataRead(string command, System.Xml.XmlDocument doc) {
		if (command=="state") {
			// The reply is five comma-separated integers: seconds until start, duration, stadium
			// code, rain and fog. For example, "30,90,2,0,1" sets the start 30 s from now and the
			// duration to 90.
			string []strs=doc.InnerText.Split(new char[] {','});
			timeToStart=System.DateTime.Now.AddSeconds(int.Parse(strs[0]));
			gameDuration=int.Parse(strs[1]);
			stadCode=int.Parse(strs[2]);
			isRain=int.Parse(strs[3]);
			fogAmount=int.Parse(strs[4]);
			loadPage="Game";
		}
	}

	
	
	protected override void Tick() {
		if (!played && Time.time>timeStarted+0.5f) {
			played=true;
			if (sounds==1) menuMusic.Play();
		}
		if (loadPage!="") LoadNewLevel(loadPage, 0f);
		// A mouse release and Escape both go through the same collider-name switch.
		if (Input.GetMouseButtonUp(0) || Input.GetKeyDown(KeyCode.Escape)) {
			string mouseColName=GetMouseCollider();
			switch (mouseColName) {
			case "SoundFx":
				// sounds cycles 0→1→2→0. Going from 0 to 1 starts the music and going from 1 to 2
				// stops it. The new value is saved under "SoundFx".
				if (sounds==0) { sounds=1; menuMusic.Play(); played=true; }
				else if (sounds==1) { sounds=2; menuMusic.Stop(); }
				else sounds=0;
				PlayerPrefs.SetInt("SoundFx", sounds);
				SetSoundIcon();
				break;
			case "Arcade":
				gameMode=GameModes.ARCADE; LoadNewLevel("Game",0f);
				break;
			case "TimeAttack":
				gameMode=GameModes.TIME_ATTACK; LoadNewLevel("Game",0f);
				break;
			case "Freekick":
				gameMode=GameModes.FREEKICK; LoadNewLevel("Game",0f);
				break;
			case "Target":
				gameMode=GameModes.TARGET; LoadNewLevel("Game",0f);
				break;
			case "Back":
				SceneBase.fbObject.LogOutFacebook();
				break;
			case "Restore":
				// Sign-on is started only when no valid session exists.
				if (!SceneBase.fbObject.isValid) { gameMode=GameModes.NONE;	SceneBase.fbObject.SignOnFacebook(); }
				break;
			case "Profile":
				LoadNewLevel("Profile",0f);
				break;
			case "Pro":
				LoadNewLevel("Purchase",0f);
				break;
			case "Multiplayer":
				RequestMultiplay();
				break;
			case "Exit":
				Application.OpenURL("market://search?q=pub:Mivalix");
				break;
			}
		}
	}
	
	
	public override void FacebookQueryResult(string error, string name, List<object> data) {
		SetName();
	}
	
	
	public override void FacebookDidLogoutEvent() {
		SetName();
	}
	
	
	/// <summary>
	/// Without fbInfo the label invites sign-on and the Signout object is hidden; with fbInfo the
	/// profile's "name" is shown.
	/// </summary>
	private void SetName() {
		if (IFacebook.fbInfo==null) {
			GameObject.Find("Name").GetComponent<TextMesh>().text="        Sign On Facebook";
			GameObject.Find("Signout").renderer.enabled=false;
		} else {
			GameObject.Find("Name").GetComponent<TextMesh>().text="        "+IFacebook.fbInfo["name"].ToString();
			GameObject.Find("Signout").renderer.enabled=true;
		}
	}
	
	
	private void SetSoundIcon() {
		// Each sound state picks a quarter of the icon texture: 0 uses offset (0,0), 1 uses
		// (0,0.5) and 2 uses (0.5,0.5).
		if (SceneBase.sounds==0) GameObject.Find("SoundFx").transform.renderer.material.mainTextureOffset=new Vector2(0f, 0f);
		else if (SceneBase.sounds==1) GameObject.Find("SoundFx").transform.renderer.material.mainTextureOffset=new Vector2(0f, 0.5f);
		else GameObject.Find("SoundFx").transform.renderer.material.mainTextureOffset=new Vector2(0.5f, 0.5f);
	}
	
	
	protected override void ArrangeScreen() {
		// The screen counts as landscape when its width exceeds its height.
		if (Screen.width>Screen.height) {
			SettleGO(GameObject.Find("Back").transform, 0f, -0.55f, 1f, 1.01f, 0f,  
			         true, false, HorizontalAlign.NONE, VerticalAlign.BOTTOM);
			SettleGO(GameObject.Find("Rate").transform, 0.42f, -0.38f, 0.95f, 0.1f, 0f,  
			         true, false, HorizontalAlign.RIGHT, VerticalAlign.BOTTOM);
		} else {
			SettleGO(GameObject.Find("Back").transform, 0.5f, 0f, 1f, 0f, 1.01f, 
			         false, true, HorizontalAlign.RIGHT, VerticalAlign.NONE); 
			SettleGO(GameObject.Find("Rate").transform, 0.37f, -0.41f, 0.95f, 0f, 0.1f,  
			         false, true, HorizontalAlign.RIGHT, VerticalAlign.BOTTOM);
		}
		// The scale that SettleGO just set is copied into ClickAnimation.actualScale.
		GameObject.Find("Rate").GetComponent<ClickAnimation>().actualScale=GameObject.Find("Rate").transform.localScale;
		SettleGO(GameObject.Find("Signout").transform, 0.48f, 0.5f, 0.95f, 0f, 0.04f,  
		         false, true, HorizontalAlign.RIGHT, VerticalAlign.TOP);
		SettleGO(GameObject.Find("SoundFx").transform, 0.47f, 0.43f, 0.95f, 0f, (Screen.width>Screen.height) ? 0.12f : 0.06f,  
		         false, true, HorizontalAlign.RIGHT, VerticalAlign.TOP);
		// Makes the scale uniform, using the y scale that SettleGO produced.
		GameObject.Find("SoundFx").transform.localScale=Vector3.one*GameObject.Find("SoundFx").transform.localScale.y;
		GameObject.Find("SoundFx").GetComponent<ClickAnimation>().actualScale=GameObject.Find("SoundFx").transform.localScale;
		// MenuItems is anchored to the left screen edge. In portrait it is raised by 0.3; in
		// landscape it is scaled by 1.5.
		GameObject.Find("MenuItems").transform.position=new Vector3(-scrSize.x/2f, Screen.width>Screen.height ? 0f : 0.3f, 0.98f);
		GameObject.Find("MenuItems").transform.localScale=Vector3.one*(Screen.width>Screen.height ? 1.5f : 1f);
		GameObject.Find("Name").transform.position=new Vector3(-scrSize.x/2f, 0.95f, 0.98f);
		SetName(); SetSoundIcon();
	}
	
}
