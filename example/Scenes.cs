// The engine's part of the two scenes: just the objects, names, tags, layers and field values that the
// scripts look up or are given. Textures are blank placeholders of a size, clips silent clips of a length.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Example.Start registers Menu and Game as the engine's level builders and calls Resources once,
/// before the Menu is loaded.
/// </summary>
public static class Scenes {
	/// <summary>
	/// The layer given to every Button and to the Shoot pad.
	/// </summary>
	const int Gui=8;

	/// <summary>
	/// The parent is set before localPosition, so x, y and z are relative to the parent; a null
	/// parent leaves the object at the root, in world space.
	/// </summary>
	static GameObject Make(string name, Transform parent, float x, float y, float z) {
		GameObject go=new GameObject(name);
		go.transform.parent=parent;
		go.transform.localPosition=new Vector3(x, y, z);
		return go;
	}
	/// <summary>
	/// The material and the blank texture both take the object's name; width and height only size
	/// the texture.
	/// </summary>
	static Renderer Show(GameObject go, int width, int height) {
		Renderer r=go.AddComponent<Renderer>();
		r.material.name=go.name;
		r.material.mainTexture=new Texture2D(width, height) { name=go.name };
		return r;
	}
	/// <summary>
	/// Size is in the object's own scaled units, so a box of 1 fills whatever localScale the object
	/// has. A null tag leaves the tag unchanged.
	/// </summary>
	static BoxCollider Box(GameObject go, float x, float y, float z, bool trigger, string tag) {
		BoxCollider b=go.AddComponent<BoxCollider>();
		b.size=new Vector3(x, y, z);
		b.isTrigger=trigger;
		if (tag!=null) go.tag=tag;
		return b;
	}
	// A GUI button: tagged with its command, on the layer that the GUI raycasts hit.
	static GameObject Button(string name, string tag, Transform parent, float x, float y, float width, float height) {
		GameObject go=Make(name, parent, x, y, 0);
		// The scale gives the button its size, which the unit box made below then fills.
		go.transform.localScale=new Vector3(width, height, 1);
		Show(go, 256, 128);
		Box(go, 1, 1, 0.1f, false, tag);
		go.layer=Gui;
		go.AddComponent<ClickAnimation>();
		return go;
	}
	static AudioSource Sound(GameObject go, string clip, float length) {
		AudioSource s=go.AddComponent<AudioSource>();
		s.clip=Clip(clip, length);
		return s;
	}
	/// <summary>
	/// A mono clip at 44100 samples a second; the cast drops fractions, so 0.5 s gives 22050
	/// samples and AudioClip.Create turns that back into 0.5 s.
	/// </summary>
	static AudioClip Clip(string name, float length) { return AudioClip.Create(name, (int)(length*44100), 1, 44100, false, false); }
	static void Digits(Transform parent, int count) {
		for (int i=0; i<count; i++) {
			// Children are named after the parent plus an index, from Distance0 to Distance4 for
			// instance, each 0.3 further left, so index 0 is the rightmost digit.
			GameObject d=Make(parent.name+i, parent, -0.3f*i, 0, 0);
			d.transform.localScale=new Vector3(0.3f, 0.4f, 1);
			Show(d, 64, 1024);
		}
	}
	static GameObject Camera(string name, string tag) {
		// Every camera starts 8.5 m behind the origin; the Game scene moves both of its cameras
		// afterwards.
		GameObject cam=Make(name, null, 0, 0, -8.5f);
		cam.AddComponent<Camera>();
		cam.tag=tag;
		return cam;
	}

	public static void Menu() {
		GameObject cam=Camera("Main Camera", "MainCamera");
		Menu menu=cam.AddComponent<Menu>();
		menu.menuMusic=Sound(cam, "Music", 120);
		menu.menuMusic.loop=true;
		Show(Make("Back", null, 0, 0, 1), 1024, 600);
		// The tag, not the name, is the command: Rate answers to Exit and Signout to Back. Rate is
		// then moved back to z 0.95.
		Button("Rate", "Exit", null, 0, 0, 1, 1).transform.localPosition=new Vector3(0, 0, 0.95f);
		Button("Signout", "Back", null, 0, 0, 1, 1);
		Button("SoundFx", "SoundFx", null, 0, 0, 1, 1);
		GameObject logo=Make("Logo", null, 0, 3.5f, 0.99f);
		logo.transform.localScale=new Vector3(6, 1.5f, 1);
		Show(logo, 512, 256);
		logo.AddComponent<SetTexOffset>().y=0.5f;
		GameObject items=Make("MenuItems", null, 0, 0, 0.98f);
		string[] commands={ "Arcade", "TimeAttack", "Freekick", "Target", "Multiplayer", "Profile", "Pro", "Exit" };
		// A column at x 3.5, 0.7 apart, with an extra 1.4 gap after the third item: Arcade stands
		// at y 2.8, Freekick at 1.4, Target at -0.7 and Exit at -3.5.
		for (int i=0; i<commands.Length; i++) Button(commands[i], commands[i], items.transform, 3.5f, 2.8f-0.7f*i-(i>2 ? 1.4f : 0), 2.5f, 0.6f);
		// The lookup works because each menu button is named after its command.
		items.transform.FindChild("Pro").gameObject.AddComponent<ClickSlide>();
		GameObject name=Make("Name", null, 0, 0, 0.98f);
		name.AddComponent<TextMesh>();
		Button("Restore", "Restore", name.transform, 1.2f, 0, 1.5f, 0.6f);
		GameObject icon=Make("AdIcon", null, 2.5f, -4.5f, 0.5f);
		icon.AddComponent<AdIcon>().appNames=new string[] { "pinball", "checkers", "tennis" };
		GameObject ad=Make("Ad", icon.transform, 0, 0, 0);
		ad.transform.localScale=new Vector3(1.5f, 1.5f, 1);
		Show(ad, 128, 128);
		Box(ad, 1, 1, 0.1f, false, null);
		ad.SetActive(false);
		GameObject lights=Make("Lights", null, 0, 4.5f, 1.1f);
		lights.AddComponent<Sinusial>();
		// Light0 to Light2 all stand at the origin of Lights, the object that carries Sinusial.
		for (int i=0; i<3; i++) Show(Make("Light"+i, lights.transform, 0, 0, 0), 64, 64);
	}

	public static void Game() {
		GameObject main=Camera("Main Camera", "MainCamera");
		main.transform.localPosition=new Vector3(0, 1.5f, -2);
		Game game=main.AddComponent<Game>();
		game.mainCam=main.GetComponent<Camera>();
		game.textStyle=new GUIStyle();
		game.gameMusic=Sound(main, "GameMusic", 120);
		game.missed=Sound(main, "Missed", 2);
		game.goal=Sound(main, "Goal", 3);
		game.faul=Sound(main, "Faul", 2);
		game.whistle=Sound(main, "Whistle", 1);
		game.samba=Sound(main, "Samba", 8);
		game.camerashot=Sound(main, "Camera", 1);
		game.kicks=Sound(main, "Kick", 0.5f);
		game.gull=Sound(main, "Gull", 2);
		game.yes=Sound(main, "Yes", 2);
		game.woosh=Clip("Woosh", 1);

		GameObject player=Make("Player", null, 0, 0, 0);
		GameObject rig=Rig("PlayerRig", player.transform, 0.6f);
		// The trigger is 1.8 high and centred at 0.9, so it spans from the feet at y 0 up to 1.8.
		Box(rig, 0.6f, 1.8f, 0.6f, true, null).center=new Vector3(0, 0.9f, 0);
		rig.AddComponent<Player>();
		rig.AddComponent<Rigidbody>().isKinematic=true;
		Animator a=rig.GetComponent<Animator>();
		a.SetStates("run", "freewait");
		a.SetLead("freekick", "freewait");
		a.SetLead("over", null);
		// Traced through the Animator stub: over leads to no state, so the rig stays in run, its
		// entry state; freekick, set last, leads to the lasting freewait, which the rig enters at
		// time 0.
		a.SetBool("over", true);
		a.SetBool("freekick", true);
		game.player=player.transform;

		GameObject ball=Make("Ball", null, 0, 0.11f, 0.5f);
		ball.transform.localScale=Vector3.one*0.22f;
		Show(ball, 64, 64);
		// The ball's collider, trail and Shield renderer all start switched off.
		Box(ball, 1, 1, 1, false, null).enabled=false;
		ball.AddComponent<TrailRenderer>().enabled=false;
		Show(Make("Shield", ball.transform, 0, 0, 0), 64, 64).enabled=false;
		Make("Fireball", ball.transform, 0, 0, 0).AddComponent<ParticleEmitter>();
		game.ball=ball.transform;
		game.shadow=Make("BallShadow", null, 0, 0.01f, 0).transform;
		Show(game.shadow.gameObject, 64, 64);
		game.pShadow=Make("PlayerShadow", null, 0, 0.01f, 0).transform;
		Show(game.pShadow.gameObject, 64, 64);
		GameObject grass=Make("Grass", null, 0, 0, 0);
		game.grass=Show(grass, 512, 512);
		game.grass.materials=new Material[] { new Material(), new Material(), new Material(), new Material(), new Material(), new Material() };
		game.compTextures=new Texture2D[] { new Texture2D(256, 256), new Texture2D(256, 256), new Texture2D(256, 256) };

		// The goal mouth is 75 m into the stadium, and the competitors come from it.
		GameObject stadium=Make("Stadium", null, 0, 0, 20);
		game.stadium=stadium.transform;
		// With the stadium at z 20, this trigger stands at world z 95. It is 7.3 wide and 2.4
		// high, centred 1.2 up, so it reaches the ground.
		GameObject goal=Make("Goal", stadium.transform, 0, 1.2f, 75);
		Box(goal, 7.3f, 2.4f, 0.5f, true, "Goal");
		// The posts and the crossbar all carry the Bar tag and stand 0.2 m in front of the goal
		// trigger.
		Box(Make("LeftPost", stadium.transform, -3.75f, 1.2f, 74.8f), 0.12f, 2.5f, 0.12f, false, "Bar");
		Box(Make("RightPost", stadium.transform, 3.75f, 1.2f, 74.8f), 0.12f, 2.5f, 0.12f, false, "Bar");
		Box(Make("Crossbar", stadium.transform, 0, 2.45f, 74.8f), 7.6f, 0.12f, 0.12f, false, "Bar");
		// A thin trigger, 12 m wide, 1.5 m in front of the goal trigger.
		Box(Make("KeepCheck", stadium.transform, 0, 1.5f, 73.5f), 12, 3, 0.05f, true, "KeepCheck");
		// The two Close triggers stand at x ±4.3, just outside the posts.
		Box(Make("CloseLeft", stadium.transform, -4.3f, 1.2f, 74.8f), 1, 2.6f, 0.3f, true, "Close");
		Box(Make("CloseRight", stadium.transform, 4.3f, 1.2f, 74.8f), 1, 2.6f, 0.3f, true, "Close");
		// A fresh Keeper rig, moved into the stadium at z 74 and turned 180 degrees about y, so
		// its forward points back toward the origin.
		GameObject keeper=Keeper();
		keeper.transform.parent=stadium.transform;
		keeper.transform.localPosition=new Vector3(0, 0, 74);
		keeper.transform.localRotation=Quaternion.Euler(0, 180, 0);
		Make("Targets", stadium.transform, 0, 0, 0);
		game.competitors=Make("Competitors", stadium.transform, 0, 0, 75).transform;
		GameObject board=Make("Board", stadium.transform, 0, 4, 78);
		Show(board, 512, 64);
		board.AddComponent<Electricity>();

		// This keeper is separate from the scene's one. Competitor and TargetFab call MakePrefab
		// themselves, so competitorFab and targetFabs need no call here.
		game.keeperFab=Keeper();
		Engine.MakePrefab(game.keeperFab);
		game.competitorFab=Competitor();
		game.targetFabs=new GameObject[] { TargetFab("BarTarget", 0.8f), TargetFab("GoalTarget", 0.5f), TargetFab("CanTarget", 0.6f), TargetFab("RoundTarget", 0.6f) };
		// Scripts are added by index, so the order of targetFabs matters: Target goes on
		// BarTarget's HitTarget child, TargetGoal on GoalTarget and TargetAround on RoundTarget,
		// while CanTarget only gets a Can renderer.
		game.targetFabs[0].transform.FindChild("HitTarget").gameObject.AddComponent<Target>();
		game.targetFabs[1].AddComponent<TargetGoal>();
		game.targetFabs[3].AddComponent<TargetAround>();
		Show(Make("Can", game.targetFabs[2].transform, 0, 0, 0), 32, 64);
		GameObject score=Make("ScoreUp", null, 0, 0, 0);
		Show(score, 64, 512);
		score.AddComponent<ScoreUp>();
		Engine.MakePrefab(score);
		game.scoreFab=score;

		// The GUI camera, made last; its children stand on the plane that SetRatios measures, 9.5 m ahead.
		GameObject gui=Camera("GUI Camera", "Untagged");
		// A child at local z 1 lands at world z -2 (-11.5 + 1 × 9.5). Local 0.9 gives -2.95, and
		// local 0 the camera's own z.
		gui.transform.localPosition=new Vector3(0, 0, -11.5f);
		gui.transform.localScale=new Vector3(1, 1, 9.5f);
		game.guiCam=gui.GetComponent<Camera>();
		Transform g=gui.transform;
		GameObject right=Make("RightPane", g, 0, 0, 1);
		// Distance and Time get five digits each, Lives three.
		Digits(Make("Distance", right.transform, 0, 0, 0).transform, 5);
		TextMesh targetScore=Make("TargetScore", right.transform, -1, -0.5f, 0).AddComponent<TextMesh>();
		targetScore.gameObject.SetActive(false);
		Show(Make("NumberOne", right.transform, -1.5f, 0, 0), 128, 128).gameObject.SetActive(false);
		// The Photo button answers to the Multiplayer tag.
		GameObject photo=Button("Photo", "Multiplayer", right.transform, -1.5f, -2, 2, 1.6f);
		Make("Text", photo.transform, 0, -0.6f, 0).AddComponent<TextMesh>();
		Show(Make("Picture", photo.transform, 0, 0, 0), 256, 256);
		photo.SetActive(false);
		GameObject left=Make("LeftPane", g, 0, 0, 1);
		Digits(Make("Time", left.transform, 1.5f, 0, 0).transform, 5);
		Digits(Make("Lives", left.transform, 1.5f, -0.5f, 0).transform, 3);
		GameObject shoot=Make("Shoot", g, 0, 0, 1);
		// Shoot is on the GUI layer but is not a Button: it has no renderer or ClickAnimation of
		// its own, and its Football child is what shows.
		Box(shoot, 2, 2, 0.1f, false, "Shoot");
		shoot.layer=Gui;
		Make("Fireball", shoot.transform, 0, 0, 0).AddComponent<ParticleEmitter>();
		Show(Make("Football", shoot.transform, 0, 0, 0), 128, 128);
		GameObject countDown=Make("CountDown", g, 0, 0, 1);
		Show(countDown, 256, 1024);
		countDown.SetActive(false);
		GameObject targetMenu=Make("TargetMenu", g, 0, 1, 0.9f);
		Make("Target", targetMenu.transform, 0, 0, 0).AddComponent<TextMesh>();
		Show(Make("D1", targetMenu.transform, 1, 0, 0), 64, 1024);
		Show(Make("D2", targetMenu.transform, 0.7f, 0, 0), 64, 1024);
		targetMenu.SetActive(false);
		GameObject back=Make("MenuBack", g, 0, 0, 0);
		Make("HighScore", back.transform, 6, 4, 0).AddComponent<TextMesh>();
		// Restore buttons also stand under the Menu scene's Name and under TargetFinish, so this
		// name is shared by more than one object.
		Button("Restore", "Restore", back.transform, 6, 2, 6, 1.5f);
		Button("Profile", "Profile", back.transform, 6, 0, 6, 1.5f);
		Button("Back", "Back", back.transform, 6, -2, 6, 1.5f);
		back.SetActive(false);
		GameObject help=Make("Help", g, 0, 0, 0);
		Show(help, 1024, 768);
		help.SetActive(false);
		GameObject finish=Make("TargetFinish", g, 0, 0, 0.8f);
		Show(finish, 512, 256);
		Button("Restore", "Restore", finish.transform, 0, -1.5f, 3, 0.8f);
		finish.SetActive(false);
		// The lone Button stands at the lower left, x -7.5 and y -4.2.
		Button("Button", "Button", g, 0, 0, 1, 1).transform.localPosition=new Vector3(-7.5f, -4.2f, 1);
	}

	// A rig as the Animator needs it: its first child is the hips, its second the body.
	static GameObject Rig(string name, Transform parent, float width) {
		// The order of the Make calls sets the order of the children, so Hips and Body must stay
		// the first two; the Animator stub's GetBoneTransform returns child 0.
		GameObject rig=Make(name, parent, 0, 0, 0);
		rig.AddComponent<Animator>();
		rig.AddComponent<PlayerHashIds>();
		Make("Hips", rig.transform, 0, 1, 0);
		GameObject body=Make("Body", rig.transform, 0, 0.9f, 0);
		// A body width by 1.8 by 0.3, centred 0.9 up, so it stands on the ground.
		body.transform.localScale=new Vector3(width, 1.8f, 0.3f);
		Show(body, 256, 256);
		Show(Make("Shadow", rig.transform, 0, 0.01f, 0), 64, 64);
		return rig;
	}

	static GameObject Keeper() {
		GameObject rig=Rig("Keeper", null, 0.7f);
		Keeper keeper=rig.AddComponent<Keeper>();
		// By the Animator stub's rule, catchleft and catchright lead to jump states that do not
		// last. Each plays once, for the stub's length of 2 s, and then falls back to keeperidle.
		rig.GetComponent<Animator>().SetStates("keeperidle");
		rig.GetComponent<Animator>().SetLead("catchleft", "jumpcatchLeft");
		rig.GetComponent<Animator>().SetLead("catchright", "jumpcatchRight");
		Box(Make("KeeperBody", rig.transform, 0, 0.9f, 0), 0.6f, 1.8f, 0.4f, false, "Keeper");
		GameObject left=Make("LeftHand", rig.transform, 0.6f, 1.2f, 0);
		Box(left, 0.5f, 0.9f, 0.5f, true, "KeepHand");
		GameObject right=Make("RightHand", rig.transform, -0.6f, 1.2f, 0);
		// Both hands are 0.5 by 0.9 triggers tagged KeepHand at x ±0.6, 1.2 up, and the Keeper
		// script is given them below.
		Box(right, 0.5f, 0.9f, 0.5f, true, "KeepHand");
		keeper.leftHand=left.transform;
		keeper.rightHand=right.transform;
		return rig;
	}

	static GameObject Competitor() {
		GameObject rig=Rig("Competitor", null, 0.6f);
		Animator a=rig.GetComponent<Animator>();
		a.SetStates("rungo", "run", "idle", "wait", "tactic");
		a.SetLead("runcont", "run");
		// Spine hangs under child 0, the Hips, so the rig's own child order is unchanged; the
		// Tackle trigger hangs from Chest.
		Transform chest=Make("Chest", Make("Spine", rig.transform.GetChild(0), 0, 0, 0).transform, 0, 0, 0).transform;
		Box(Make("Tackle", chest, 0, -0.1f, 0), 0.5f, 1.8f, 0.5f, true, "Comp");
		Box(Make("CompBody", rig.transform, 0, 0.9f, 0), 0.7f, 1.6f, 0.7f, true, "CompBody");
		foreach (string part in new string[] { "polySurface9", "polySurface4", "polySurface8" }) Show(Make(part, rig.transform, 0, 0.9f, 0), 256, 256);
		Renderer balloon=Show(Make("Balloon", rig.transform, 0, 2.4f, 0), 128, 128);
		rig.AddComponent<Competitor>().balloon=balloon;
		Engine.MakePrefab(rig);
		return rig;
	}

	// A target: its root takes the ball's pull, its HitTarget child is what the ball hits.
	static GameObject TargetFab(string name, float size) {
		GameObject root=Make(name, null, 0, 0, 0);
		// The root's trigger is twice the target's size: BarTarget's is 1.6 across, while its
		// HitTarget below is 0.8.
		Box(root, size*2, size*2, 0.5f, true, "Target");
		GameObject hit=Make("HitTarget", root.transform, 0, 0, 0);
		hit.transform.localScale=new Vector3(size, size, 0.1f);
		Show(hit, 128, 128);
		Box(hit, 1, 1, 1, true, "HitTarget");
		Engine.MakePrefab(root);
		return root;
	}

	// The resources that the scripts load by path.
	public static void Resources() {
		GameObject indicator=new GameObject("Indicator");
		Engine.MakePrefab(indicator);
		Show(indicator, 128, 128);
		indicator.AddComponent<Indicator>();
		// The class is named in full because, inside Scenes, Resources means this method.
		UnityEngine.Resources.Add("Prefabs/Indicator", indicator);
		UnityEngine.Resources.Add("Sounds/Spectators", Clip("Spectators", 30));
		// Click and Whistle last one second each, and Spectators lasts 30.
		foreach (string name in new string[] { "Click", "Whistle" }) UnityEngine.Resources.Add("Sounds/"+name, Clip(name, 1));
	}
}
