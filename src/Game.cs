/*
 * Runs one match scene of a football game: OnShown finds the scene objects, sets lives, run time
 * and the first layout for the selected game mode, then a countdown in Tick calls StartNewGame.
 * Tick runs every frame. It moves the player, ball, camera and HUD, turns swipes into queued
 * actions, and turns a flick on the shoot button into a physics kick. goalState drives each round:
 * 0 before a shot, 1 ball in flight, 2 goal, 3 miss, 4 kept by the keeper, 5 round or time over,
 * 10 final. The public callbacks Goal, Missed, BallKept and TargetHit change it, and Tick ends the
 * round once it passes 1. In running modes the static distance scrolls the stadium and grass,
 * earns score and triggers competitor spawns, and Spawn reuses competitors parked through
 * PutCompInQueue.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Security.Cryptography;

/// <summary>
/// Scene controller built on SceneBase. OnShown, OnPaused, Tick and ArrangeScreen override its
/// hooks.
/// </summary>
public class Game : SceneBase {

	enum States {
		RUNNING = 1,
		FALLING = 2,
		JUMPING = 3,
		SHOOTING = 4,
		SLIDING = 5,
		TURNING = 6
	}

	/// <summary>
	/// Keys for PlaySound, each tied to one AudioSource. WOOSH has no case there; TargetHit plays
	/// the woosh clip directly.
	/// </summary>
	enum SoundPlays {
		GOAL = 1,
		MISSED = 2,
		FAUL = 3,
		WHISTLE = 4,
		CAMERA = 5,
		SAMBA =6,
		KICK = 7,
		GULL = 8,
		YES = 9,
		WOOSH = 10
	}

	#region local variables

	// Public
	public Transform shadow;
	/// <summary>
	/// Player shadow, placed under the hip each frame and scaled from the player renderer's bounds.
	/// </summary>
	public Transform pShadow;
	public Transform ball;
	public Transform player;

	public Renderer grass;
	public GameObject competitorFab;
	public GameObject keeperFab;
	public GameObject[] targetFabs;

	public Transform stadium;
	public Transform competitors;

	public AudioSource gameMusic;
	public AudioSource missed;
	public AudioSource goal;
	public AudioSource faul;
	public AudioSource whistle;
	public AudioSource samba;
	public AudioSource camerashot;
	public AudioSource kicks;
	public AudioSource gull;
	public AudioSource yes;
	public AudioClip woosh;

	public GameObject scoreFab;

	// Camera
	public Camera mainCam;
	public Camera guiCam;
	/// <summary>
	/// Static. In running modes it counts metres covered; in freekick and target modes it is the
	/// shot distance chosen by the reposition coroutines.
	/// </summary>
	public static float distance;

	// Private
	Transform playerHip;
	Transform targets;
	Renderer playerRenderer;
	PlayerHashIds hashIds;
	Animator playerAnimator;
	float ballSin;
	Transform rootBone;

	bool inAction;
	bool paused;
	bool shooting;

	/// <summary>
	/// In freekick and target modes it is instead a random integer from -8 to 7. In every mode the
	/// lateral target x is pPos * step.
	/// </summary>
	float pPos; // pPos + 1 i.e -1, 0, 1 (left, middle, right)
	Vector2 touchStart;
	bool touchReleased = true;
	/// <summary>
	/// Once distance passes this in running modes, the camera widens and the shoot button appears.
	/// </summary>
	float shootDistance = 60;
	float distanceSpawn; // distance to spawn new set of competitors

	Transform gui;

	// Action handling
	string nextAction;

	/// <summary>
	/// Distance at the last foul, kick or round end. For 6 metres after it, new fouls, dodge
	/// scoring and the shoot button are off, and the shield shows.
	/// </summary>
	float dropOn;

	// Shielded
	Transform shieldTr;
	Renderer shieldRenderer;
	Transform camTrans;

	bool ballClicked;
	float buttonSize;
	Transform ballT;
	Transform shootT;
	/// <summary>
	/// DateTime.MinValue means the button is pressed but no drag has started. It is set to Now when
	/// the drag passes the threshold and again at the kick. Spin control stops 1.5 s after that.
	/// </summary>
	DateTime timeBallClicked;
	bool isSpeeding = true;
	byte[] snapshot;

	/// <summary>
	/// Other values in use: 4 means kept by the keeper, 5 means time, lives or target score
	/// reached, and 10 means the final menu is already scheduled.
	/// </summary>
	int goalState; // 1= flying, 2= goal, 3=miss
	float goalAt;
	bool wasClose;
	Keeper keeper;
	bool doFreekick;
	float freekickAt;
	bool freekickWhistle;
	/// <summary>
	/// Pool of inactive competitor objects. PutCompInQueue adds to it and Spawn takes from its
	/// front.
	/// </summary>
	ArrayList compets = new ArrayList();
	DateTime timeToGo;

	float lastSpawnAt;
	/// <summary>
	/// Lateral spacing of one lane, in world units.
	/// </summary>
	float step = 1.4f;

	/// <summary>
	/// Each digit quad shows its value by shifting its texture offset vertically.
	/// </summary>
	Material[] numbers;
	Material[] times;
	Material[] livesM;
	Material[] remain;

	float score;
	bool actionScored;
	float lastTimeUpdate;
	bool restart;
	int lives;
	bool hasFire;
	bool gameOver;
	Transform countDown;
	float gameStarted;
	bool joinShown;
	bool scoresRequested;
	float requestScoreFluc;
	XmlDocument scores;
	bool everStarted;
	int freekickCounter;
	int targetCounter;
	Vector3 clickStartOn;
	/// <summary>
	/// Flick angle at the moment of the kick. Later drag angles are compared with it to set the
	/// ball's spin.
	/// </summary>
	float shootAngle;
	Ball b;
	ParticleEmitter shootFire;
	/// <summary>
	/// Highest touch speed seen during a flick, in screen diagonals per second.
	/// </summary>
	float maxFlickSpeed;
	/// <summary>
	/// Where the press landed on the shoot button, measured vertically in button scale units. It
	/// raises or lowers the shot.
	/// </summary>
	float touchPos;
	Material grassMat;
	public Texture2D[] compTextures;
	float nextGull;
	int levelNo;
	int targetScore;
	bool levelPlused;
	bool doCountDown = true;
	/// <summary>
	/// Starts at -1 so the first random layout is never rejected as a repeat.
	/// </summary>
	int oldTarget = -1;

	#endregion

	float timeA;
	public int fps;
	public int lastFPS;

	public GUIStyle textStyle;

	/// <summary>
	/// Integer Random.Range excludes the upper bound, so the values are 0 to 5. Only 0, 1 and 2
	/// play a sound; the other three values stay silent.
	/// </summary>
	void PlayRandomCheer() {
		switch(UnityEngine.Random.Range(0, 6)) {
		case 0: PlaySound(SoundPlays.MISSED); break;
		case 1: PlaySound(SoundPlays.YES); break;
		case 2: PlaySound(SoundPlays.FAUL); break;
		}
	}

	/// <summary>
	/// Sets up the scene once it is shown. It caches components, builds the HUD material arrays,
	/// applies the mode settings and places the first round. It also arms the countdown that Tick
	/// uses to call StartNewGame.
	/// </summary>
	protected override void OnShown () {

		distance = 0;
		gameStarted = Time.time;
		snapshot = null;

		Screen.orientation = ScreenOrientation.AutoRotation;

		this.textStyle.normal.textColor = Color.red;

		this.timeA = Time.time;
		// The grass material at index 5 is the one Tick scrolls to suggest running.
		grassMat = grass.materials[5];
		gui = guiCam.transform;
		// Replaces the inspector reference with its first child. All later code treats that child
		// as the player.
		player = player.GetChild(0);
		
		hashIds = player.GetComponent<PlayerHashIds>();
		playerAnimator = player.GetComponent<Animator>();
		playerRenderer = player.GetChild(1).renderer;
		playerHip = player.GetChild(0);
		rootBone = playerAnimator.GetBoneTransform(HumanBodyBones.Hips);

		shieldTr = ball.FindChild("Shield");
		shieldRenderer = shieldTr.renderer;
		camTrans = mainCam.transform;

		shootT = gui.FindChild("Shoot");
		shootFire = shootT.FindChild("Fireball").GetComponent<ParticleEmitter>();

		countDown = gui.FindChild("CountDown");

		ballT = shootT.FindChild("Football");
		keeper = stadium.FindChild("Keeper").GetComponent<Keeper>();
		keeper.ball = ball;
		targets = stadium.FindChild("Targets");
		nextGull = Time.time + 5f;

		// DrawDistance writes numbers[0] through numbers[4], so the Distance node needs at least
		// five digit children.
		int len = gui.FindChild("RightPane").FindChild("Distance").childCount;
		if(SceneBase.sounds == 1) {
			gameMusic.Play();
		}

		levelNo = PlayerPrefs.GetInt("LastLevel", 1);
		// Each level raises the target by 200. For example, level 3 needs 600 points.
		targetScore = levelNo*200;
		SetHighScore();

		numbers = new Material[len];
		for(int cnt = 0;cnt<len;cnt++) {
			numbers[cnt] = gui.FindChild("RightPane").FindChild("Distance").GetChild(cnt).renderer.material;
		}

		len = gui.FindChild("LeftPane").FindChild("Time").childCount;
		times = new Material[len];
		for(int cnt = 0;cnt<len;cnt++) {
			times[cnt] = gui.FindChild("LeftPane").FindChild("Time").GetChild(cnt).renderer.material;
		}

		len = gui.FindChild("LeftPane").FindChild("Lives").childCount;
		livesM = new Material[len];
		for(int cnt = 0;cnt<len;cnt++) {
			livesM[cnt] = gui.FindChild("LeftPane").FindChild("Lives").GetChild(cnt).renderer.material;
		}

		// custom settings
		switch(SceneBase.gameMode) {
		case SceneBase.GameModes.NONE:
			this.lives = 2;
			this.runTime = 60;
			break;
		case SceneBase.GameModes.ARCADE:
			this.lives = 2;
			break;
		case SceneBase.GameModes.FREEKICK:
			this.lives = 5;
			break;
		case SceneBase.GameModes.TARGET:
			this.runTime = 60;
			gui.FindChild("TargetMenu").gameObject.SetActive(true);
			break;
		case SceneBase.GameModes.TIME_ATTACK:
			this.runTime = 60;
			break;
		}

		this.timeToGo = System.DateTime.Now.AddSeconds(this.runTime);				
		
		if(!SceneBase.isPro) {
			AdsManager.RequestAd(AdsManager.AdTypes.BANNER, AdsManager.BannerPosition.BOTTOM);
		}
		
		// Target mode removes the default keeper and builds a target layout. Running modes
		// pre-place three competitors. Freekick places the ball for the first kick.
		if(SceneBase.gameMode == SceneBase.GameModes.TARGET) {
			Destroy(keeper.gameObject);
			StartCoroutine(RePosTarget(0));
		}
		else
		if(SceneBase.gameMode != SceneBase.GameModes.FREEKICK) {
			distance =0;		
			// Spawns at depths 50, 60 and 70.
			for(float dist = 50; dist < 80;dist +=10) {	
				Spawn(dist);
			}
		}
		else {
			StartCoroutine(RePosFreekick(0));
		}

		if(SceneBase.gameMode != SceneBase.GameModes.TARGET) {
			countDown.gameObject.SetActive(true);
		}

		everStarted = true;
		this.escapeAction = "Button";
		ball.parent = null;
		SceneBase.autoStart = false;

		this.requestScoreFluc = UnityEngine.Random.Range(0f, 4f);
	}

	protected override void OnHide () {
	}
	
	/// <summary>
	/// Pausing shows the menu and freezes time. Resuming only hides the menu when autoResume is
	/// set; timeScale is restored elsewhere, by the menu button.
	/// </summary>
	protected override void OnPaused(bool paused) {
		if (paused && !this.gameOver)
		{
			gui.FindChild("MenuBack").gameObject.SetActive(true);
			
			Time.timeScale = 0;
			this.escapeAction = "Back";
		}
		if (!paused && SceneBase.autoResume && !this.gameOver)
		{
			gui.FindChild("MenuBack").gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Called once, when the countdown ends.
	/// </summary>
	void StartNewGame() {
		// start player running
		float normTime = playerAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime;
		float normRun = normTime % 1f;
		float runtime = playerAnimator.GetCurrentAnimatorStateInfo(0).length;

		// Advances the animator by (1.9 - normRun) cycles. For example, normRun 0.4 with a 1 s
		// clip advances 1.5 s, which lands on phase 0.9 of a looping clip.
		playerAnimator.Update( (1.9f- normRun) * runtime);		
		everStarted = true;

		// Running modes start play at once with a whistle. Freekick and target modes stay paused
		// and wait for the shot.
		if(SceneBase.gameMode != SceneBase.GameModes.FREEKICK && SceneBase.gameMode != SceneBase.GameModes.TARGET) {
			playerAnimator.SetBool("over", false);
			playerAnimator.SetBool("freekick", false);
			paused = false;
	
			PlaySound(SoundPlays.WHISTLE);
			nextAction  =null;
		}
		else {
			doFreekick = true;
			paused = true;
		}		

		this.escapeAction = "Button";
	}
	
	/// <summary>
	/// Waits 3.5 s after a goal or 1.5 s otherwise, plus AdsManager.interstitialSpan. Pro users get
	/// no request.
	/// </summary>
	IEnumerator RequestInterstitialAd() {
		
		yield return new WaitForSeconds((this.goalState == 2 ? 3.5f : 1.5f) + AdsManager.interstitialSpan);

		if(!SceneBase.isPro) {
			AdsManager.RequestAd(AdsManager.AdTypes.INTERSTITIAL);
		}
		
	}

	IEnumerator ShowFinishDelayed() {
		StartCoroutine(this.RequestInterstitialAd());

		yield return new WaitForSeconds(3f);
		
		gui.FindChild("TargetFinish").gameObject.SetActive(true);
	}

	/// <summary>
	/// Shows the end menu after 5 s following a goal or 3 s otherwise. It first adds a mode bonus:
	/// ARCADE gets lives * 20 (2 lives gives 40). TIME_ATTACK gets the whole seconds left plus 3,
	/// never below 0: 60 s run time with 45.5 s elapsed gives 17.
	/// </summary>
	IEnumerator ShowMenuDelayed(){
		StartCoroutine(this.RequestInterstitialAd());
		
		yield return new WaitForSeconds(this.goalState == 2 ? 5f : 3f);

		var prizeScore = 0f;
		var wonPrize =0;
		switch(SceneBase.gameMode) {
		case SceneBase.GameModes.ARCADE:
			prizeScore = lives * 20;
			wonPrize = 1;
			break;
		case SceneBase.GameModes.TIME_ATTACK:
			prizeScore = Mathf.Max(0, (int)(runTime - (Time.time - gameStarted)) + 3);
			wonPrize = 2;
			break;
		}

		// Only a positive bonus adds pulsing HUD components and a prize popup, which is parented
		// to the camera.
		if(prizeScore > 0) {
			this.score += prizeScore;			
			gui.FindChild("LeftPane").FindChild("Lives").gameObject.AddComponent<PopupButton>();
			gui.FindChild("LeftPane").FindChild("Time").gameObject.AddComponent<PopupButton>();
			gui.FindChild("RightPane").FindChild("Distance").gameObject.AddComponent<PopupButton>();
			CreateScoreWin(mainCam.transform.position + Vector3.forward * 1.5f, wonPrize).parent = mainCam.transform;
		}

		// Runs after the bonus so the bonus counts toward the stored high score.
		SetHighScore();


		gui.FindChild("MenuBack").gameObject.SetActive(true);

	}
	
	/// <summary>
	/// A "result" reply is a comma-separated list of at least five integers. int.Parse throws on a
	/// non-numeric field. For example, a first value of 40 sets the start 40 s from now and
	/// timeToGo 10 s from now, or 20 s for pro users.
	/// </summary>
	public override void AsyncWebDataRead(string command, XmlDocument doc) {
		if(command == "result") {
			string xml = doc.InnerText;
			string[] strRes = xml.Split(new char[]{','});

			SceneBase.timeToStart = System.DateTime.Now.AddSeconds(int.Parse(strRes[0]));

			this.timeToGo = SceneBase.timeToStart.AddSeconds(-30f + (SceneBase.isPro ? 10f : 0f));
			SceneBase.gameDuration = int.Parse(strRes[1]);
			SceneBase.stadCode = int.Parse(strRes[2]);
			SceneBase.isRain = int.Parse(strRes[3]);
			SceneBase.fogAmount = int.Parse(strRes[4]);
		}
		if(command == "high") {
			this.scores = doc;
		}
	}
	
	/// <summary>
	/// Starts one target-mode shot after the delay. It takes the physics off the ball, hands the
	/// ball back to the player, updates the goal streak, and draws layout 0 to 10, never repeating
	/// the previous one. New targets are only built once the old ones are all gone.
	/// </summary>
	IEnumerator RePosTarget(float delay) {

		yield return new WaitForSeconds(delay);

		ball.FindChild("Fireball").GetComponent<ParticleEmitter>().emit =false;
		ball.parent = player;
		if(ball.GetComponent<Ball>() != null) {
			Destroy(ball.GetComponent<Ball>());
		}
		if(ball.rigidbody != null) {
			Destroy(ball.rigidbody);
		}
		
		int ranger = 11;
		int rndTarget = oldTarget;
		while(rndTarget == oldTarget) {
			// The float Range can return 11, so Min caps it at 10 before the cast truncates.
			// Values 8, 9 and 10 all pick the default cascade layout.
			rndTarget = (int)Mathf.Min(ranger-1, UnityEngine.Random.Range(0f, ranger));
		}

		bool isOldLine = oldTarget >= 8;
		bool isLine = rndTarget >= 8;

		// After a cascade layout with obstacles still standing, the player, stadium and distance
		// stay as they were. Otherwise a new cascade starts 60 to 71 m out and the other layouts
		// 75 to 90 m out. The stadium z is max(-65, 20 - distance), so 80 gives -60 and 90 is held
		// at -65.
		if(!isOldLine || targets.childCount == 0) {
			if(isLine && targets.childCount == 0) {
				distance = 60f + UnityEngine.Random.Range(0f, 11f);
			}
			else {
				distance = 75f + UnityEngine.Random.Range(0f, 15f);
			}		
			stadium.position = new Vector3(0,0,Mathf.Max(-65, 20-distance));
			
			this.pPos = UnityEngine.Random.Range(-8, 8);
			player.position = new Vector3(pPos * step, player.position.y, player.position.z);
			
			player.rotation = Quaternion.LookRotation(competitors.position- player.position);					
		}
		
		camTrans.position = player.position + Vector3.back + Vector3.up * 2;
		
		shooting = false;
		gameOver = false;
		doFreekick= true;
		ballClicked=false;
		isSpeeding = false;
		
		gui.FindChild("RightPane").FindChild("Photo").gameObject.SetActive(false);

		// Consecutive goals build the streak and anything else resets it. Two or more goals in a
		// row give the next shot fire.
		if(this.goalState == 2) freekickCounter ++;
		else freekickCounter = 0;
		
		if(freekickCounter >= 2) hasFire = true;
		else hasFire = false;
		
		goalState = 0;
		targetCounter = 0;
		freekickWhistle = false;

		// The old keeper is always removed. It is rebuilt only if one existed and old targets
		// remain, or if layout 4 is chosen.
		var goalT = stadium.FindChild("Goal");
		var createKeeper = false;
		if(keeper != null) {
			Destroy(keeper.gameObject);
			createKeeper = true;
		}
		if(this.targets.childCount == 0) 
		{	
			createKeeper = false;
			oldTarget = rndTarget;
			switch(rndTarget) {
			// single target which is bar width
			case 0: 
				// One bar-height target placed at a random x between -3.6 and 3.6.
				var range = UnityEngine.Random.Range(-3.6f, 3.6f);
				var goT = ((GameObject)Instantiate(this.targetFabs[0] , new Vector3(range, 3.1f, goalT.position.z), Quaternion.Euler(0,180,0))).transform;
				goT.parent = this.targets;
				break;
			// single target which is .5m
			case 1:
				goT = ((GameObject)Instantiate(this.targetFabs[1] , goalT.position , Quaternion.Euler(0,180,0))).transform;
				goT.parent = this.targets;
				break;
			case 2:
				goT = ((GameObject)Instantiate(this.targetFabs[0] , new Vector3(-3.5f, 3.1f, goalT.position.z), Quaternion.Euler(0,180,0))).transform;
				goT.parent = this.targets;
				goT = ((GameObject)Instantiate(this.targetFabs[0] , new Vector3(3.5f, 3.1f, goalT.position.z), Quaternion.Euler(0,180,0))).transform;
				goT.parent = this.targets;
				goT = ((GameObject)Instantiate(this.targetFabs[0] , new Vector3(0f, 3.1f, goalT.position.z), Quaternion.Euler(0,180,0))).transform;
				goT.parent = this.targets;
				break;
			case 3:
				goT = ((GameObject)Instantiate(this.targetFabs[0] , new Vector3(-3.5f, 3.1f, goalT.position.z), Quaternion.Euler(0,180,0))).transform;
				goT.parent = this.targets;
				goT = ((GameObject)Instantiate(this.targetFabs[0] , new Vector3(3.5f, 3.1f, goalT.position.z), Quaternion.Euler(0,180,0))).transform;
				goT.parent = this.targets;
				break;
			// target with keeper
			case 4:
				goT = ((GameObject)Instantiate(this.targetFabs[1] , goalT.position , Quaternion.Euler(0,180,0))).transform;
				goT.parent = this.targets;
				createKeeper = true;
				break;
			case 5:
				goT = ((GameObject)Instantiate(this.targetFabs[1] , goalT.position , Quaternion.Euler(0,180,0))).transform;
				goT.parent = this.targets;
				goT = ((GameObject)Instantiate(this.targetFabs[1] , goalT.position , Quaternion.Euler(0,180,0))).transform;
				goT.parent = this.targets;
				break;
			case 6:
				// One orbiting target with a random radius of 1 to 2.5. Its centre sits radius + 1
				// above the goal position and up to 2 m to either side.
				var rad = UnityEngine.Random.Range(1f, 2.5f);
				var gomPos = goalT.position + UnityEngine.Random.Range(-2f, 2f) * Vector3.right + Vector3.back + (rad +1) * Vector3.up;
				
				var gom = ((GameObject)Instantiate(this.targetFabs[3] , gomPos , Quaternion.Euler(0,180,0))).transform;
				gom.parent = this.targets;
				gom.GetComponent<TargetAround>().r = rad;
				
				// The arguments are given high-to-low. The sign is chosen by a 0 to 2 draw against
				// 1, so either direction is about equally likely.
				gom.GetComponent<TargetAround>().speed = UnityEngine.Random.Range(1f, 0.4f) * ( UnityEngine.Random.Range(0f, 2f) < 1 ? -1f : 1f );
				
				break;
			// multi similar vertical (perp)
			case 7:
				// Three orbiting targets that share one centre, radius and speed. Their fluc
				// values step by 85.943665 (0, 85.94, 171.89), so they move apart from each other.
				var xPos = goalT.position + UnityEngine.Random.Range(-2f, 2f) * Vector3.right;			
				var spd = UnityEngine.Random.Range(0.8f, 0.5f) * ( UnityEngine.Random.Range(0f, 2f) < 1 ?  -1f : 1f );
				var myr = UnityEngine.Random.Range(1f, 2f);	

				var cntr = 0f;
				while(cntr < 3f) {
					gom = ((GameObject)Instantiate(this.targetFabs[3] , xPos + (1 + myr) * Vector3.up + 0.5f * Vector3.back , Quaternion.Euler(0,180,0))).transform;
					gom.parent = this.targets;
					gom.GetComponent<TargetAround>().r = myr;
					gom.GetComponent<TargetAround>().fluc = 85.943665f * cntr;
					gom.GetComponent<TargetAround>().speed = spd;
					cntr++;
				}
				break;
			// cascade obstacles
			default:
				// The loop bound is redrawn on every check, so the number of obstacles varies.
				// There is at least one, because -1 is below any draw. In player space: cnt -1
				// gives (0, 3.57, 12), cnt 0 gives (scale, 4.05, 16), and cnt 1 gives (4*scale,
				// 3.57, 20).
				var scale = UnityEngine.Random.Range(-0.5f, 0.5f);
				var cnt = -1;
				while(cnt < UnityEngine.Random.Range(1, 5)) {
				goT = ((GameObject)Instantiate(this.targetFabs[2] , 
					player.TransformPoint((cnt+1) * (cnt+1) * scale, Mathf.Max(0.7f, (8.5f - cnt*cnt) / 2.1f), (cnt+4)*4),
					 Quaternion.Euler(0,180,0))).transform;
					goT.parent = this.targets;
					goT.LookAt(player.position);
					cnt++;
				}
				break;
			}
		}
		// The new keeper stands 1 m in front of the goal and takes the ball as a child until the
		// player's kick releases it.
		if(createKeeper) {
			GameObject keep = (GameObject)Instantiate(this.keeperFab, stadium.FindChild("Goal").position+ Vector3.back, Quaternion.Euler(0,180,0));
			keep.transform.parent = stadium;
			
			keeper = keep.GetComponent<Keeper>();
			keeper.ball = ball;
			
			ball.parent = keep.transform;			
		}

	}
	
	/// <summary>
	/// Sets up the next free kick after the delay. The distance is 65 to 85 m, the camera moves to
	/// the player's right, and a wall of competitors is formed. The keeper is rebuilt, so keeper
	/// must already be set.
	/// </summary>
	IEnumerator RePosFreekick(float delay) {
		
		yield return new WaitForSeconds(delay);
		
		ball.FindChild("Fireball").GetComponent<ParticleEmitter>().emit =false;
		ball.parent = player;
		if(ball.GetComponent<Ball>() != null) {
			Destroy(ball.GetComponent<Ball>());
		}
		if(ball.rigidbody != null) {
			Destroy(ball.rigidbody);
		}
		
		distance = 65f + UnityEngine.Random.Range(0f, 20f);
		stadium.position = new Vector3(0,0,Mathf.Max(-65, 20-distance));
		
		pPos = UnityEngine.Random.Range(-8, 8);
		player.position = new Vector3(pPos * step, player.position.y, player.position.z);
		
		camTrans.position = player.position + Vector3.right * 6 + Vector3.back + Vector3.up * 4;
		
		shooting = false;
		gameOver = false;
		this.BarageCompetitors();
		// Resetting gameStarted holds back the shoot button until a second after the kick position
		// is ready, except for pro users.
		gameStarted = Time.time;
		
		doFreekick= true;
		ballClicked=false;
		
		Destroy(keeper.gameObject);
		GameObject keep = (GameObject)Instantiate(this.keeperFab, stadium.FindChild("Goal").position+ Vector3.back, Quaternion.Euler(0,180,0));
		keep.transform.parent = stadium;
		
		keeper = keep.GetComponent<Keeper>();
		keeper.ball = ball;
		
		ball.parent = keep.transform;
		isSpeeding = false;
		gui.FindChild("RightPane").FindChild("Photo").gameObject.SetActive(false);
		
		if(this.goalState == 2) freekickCounter ++;
		else freekickCounter = 0;
		
		if(freekickCounter >= 2) hasFire = true;
		else hasFire = false;
		
		goalState = 0;
		freekickWhistle = false;
		

	}
	

	/// <summary>
	/// Seconds allowed in timed modes. OnShown overrides it per mode.
	/// </summary>
	float runTime = 120;
	/// <summary>
	/// Stores the score under a key per game mode when it beats the saved value and shows the
	/// number-one badge. It then refreshes the high score, target and level texts. The level digits
	/// are set by texture offset: level 37 gives D1 0.2 and D2 0.6.
	/// </summary>
	void SetHighScore() {		

		int score = PlayerPrefs.GetInt("High_Score_" + SceneBase.gameMode, 0);				
		if(this.score > score) {
			PlayerPrefs.SetInt("High_Score_" + SceneBase.gameMode, (int)this.score);
			gui.FindChild("RightPane").FindChild("NumberOne").gameObject.SetActive(true);
		}
		score = PlayerPrefs.GetInt("High_Score_" + SceneBase.gameMode, 0);

		gui.FindChild("MenuBack").FindChild("HighScore").GetComponent<TextMesh>().text = "High Score: "+ string.Format("{0:N0}", score);
		
		gui.FindChild("RightPane").FindChild("TargetScore").GetComponent<TextMesh>().text = "Target :  " + string.Format("{0:N0}", this.targetScore);		
		gui.FindChild("TargetMenu").FindChild("Target").GetComponent<TextMesh>().text = "Target :  " + string.Format("{0:N0}", this.targetScore);

		float y, x;
		y = 0.9f - (levelNo%10)/ 10f;
		x = 0.9f - (levelNo/10)/ 10f;
		gui.FindChild("TargetMenu").FindChild("D1").renderer.material.mainTextureOffset = new Vector2(0, y);
		gui.FindChild("TargetMenu").FindChild("D2").renderer.material.mainTextureOffset = new Vector2(0, x);
	}

	/// <summary>
	/// Clears snapshot right after handing it off, so the share button does nothing until the next
	/// goal screenshot.
	/// </summary>
	void PostSnapshot() {
		gui.FindChild("RightPane").FindChild("Photo").FindChild("Text").GetComponent<TextMesh>().text = "POSTING..";
	
		Facebook.instance.postImage(snapshot, string.Empty, this.PostImageCompleted);
		snapshot = null;
	}

	void PostImageCompleted(string error, object result)
	{
		gui.FindChild("RightPane").FindChild("Photo").gameObject.SetActive(false);

	}

	public override void FacebookLoginOk() {
		this.PostSnapshot();
	}
	/// <summary>
	/// Per-frame game loop. The order matters: the animator state is read first, then player and
	/// ball moves, gestures, camera, spawning, shoot input, HUD, round-end checks and finally the
	/// countdown.
	/// </summary>
	protected override void Tick () {		

		// Counts frames over a 3-second window; lastFPS is the per-second average.
		if(Time.time-this.timeA > 3f) {
			this.lastFPS = (fps+1)/3;
			this.timeA = Time.time;
			this.fps =0;
		}
		else {
			this.fps ++;
		}

		int curState = playerAnimator.GetCurrentAnimatorStateInfo(0).nameHash; 
		float normTime = playerAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime;
		float normRun = normTime % 1f;

		float runtime = playerAnimator.GetCurrentAnimatorStateInfo(0).length;
		
		// Phases from the run cycle and from the distance, used to bob and spin the ball while it
		// is dribbled.
		ballSin = normRun * Mathf.PI + 0.785398f;
		float ballSin2 = ballSin + 0.392699f;
		float remD = (distance * Mathf.PI * 2 * 30)/(44) + Mathf.PI / 2;
		
		float ballCos = Mathf.Cos(ballSin2);
		float ballSin3 = Mathf.Sin(-remD);
	
		Vector3 rootPos = rootBone.localPosition;

		shadow.position = new Vector3(ball.position.x, 0.01f, ball.position.z);
		grassMat.mainTextureOffset = new Vector2(0, -(distance / 4) % 1.0f);

		float rx = (pPos * step - player.position.x);
		// Closes 2 * deltaTime of the gap to the lane each frame, about 3.3% at 60 fps. The
		// remaining gap rx sets a lean of rx * 30 degrees.
		player.position = new Vector3(player.position.x + (pPos * step - player.position.x) * 0.01f * Time.deltaTime * 200f, 0f, -rootPos.z);
		if(doFreekick) {
			player.rotation = Quaternion.Slerp(player.rotation, Quaternion.LookRotation(competitors.position - player.position), 0.1f * Time.deltaTime * 200f);
		} else
		player.rotation = Quaternion.Slerp(player.rotation, Quaternion.Euler(0f, rx * 30, 0f), 0.1f * Time.deltaTime*200f);

		pShadow.position = new Vector3(playerHip.position.x, 0.01f, playerHip.position.z);
		pShadow.localScale = new Vector3(playerRenderer.bounds.size.x * 0.5f , playerRenderer.bounds.size.z * 0.5f, 0f); 
		
		if(!shooting) {			
			// Truncating drops the fractional score built up while running once the player stops.
			if(curState == hashIds.idle || curState == hashIds.freewait) {
				score = (int)( score );
			}
			
			// Dribbling states keep the ball 15% closer each frame to a spot in front of the feet.
			// dz shifts that spot back for turn and shoot and lifts it in an arc for a jump.
			if(curState == hashIds.run || curState == hashIds.turn || curState == hashIds.jump || curState == hashIds.tackle 
		      || (curState == hashIds.trip && normRun < 0.8f )
		      || (curState == hashIds.shoot && normRun < 12.4f)) {

				Vector3 dz = Vector3.zero;
				
				if(curState == hashIds.turn) {
					dz = (Vector3.back * 0.5f + Vector3.right * 0.4f);
				}
				else
				if(curState == hashIds.shoot) {
					dz = 0.1f * Vector3.back;
				}
				else
				if(curState == hashIds.jump) {
					dz = Mathf.Sin(Mathf.Clamp(normRun * 1.5f, 0, 1) * Mathf.PI) * Vector3.up;			
				}

				ball.position = Vector3.Lerp(ball.position, player.position + player.TransformDirection(Vector3.forward) * (0.5f + 0.3f * Mathf.Abs(ballCos)) 
				             + Vector3.up * 0.11f + rootPos.z * Vector3.forward + Vector3.right * 0.15f + dz, 0.15f);

				ball.Rotate((Mathf.Max(0, ballSin3*3) + 6) * Time.deltaTime * 200f, 0, 0);

				// adv is 1.2 * deltaTime. Running modes therefore gain 1.8 m and 4.8 points per
				// second, starting a second after timeStarted.
				float adv = 0.01f * Time.deltaTime * 120f;
				if(SceneBase.gameMode != SceneBase.GameModes.FREEKICK && SceneBase.gameMode != SceneBase.GameModes.TARGET 
				    && Time.time > this.timeStarted + 1f) {
					distance += adv * 1.5f;
					score += adv * 4;
				}
			}
			else if(curState == hashIds.idle || curState == hashIds.trip) {
				// A trip rolls the ball on at a fixed rate. When idle, the rate slows as normTime
				// grows: normTime 1.6 gives 0.005 per step.
				var advs = 0f;		
				if(curState == hashIds.trip) advs = 0.01f;
				else advs = Mathf.Min(0.01f, 0.008f / normTime);

				ball.Translate(0, 0, advs * Time.deltaTime*300f, Space.World);
				ball.Rotate(advs * 500f * Time.deltaTime*300f, 0, 0);
				
			}
			else if(curState == hashIds.freewait && !shooting) {
				// The ball rests beside the foot for the free kick and only twitches while normRun
				// is between 0.48 and 0.65.
				float adv = 0f;
				if(normRun > 0.48f && normRun < 0.65f) {
					adv = Mathf.Sin(normTime*80f+0.1f);
				}
				ball.position = new Vector3(0.1f + pPos * step - Mathf.Cos((player.rotation.eulerAngles.y+90) * Mathf.PI/180)*0.4f, 0.1f, 0.5f + 0.015f*adv);
				ball.Rotate(0.3f*adv*Time.deltaTime*300f, 0, 0);
			}			
			// Leaving the run state clears every action trigger, so the next queued action starts
			// from a clean state.
			if(curState != hashIds.run) {
				
				playerAnimator.SetBool("jump", false);
				playerAnimator.SetBool("samba", false);
				playerAnimator.SetBool("tackle", false);
				playerAnimator.SetBool("turn", false);
				playerAnimator.SetBool("wait", false);
				this.inAction = false;
			}
			else
			if(!this.inAction && paused && !this.gameOver) {
				playerAnimator.SetBool("trip", false);
				this.HoldCompetitors(false);
				this.nextAction = null;
			}
			
			// Queued gestures only take effect during the run state, so a swipe made mid-action is
			// kept until the action finishes.
			if(curState == hashIds.run && this.nextAction != null) {
				DoAction(this.nextAction);
				this.nextAction = null;
			}
			if(!this.ballClicked && Time.timeScale != 0) {
				string act = GetGesture();
				
				if(act != null) nextAction = act;
			}
		} else { 
			score = (int)( score );
		}



		// Dodge scoring, allowed once per action and only past the grace distance. A jump scores
		// over a competitor with intendedAction 0, a tackle under one with 1, and an early turn
		// past one with 2.
		if(!actionScored && distance > dropOn + 6) {
			if(curState == hashIds.jump) {
				if(Physics.Raycast(playerHip.position, Vector3.down + Vector3.forward/2, out hit, 2) && hit.collider.CompareTag("CompBody") && 
				hit.collider.transform.parent.GetComponent<Competitor>().intendedAction == 0 ) {
					
					score += 20;
					actionScored = true;					
					PlayRandomCheer();					
					CreateScoreWin(hit.collider.transform.position, 7);
				}
			} else if(curState == hashIds.tackle) {
				if(Physics.Raycast(playerHip.position, Vector3.up + Vector3.forward/2, out hit, 2) && hit.collider.CompareTag("CompBody") && 
				hit.collider.transform.parent.GetComponent<Competitor>().intendedAction == 1 ) {
					
					score += 20;
					actionScored = true;					
					PlayRandomCheer();					
					CreateScoreWin(hit.collider.transform.position, 7);
				}
			} else if(curState == hashIds.turn && Physics.Raycast(playerHip.position, Vector3.forward * 3 +  Vector3.left * 2, out hit, 3)
			&& normTime < 0.6 && hit.collider.CompareTag("CompBody") && 
				hit.collider.transform.parent.GetComponent<Competitor>().intendedAction == 2 ) {
				
				score += 20;
				actionScored = true;									
				PlayRandomCheer();				
				CreateScoreWin(hit.collider.transform.position, 7);
			}
		}
		
		if(Time.time > this.nextGull) {
			this.nextGull = Time.time + UnityEngine.Random.Range(20f, 40f);
			PlaySound(SoundPlays.GULL);
		}

		// Adds 1/20 s of animation per frame while normRun is below 0.9, which speeds up actions.
		if(inAction) {			
			if(normRun < 0.9f) {
				playerAnimator.Update(1f / 20f);
			}
		}
		
		isSpeeding = false;
		float fov = 60;
		

		if(!shooting) {
			camTrans.rotation = Quaternion.Slerp(camTrans.rotation, Quaternion.LookRotation(rootBone.position + Vector3.up * 0.5f -camTrans.position), 0.04f * Time.deltaTime*200f);
			
			if(curState == hashIds.trip || curState == hashIds.idle || curState == hashIds.standup) {
				camTrans.position = Vector3.Slerp(camTrans.position,new Vector3(-pPos, 1,-1.5f), 0.01f*Time.deltaTime*200f);
			}
			else {
				// The wide 80-degree view and the shoot button go together. They need the player
				// past shootDistance, past the grace distance and not in the free-kick wait.
				isSpeeding = distance > shootDistance && distance > dropOn + 6 && curState != hashIds.freewait;
				if(isSpeeding) {
					fov = 80;
				}
				camTrans.position = Vector3.Slerp(camTrans.position, rootBone.position + (rootBone.position - competitors.position).normalized * 2f + Vector3.up * 0.9f, 0.01f*Time.deltaTime*200f);
			}
		}
		else {
			var cp = camTrans.position;

			// After a goal outside target mode, the camera looks at the goal from 5 m back for 3
			// s, then swings to the celebrating player.
			if(this.goalState == 2 && SceneBase.gameMode != SceneBase.GameModes.TARGET) {
				if(Time.time > this.goalAt + 3) {
					cp = Vector3.Slerp(cp, player.position+ Vector3.forward * 4 + Vector3.left*3 + Vector3.up * 2, 0.03f * Time.deltaTime * 300f);
					camTrans.rotation = Quaternion.Slerp(camTrans.rotation, Quaternion.LookRotation(rootBone.position + Vector3.down * 0.1f  -cp), 0.04f * Time.deltaTime * 50f);
				} else {
					cp = Vector3.Slerp(cp, competitors.position + Vector3.back * 5 +Vector3.down * 0.35f, 0.02f * Time.deltaTime * 100f);
					camTrans.rotation = Quaternion.Slerp(camTrans.rotation, Quaternion.LookRotation(competitors.position -cp), 0.02f * Time.deltaTime * 100f);
				}
			}
			else {
				if(this.goalState == 1) {
					if(ball.rigidbody.velocity.magnitude > 6 ) {
						fov = 80;
					}
				}
				var bpr = ball.position;
				// Follows the ball while staying within 3 m of the player sideways and at least 3
				// m short of the competitors root in z.
				cp = Vector3.Slerp(cp, new Vector3(Mathf.Clamp(bpr.x, player.position.x - 3f, player.position.x + 3f), 
				                                   bpr.y,
				                                   Mathf.Min(competitors.position.z - 3f, bpr.z)), 0.005f * Time.deltaTime * 200f);
				camTrans.rotation = Quaternion.Slerp(camTrans.rotation, Quaternion.LookRotation(ball.position -cp), 0.005f * Time.deltaTime * 200f);
			}

			camTrans.position = new Vector3(cp.x, Mathf.Clamp(cp.y, 0.3f, 2f), cp.z); 
		}
		
		// Portrait screens get 20 extra degrees of view.
		if(Screen.height > Screen.width){
			fov += 20;
		}

		mainCam.fieldOfView = Mathf.Lerp(mainCam.fieldOfView, fov, 0.05f);

		// A new competitor is placed each time distance passes distanceSpawn, which Spawn itself
		// moves forward.
		if(!paused && distance > distanceSpawn && SceneBase.gameMode != SceneBase.GameModes.FREEKICK && SceneBase.gameMode != SceneBase.GameModes.TARGET) {
			Spawn(Mathf.Max(0, 60 - distance));	
		}
		
		if(!paused && !shooting && !doFreekick && distance < dropOn + 6 && !gameOver && SceneBase.gameMode != SceneBase.GameModes.FREEKICK && SceneBase.gameMode != SceneBase.GameModes.TARGET) {
			shieldRenderer.enabled = true;
			shieldTr.rotation = Quaternion.Euler(Time.time*231, 0, Time.time*363);
		}
		else {
			shieldRenderer.enabled = false;
		}
		// The stadium follows distance, capped at -65 in freekick and target modes and -60
		// otherwise. For example, distance 50 gives -30.
		stadium.position = new Vector3(0,0,Mathf.Max(SceneBase.gameMode == SceneBase.GameModes.TARGET || SceneBase.gameMode == SceneBase.GameModes.FREEKICK ? -65f : -60, 20-distance));
		
		if(shooting) {
			isSpeeding = false;
		}

		// Scale factor for the shoot button; 0 hides it and blocks presses.
		float a = 0f; // alpha

		// The free-kick button appears once the wait animation reaches 10% and the one-second
		// delay has passed. The whistle sounds once per round, and only in running modes.
		if(doFreekick && curState == hashIds.freewait && normRun >= 0.1f) {
			if(Time.time > gameStarted + (SceneBase.isPro ? 0f : 1f)) {
				a = buttonSize;

				if(!this.freekickWhistle) {
					this.freekickWhistle = true;					
					if(SceneBase.gameMode != SceneBase.GameModes.FREEKICK && SceneBase.gameMode != SceneBase.GameModes.TARGET) {
						PlaySound(SoundPlays.WHISTLE);
					}
				}
			}
		}
		
		if(isSpeeding && !shooting && goalState == 0) {
			a = buttonSize;
		}
		
		// A press counts only on the visible shoot button. Its height on the button is kept for
		// the kick's lift, and timeBallClicked is reset to mark that no drag has started.
		if(Input.GetMouseButtonDown(0)) {
			string key = GetMouseCollider();
			if((key == "Shoot") && a > 0) {
				this.ballClicked = true;
				this.clickStartOn = Input.mousePosition;
				touchPos =-(hit.point-ballT.position).y / ballT.lossyScale.y;
				timeBallClicked = DateTime.MinValue;
			}
			else {
				this.ballClicked = false;
			}
		}
		else if(Input.GetMouseButtonUp(0) || Input.GetKeyDown(KeyCode.Escape)) {
			var key = GetMouseCollider();

			// The menu button toggles the menu and freezes or resumes time. It is ignored once the
			// round has ended.
			if(!this.gameOver && key == "Button") {
				var isShowing = gui.FindChild("MenuBack").gameObject.activeSelf;
				gui.FindChild("MenuBack").gameObject.SetActive(!isShowing); 
				gui.FindChild("TargetMenu").gameObject.SetActive(false);				
			
				if(!isShowing) {
					Time.timeScale = 0;
				}
				else {
					Time.timeScale = 1;
					gui.FindChild("Help").gameObject.SetActive(false);
				}
				this.nextAction = null;
				this.escapeAction = "Back";						
			} 
			if(key == "Profile") {
				if(gui.FindChild("Help").gameObject.activeSelf) {
					gui.FindChild("Help").gameObject.SetActive(false);
					this.escapeAction = "Back";
				} else {
					gui.FindChild("Help").gameObject.SetActive(true);
					this.escapeAction = "Profile";
				}
			}
			if(key == "Back") {
				this.restart= false;
				Time.timeScale = 1;
				this.nextAction = null;
				gui.FindChild("MenuBack").gameObject.SetActive(false);
				LoadNewLevel("Menu", 0.2f);
			}
			// Reloads this scene with restart set, closing any open menu or finish panel first.
			if(key == "Restore") {
				this.restart= true;
				Time.timeScale = 1;
				this.nextAction = null;
				gui.FindChild("MenuBack").gameObject.SetActive(false);
				gui.FindChild("TargetFinish").gameObject.SetActive(false);
				LoadNewLevel("Game", 0.2f);
			}
			// With a screenshot available, it posts straight away if signed in. Otherwise it signs
			// in first, and FacebookLoginOk then posts.
			if(key == "Multiplayer" && this.snapshot != null) { 

				if(SceneBase.fbObject.isValid) {
					this.PostSnapshot();
				} else {
					SceneBase.fbObject.SignOnFacebook();
				}
			}
			if(this.b != null) {
				ballClicked = false;
			}
		}
		// Running modes give fire after 70 m as long as the player ran more than 20 m since the
		// last foul or kick.
		if(!shooting && SceneBase.gameMode != SceneBase.GameModes.FREEKICK && SceneBase.gameMode != SceneBase.GameModes.TARGET) {
			if(distance > 70 && distance - dropOn > 20) {
				if(!hasFire) {
					hasFire = true;
				}
			}
			else {
				if(hasFire) {
					hasFire = false;
				}
			}
		}
		if(this.ballClicked) {
			var clickDistanceV = Input.mousePosition - this.clickStartOn;
			var flickDirection = clickDistanceV.normalized;
			var scr = new Vector3(Screen.width, Screen.height, 0);
			var flickDistance = clickDistanceV.magnitude;
			var flickAngle = Mathf.Atan2(flickDirection.y, flickDirection.x);

			var hasFlicked = false;

			if(Input.touchCount > 0) {
				// Touch speed is the per-frame movement divided by the screen diagonal and the
				// frame time. On release the whole drag is also counted as one frame's movement.
				maxFlickSpeed = Mathf.Max(maxFlickSpeed, Input.touches[0].deltaPosition.magnitude / scr.magnitude / Input.touches[0].deltaTime);

				if(Input.touches[0].phase == TouchPhase.Ended) {
					maxFlickSpeed = Mathf.Max(maxFlickSpeed, clickDistanceV.magnitude / scr.magnitude / Input.touches[0].deltaTime);

					hasFlicked = true;
				}
			}
			
			// Kicks only before any shot, after the drag has started, and with some speed
			// recorded. It also needs a drag longer than 1/40 of the diagonal or a finished touch.
			if(goalState == 0 && timeBallClicked != DateTime.MinValue && maxFlickSpeed > 0) {
				if(clickDistanceV.magnitude > scr.magnitude / 40 || hasFlicked) {
					this.goalState = 1;

					// For example, maxFlickSpeed 1 at 60 fps gives 4.17 + 10.5 = 14.67, capped to
					// 14. A speed of 0.2 gives 11.33, raised to 12.
					var shootSpeed = Mathf.Clamp(maxFlickSpeed * Time.deltaTime * 250f + 10.5f , 12f, 14f);
					// touchPos 0 gives 0.55. Only touchPos between -0.3 and 0.3 changes the lift,
					// since the result is clamped to 0.4 to 0.7.
					var scaleY = Mathf.Clamp(0.55f + touchPos/2, 0.4f, 0.7f);
					// A flick straight to the right gives x = 0.65, capped to 0.5. The vector is
					// scaled by the speed and turned to the player's facing.
					var vector = new Vector3(Mathf.Clamp( flickDirection.x * 0.65f, -0.5f, 0.5f), scaleY, 1f) * shootSpeed;
										
					vector= Quaternion.Euler(0, player.rotation.eulerAngles.y, 0f) * vector;

					timeBallClicked = System.DateTime.Now;
					nextAction = "shoot";

					playerAnimator.SetBool("freekick", false);
					playerAnimator.SetBool("over", false);
					playerAnimator.SetBool("trip", false);
					playerAnimator.SetBool("shoot", true);
					
					ball.parent = null;
					ball.FindChild("Fireball").GetComponent<ParticleEmitter>().emit = hasFire;
					
					// Each kick adds a new Rigidbody. The reposition coroutines and BallKept
					// remove it again.
					var r = ball.gameObject.AddComponent<Rigidbody>();
					r.collider.enabled = true;
					r.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
					r.interpolation = RigidbodyInterpolation.Interpolate;
					r.drag = 0.01f;
					r.angularDrag = 0.1f;
					
					// The ball is lifted to 0.2 and nudged 0.5 forward before the impulse.
					ball.position = new Vector3(ball.position.x, 0.2f, ball.position.z+0.5f);
					r.AddForce(vector, ForceMode.Impulse);
					r.AddTorque(shootSpeed * 1000f, flickDirection.x * 100f, flickDirection.x * 30f, ForceMode.Impulse);

					this.b = ball.gameObject.AddComponent<Ball>();
					this.b.tGoal = stadium.FindChild("Goal");
					
					shooting = true;

					goalState = 1;
					
					HoldCompetitors(false);

					dropOn = distance;

					shootAngle = flickAngle;

					this.PlaySound(SoundPlays.KICK);
					
				}
			}
			
			if(this.b != null) {
				// Spin is -4 times the sine of the turn since the kick. Dragging on in the same
				// direction gives 0; a 90-degree counterclockwise turn gives -4.
				var def = (Mathf.PI/2 + (flickAngle - shootAngle));
				
				this.b.forceSpining = Mathf.Cos(def) * 4;
			}
			
			// This runs after the kick check, so the kick always happens at least one frame after
			// the drag starts. Restarting the origin and the peak speed here measures only the
			// drag itself.
			if(clickDistanceV.magnitude > scr.magnitude / 40 && timeBallClicked == DateTime.MinValue ) {
				timeBallClicked = System.DateTime.Now;
				this.clickStartOn = Input.mousePosition;
				this.maxFlickSpeed = 0;
			}
		}

		if(this.b != null && shooting) {
			// Spin control and the button end 1.5 s after the kick.
			if((System.DateTime.Now - this.timeBallClicked).TotalSeconds > 1.5f) {
				a = 0;
				this.b.forceSpining = 0;
				ballClicked = false; 
			}

		}
		if(a == 0) { 
			shootFire.emit = false;
		} else {
			shootFire.emit = hasFire;
		}
		// The button pulses with sin(12t) around buttonSize * 0.07, all scaled by a.
		ballT.localScale = a * (buttonSize * 0.07f + 0.005f * Mathf.Sin(Time.time*12)) * Vector3.one;
		
		if(goalState >= 4) {
			if(ball.parent != null && keeper != null) {
				// While the keeper holds the ball, it eases toward the point between the keeper's
				// hands.
				ball.position = Vector3.Slerp(ball.position, (keeper.leftHand.position+keeper.rightHand.position) / 2f, 0.1f);
			}
		}
		
		
		DrawDistance();
		// HUD time updates every 0.2 s, and every frame while time is frozen, because Time.time
		// does not advance then.
		if(Time.time > lastTimeUpdate || Time.timeScale == 0) {
			lastTimeUpdate = Time.time + 0.2f;
			DrawTime();
		}

		
		// Runs once per round, when the first outcome from 2 to 9 appears. Play is frozen and
		// competitors are held. Then each mode picks either the next round or the end menu.
		if(goalState > 1 && !gameOver && goalState < 10) {
			gameOver = true;
			paused = true;
			dropOn = distance;			
			
			a = 0;
			isSpeeding = false;
			doFreekick = false;
			HoldCompetitors(true);
			
			playerAnimator.SetBool("over", true);
			playerAnimator.SetBool("freekick", true);	
			
			if(ball.parent == player.parent) {
				ball.parent = null;
			}
			
			// In freekick mode, anything but a goal costs a life. At zero lives the game ends.
			// Otherwise the next kick comes 5 s after a goal or 2 s after a miss.
			if(SceneBase.gameMode == SceneBase.GameModes.FREEKICK) {
				if(goalState != 2) {
					lives --;
					if(lives <= 0) {
						goalState = 10;
						StartCoroutine(ShowMenuDelayed());
						PlaySound(SoundPlays.WHISTLE);
					}
				}
				if(goalState < 10) {
					StartCoroutine(RePosFreekick(goalState == 2 ? 5f : 2f));
				}
			} else 	
			if(SceneBase.gameMode == SceneBase.GameModes.TARGET) {
				// In target mode only state 5 ends the game: a finish panel if the target score
				// was reached, the end menu if not. Any other outcome sets up the next layout
				// after 1.25 s.
				if(goalState == 5) {
					goalState = 10;
					if(score < targetScore) {
						StartCoroutine(ShowMenuDelayed());	
					} else {
						StartCoroutine(ShowFinishDelayed());
					}
					PlaySound(SoundPlays.WHISTLE);
				} else {
					StartCoroutine(RePosTarget(1.25f));
				}
			} else {
				StartCoroutine(ShowMenuDelayed());	
			}
		}
		
		// countdown
		if(this.doCountDown) {
			// Each step lasts 0.75 s, shrinking from 0.375 to 0 and moving the texture a quarter
			// per step. Three seconds give four steps; target mode stops after 2 s.
			var cnt = Time.time - this.gameStarted;
			if(cnt < (SceneBase.gameMode == SceneBase.GameModes.TARGET ? 2f : 3f)) {
				countDown.localScale = Vector3.one * (0.75f - cnt % 0.75f) / 2f;
				countDown.renderer.material.mainTextureOffset = new Vector2(0, (int)(cnt / 0.75f)/4f);
			} else {
				this.doCountDown = false;
				this.StartNewGame();
				countDown.gameObject.SetActive(false);
				gui.FindChild("TargetMenu").gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Shows the score on five digit quads. The units offset is 0.9 - digit/10, so 347 gives 0.2.
	/// The higher digits skip the modulo, so their offsets differ from that formula by a whole
	/// number. Leading zeros are hidden by shrinking the texture scale to 0.001.
	/// </summary>
	void DrawDistance() {

		int val = (int)score;
		float x, y, z, x1, x2;
		x = 0.9f - (int)(score % 10)/ 10f;
		y = 0.9f - (val / 10)/ 10f;
		x1 = 0.9f - (val / 100)/ 10f;
		x2 = 0.9f - (val / 1000)/ 10f;
		z = 0.9f - (val / 10000)/ 10f;
		
		numbers[0].mainTextureOffset = new Vector2(0, x);
		numbers[1].mainTextureOffset = new Vector2(0, y);
		numbers[2].mainTextureOffset = new Vector2(0, x1);
		numbers[3].mainTextureOffset = new Vector2(0, x2);
		numbers[4].mainTextureOffset = new Vector2(0, z);
		
		numbers[1].mainTextureScale = new Vector2(1,val < 10 ? 0.001f : 0.1f);
		numbers[2].mainTextureScale = new Vector2(1,val < 100 ? 0.001f : 0.1f);
		numbers[3].mainTextureScale = new Vector2(1,val < 1000 ? 0.001f : 0.1f);
		numbers[4].mainTextureScale = new Vector2(1,val < 10000 ? 0.001f : 0.1f);

	}

	/// <summary>
	/// Draws lives or time on textures with 16 rows. Two lives give an offset of 0.9375 - 2/16 =
	/// 0.8125. Running out of lives outside a free-kick wait sets goalState 5.
	/// </summary>
	void DrawTime() {
		if(SceneBase.gameMode == SceneBase.GameModes.ARCADE || SceneBase.gameMode == SceneBase.GameModes.FREEKICK) {
			if(SceneBase.gameMode == SceneBase.GameModes.ARCADE) {
				livesM[2].mainTextureOffset = new Vector2(0, 0.125f);		
			} else {
				livesM[2].mainTextureOffset = new Vector2(0, 0.0625f);		
			}
			livesM[1].mainTextureOffset = new Vector2(0, 0.1875f);
			
			var advl = 0.9375f - Mathf.Max(0, lives) / 16f;
			
			livesM[0].mainTextureOffset = new Vector2(0, advl);
			
			if(!doFreekick && lives <= 0 && goalState < 2) {
				goalState = 5;
			}
		}
		if(SceneBase.gameMode == SceneBase.GameModes.TIME_ATTACK || SceneBase.gameMode == SceneBase.GameModes.TARGET) {
			TimeSpan timeLeft = TimeSpan.Zero;
			if(SceneBase.gameMode == SceneBase.GameModes.TIME_ATTACK || SceneBase.gameMode == SceneBase.GameModes.TARGET) {
				// Time left comes from runTime and gameStarted, not timeToGo. For example, 75 s
				// gives 1:15: minute offset 0.875, seconds units 0.625 and tens 0.875.
				var m = (int)(runTime - (Time.time - gameStarted));
				timeLeft = new TimeSpan(0, m / 60, m % 60);
			}
			int min = Mathf.Max(0, timeLeft.Minutes);
			int sec = Mathf.Max(0, timeLeft.Seconds);
			var x = 0.9375f - (min % 10)/ 16f;
			var y = 0.9375f - (sec % 10)/ 16f;
			var z = 0.9375f - (sec / 10)/ 16f;
			
			
			times[0].mainTextureOffset = new Vector2(0, y);
			times[1].mainTextureOffset = new Vector2(0, z);
			times[2].mainTextureOffset = new Vector2(0, x);


			// The separator blinks each half second while play runs. The warning quad blinks in
			// the last 15 seconds.
			if(!paused && Time.time % 1.0f < 0.5f) {
				times[3].mainTextureOffset = new Vector2(0, 0);
			} else {
				times[3].mainTextureOffset = new Vector2(0, 0.3125f);
			}

			if(timeLeft.TotalSeconds < 15 && Time.time % 1.0f > 0.5f) {
				times[4].mainTextureOffset = new Vector2(0, 0);
			} else {
				times[4].mainTextureOffset = new Vector2(0, 0.25f);
			}
			
			// out of time
			if(timeLeft.TotalSeconds <= 0 && goalState < 2) {
				goalState = 5;
			}
		}

		
	}

	
	/// <summary>
	/// Places one competitor at atDepth behind the competitors root and sets the next spawn point.
	/// For example, at distance 100, 160/101 = 1.58, so the next spawn is 1.43 to 1.74 m ahead.
	/// Lanes cycle 1, -1, 0 starting from lastSpawnAt 0. Past 25 m the lanes spread six times wider
	/// and outer targets are scaled by 2 to 3.
	/// </summary>
	GameObject Spawn(float atDepth){
		
		distanceSpawn = distance + Mathf.Clamp(160f/(distance+1f), 1f, 2f)*UnityEngine.Random.Range(0.9f, 1.1f);
		var lp = lastSpawnAt + 1;
		if(lp == 2) lp = -1;
		
		this.lastSpawnAt = lp;
		var tp = lp;
		if(distance > 25) { 
			lp = lp * 6;
			if(tp != 0) {
				tp = tp * UnityEngine.Random.Range(2f, 3f);
			} else {
				tp = UnityEngine.Random.Range(-1, 2);
			}
		}
		
		GameObject comp ;			
		// The lateral direction flips once distance passes 20.
		var vec = competitors.position + atDepth * Vector3.back + lp * step * Vector3.right * (distance > 20 ? -1 : 1);
		if(compets.Count > 0) {
			comp = (GameObject)compets[0];
			compets.RemoveAt(0);	
			comp.transform.position =  vec;
			comp.transform.rotation = Quaternion.identity;
			comp.SetActive(true);
		}
		else {
			comp = (GameObject)Instantiate(competitorFab, vec, Quaternion.identity );
		}
		comp.transform.parent = competitors;
		
		// The index is 0 to 2, so compTextures needs at least three entries. clothed 0 hides both
		// optional meshes; 1 or 2 shows one of them.
		int textureIndex = UnityEngine.Random.Range(0, 3);			
		
		comp.transform.FindChild("polySurface9").renderer.material.mainTexture = compTextures[textureIndex];
		comp.transform.FindChild("polySurface4").renderer.material.mainTexture = compTextures[textureIndex];
		comp.transform.FindChild("polySurface8").renderer.material.mainTexture = compTextures[textureIndex];
		
		int clothed = UnityEngine.Random.Range(0, 3);	
		
		comp.transform.FindChild("polySurface4").gameObject.SetActive(clothed == 1);
		comp.transform.FindChild("polySurface8").gameObject.SetActive(clothed == 2);

		var comc = comp.GetComponent<Competitor>();
		comc.target = new Vector3(tp * step , 0, -4);
		comc.ReTarget();
		
		return comp;
	}
	/// <summary>
	/// Turns touches into at most one gesture per swipe. A move longer than 1/20 of the shorter
	/// screen side counts: 36 px on a 720-px side. A slope over 1.25 gives jump or slip, under 0.8
	/// gives right or left, and anything in between is ignored. A touch that ends near its start is
	/// a turn. A touch that starts on the shoot button gives no gesture.
	/// </summary>
	string GetGesture() {
		string response = null;
		
		if(Input.touchCount > 0) {	
			float sizeToDetect = Mathf.Min(Screen.width, Screen.height) / 20;	
			
			var ctr= 0;
			while(ctr < Input.touchCount)
			{	
				if(Input.touches[ctr].phase == TouchPhase.Began) {
					touchStart = Input.touches[ctr].position;
					touchReleased = true;
					var key = GetMouseCollider();
					if(key == "Shoot") {
						touchReleased = false;
					}
				}
				
				else if(touchReleased && Input.touches[ctr].phase == TouchPhase.Moved) {
					Vector2 position = Input.touches[ctr].position;
					
					var dif = position- touchStart;
					var slope = Mathf.Abs(dif.y/(dif.x == 0? 1 : dif.x));
					
					if(slope > 1.25) { // y/x
						if(Mathf.Abs(dif.y) > sizeToDetect) response = 
							dif.y > 0 ? "jump" : "slip";						
					}
					else
					if(slope < 0.8) {
						if(Mathf.Abs(dif.x) > sizeToDetect) response = 
							dif.x > 0 ? "right" : "left";
					}					
					// Once a gesture is found, the rest of that touch is ignored until a new touch
					// begins.
					if(response != null) {
						touchStart = Input.touches[ctr].position;
						touchReleased = false;
					}
					
				}
				else if(touchReleased && Input.touches[ctr].phase == TouchPhase.Ended) {
					var position = Input.touches[ctr].position;
					
					var dif = position - touchStart;
					
					if(dif.magnitude < sizeToDetect)response = "turn";
						
				}
				ctr++;
			}
		}
		return response;
	}
	
	/// <summary>
	/// Nothing happens during an action or while paused. Turn also moves one lane right, the same
	/// as right. Lanes stay between -1 and 1.
	/// </summary>
	void DoAction(string command) {
		if(!inAction && !paused) {
			if(command == "turn") {
				inAction = true;
				actionScored = false;
				playerAnimator.SetBool("turn", true);			
			}
			if(command == "slip") {
				inAction = true;
				actionScored = false;
				playerAnimator.SetBool("tackle", true);
			}
			if(command == "jump") {
				inAction = true;
				actionScored = false;
				playerAnimator.SetBool("jump", true);
			}		
			if(command == "shoot") {
				inAction = true;
				playerAnimator.SetBool("shoot", true);
			}
			if(command == "samba")
			{
				playerAnimator.SetBool("samba", true);	
				gameMusic.Stop();
				PlaySound(SoundPlays.SAMBA);
				samba.time = 3;
			}
			if(command == "left" && pPos > -1)  pPos -= 1;
			if(command == "right" || command == "turn")  {
				if( pPos < 1)   {
					pPos += 1;
				}
			}
		}
		
	}
	
	/// <summary>
	/// Handles a foul with a competitor, outside the grace distance and never during a shot. It
	/// costs a life and 50 points, floored at zero, so a score of 30 becomes 0. It forces a free
	/// kick for ARCADE past 60 m on the last life and for TIME_ATTACK with under 20 s left;
	/// otherwise competitors are held.
	/// </summary>
	public void Collided(string tag, GameObject collider) {
		if(!shooting && tag == "Comp" && !paused && distance > dropOn + 6) { // extra 6 meters grace
			dropOn = distance;
			this.nextAction = null;
			
			playerAnimator.SetBool("trip", true);
			playerAnimator.SetBool("jump", false);
			playerAnimator.SetBool("tackle", false);
			playerAnimator.SetBool("turn", false);
			
			// back to running
			playerAnimator.SetBool("shoot", false);
			playerAnimator.ForceStateNormalizedTime(0f);
			playerAnimator.Update(1);
			
			// make collider fall over
			collider.transform.parent.parent.parent.parent.GetComponent<Animator>().SetBool("trip" ,true);
			
			// pause for a couple of moments with people rolling and stuff.. 
			
			PlaySound(SoundPlays.WHISTLE);
			
			PlaySound(SoundPlays.FAUL);
			lives = Mathf.Max(0, lives - 1);
			score = Mathf.Max(0, score-50);
			
			CreateScoreWin(player.position,5);
			
			inAction = true;
			paused = true;

			TimeSpan timeLeft = TimeSpan.Zero;
			if(SceneBase.gameMode == SceneBase.GameModes.TIME_ATTACK) {
				var m = (int)(runTime - (Time.time - gameStarted));
				timeLeft = new TimeSpan(0, m / 60, m % 60);
			}

			if((distance > shootDistance && SceneBase.gameMode == SceneBase.GameModes.ARCADE && lives== 0) ||
				(SceneBase.gameMode == SceneBase.GameModes.TIME_ATTACK && timeLeft.TotalSeconds < 20)) {
				playerAnimator.SetBool("freekick", true);
				playerAnimator.SetBool("over", true);
				doFreekick = true;
				freekickAt = Time.time + 6f;
				this.BarageCompetitors();
			}
			else {
				HoldCompetitors(true);
			}
		}
	}

	/// <summary>
	/// Releasing only acts if play is currently held, while holding always runs. Each competitor
	/// gets its index.
	/// </summary>
	public void HoldCompetitors(bool hold) {
		if(paused != hold || hold) {
		paused = hold;
			for(int cnt = 0;cnt < competitors.childCount;cnt ++) {
				competitors.GetChild(cnt).GetComponent<Competitor>().HoldResume(hold, cnt);
			}
		}
	}
	
	/// <summary>
	/// Builds a five-player wall 6 m in front of the player, reusing competitors with z above 10
	/// and spawning the rest. With two reused, m goes from -2 to 0, and the loop spawns three more.
	/// (m + advy) / 2 is integer division, so -3 gives -1.
	/// </summary>
	public void BarageCompetitors() {
		
		paused = true;
		int m = -2;
		
		var advy = UnityEngine.Random.Range(-3, 3);
		
		for(int cnt = 0;cnt < competitors.childCount;cnt ++) {
			if(competitors.GetChild(cnt).position.z > 10) {
				var advv = player.position + Vector3.forward * 6 + Vector3.right * (m+advy)/2;
				competitors.GetChild(cnt).GetComponent<Competitor>().Barage(advv);
				m++;
			}
		}
		
		for(int cnt = m+2;cnt < 5; cnt++) {
			var advv = player.position + Vector3.forward * 6 + Vector3.right * (m+advy)/2;
			var competitor = Spawn(Mathf.Max(0, 50 - distance));
			
			competitor.GetComponent<Competitor>().Barage(advv);
			m ++;
		}
		
		// Pro free kicks instead scatter every competitor about 12 m ahead of the player.
		if(SceneBase.isPro && SceneBase.gameMode == SceneBase.GameModes.FREEKICK) {
			for(int cnt = 0;cnt < competitors.childCount;cnt ++) {
				competitors.GetChild(cnt).position = new Vector3((advy + UnityEngine.Random.Range(-4f, 4f))/2, 0, player.position.z+12);
			}			
		}
		
		keeper.Execute("direct", 0f, Vector3.zero);
	}
	
	/// <summary>
	/// Waits for the end of the frame so ReadPixels captures the finished image. It copies a
	/// centred square-based crop: 1280x720 gives 720x576 starting at (280, 72). The image is kept
	/// as PNG for sharing and shown in the photo panel.
	/// </summary>
	IEnumerator GetScreenshot () {
		
		this.PlaySound(SoundPlays.CAMERA);
		yield return new WaitForEndOfFrame();
		
		var size = Mathf.Min(Screen.width, Screen.height);
		var height = (int)(size * 0.8f);
		// Create a texture the size of the screen, RGB24, no mipmaps.
		var tex = new Texture2D(size,height, TextureFormat.RGB24, false);
		// Read Screen contents into the texture
		tex.ReadPixels(new Rect((Screen.width - size)/2, (Screen.height-height)/2, size,height), 0, 0, false);
		
		// Encode texture into png
		this.snapshot = tex.EncodeToPNG(); 
		tex.Apply();

		gui.FindChild("RightPane").FindChild("Photo").FindChild("Picture").renderer.material.mainTexture = tex;

		gui.FindChild("RightPane").FindChild("Photo").gameObject.SetActive(true);
	}
	
	
	/// <summary>
	/// Counts only while the ball is in flight and never in target mode. Running modes take a
	/// screenshot and celebrate, and the score doubles, or triples with fire. Freekick adds 20, or
	/// 40 with fire.
	/// </summary>
	public void Goal(){
		if(this.goalState == 1 && SceneBase.gameMode != SceneBase.GameModes.TARGET) { 
			PlaySound(SoundPlays.GOAL);
			PlaySound(SoundPlays.WHISTLE);
			if(SceneBase.gameMode != SceneBase.GameModes.FREEKICK && SceneBase.gameMode != SceneBase.GameModes.TARGET) {
				StartCoroutine(GetScreenshot());

				playerAnimator.SetBool("shoot", false);
				playerAnimator.SetBool("samba", true);
				
				gameMusic.Stop();
				PlaySound(SoundPlays.SAMBA);
				
				playerAnimator.Update(8);				
			}
			goalState = 2;
			goalAt = Time.time;
	
			if (SceneBase.gameMode == SceneBase.GameModes.FREEKICK || SceneBase.gameMode == SceneBase.GameModes.TARGET) {
				if(hasFire) {
					CreateScoreWin(mainCam.transform.TransformPoint(Vector3.forward*3), 6).parent = mainCam.transform;
					score += 40;
				}
				else {
					CreateScoreWin(mainCam.transform.TransformPoint(Vector3.forward * 3), 7).parent = mainCam.transform;
					score += 20;
				}
			}
			else
			{
				if(!hasFire) {
					CreateScoreWin(mainCam.transform.TransformPoint(Vector3.forward * 3), 4).parent = mainCam.transform;
					score*=2;
				}
				else {
					CreateScoreWin(mainCam.transform.TransformPoint(Vector3.forward * 3), 3).parent = mainCam.transform;
					score*=3;
				}
			}
		}
	}
	/// <summary>
	/// The first target in a shot is worth 20 and each later one 40, times the streak factor
	/// clamp(freekickCounter + 1, 1, 3). A second target on a 1-goal streak gives 80. Each hit adds
	/// 2 s of time but leaves gameStarted at least 5 s in the past.
	/// </summary>
	public void TargetHit() {
		targetCounter ++;

		if(SceneBase.sounds != 0) AudioSource.PlayClipAtPoint(this.woosh, player.position, 0.5f);

		var tr = CreateScoreWin(ball.position, targetCounter > 1 ? 6 : 7);
		tr.Translate(0, ball.position.y, 0);
		tr.GetComponent<ScoreUp>().scale = 2;

		if(freekickCounter > 0) {
			tr = CreateScoreWin(ball.position, freekickCounter < 2 ? 4 : 3);
			tr.Translate(0, ball.position.y - 0.6f, 0);
			tr.GetComponent<ScoreUp>().scale = 2;
		}

		score += (targetCounter > 1 ? 20*2 : 20)*Mathf.Clamp(freekickCounter+1, 1, 3);

		gameStarted = Mathf.Min(Time.time-5f, gameStarted + 2); 

		// Reaching the target ends the run once and saves the next level, capped at 99.
		if(score >= this.targetScore && !this.levelPlused) {
			this.levelPlused = true;
			goalState = 5;
			PlayerPrefs.SetInt("LastLevel", Mathf.Min(99, levelNo+1));
		}
	}
	public void Missed() {
		// Only a ball in flight counts as missed. Heavy drag stops it, and hitting any target
		// still counts as a goal.
		if(camTrans != null && goalState == 1) {			
			ball.rigidbody.angularDrag = 2f;
			ball.rigidbody.drag = 2f;
			goalState = targetCounter > 0 ? 2 : 3;
			ballClicked = false; 
		}
	}
	public void VeryClose(){
		// Plays the near-miss sound once per scene and never in target mode.
		if(!wasClose && SceneBase.gameMode != SceneBase.GameModes.TARGET) {
			wasClose = true;
			this.PlaySound(SoundPlays.MISSED);
			ballClicked = false; 
		}
	}
	public void BallHit() {
		ballClicked = false;
	}

	public void BallKept(){
		// Does nothing after a goal or a save, or in target mode. The ball moves into the keeper's
		// left hand without physics.
		if(goalState != 4  && goalState != 2 && SceneBase.gameMode != SceneBase.GameModes.TARGET) {
			goalState = 4;
			ball.parent = keeper.leftHand;
			
			Ball b = ball.GetComponent<Ball>();
			if(b != null) {
				Destroy(b);
				PlaySound(SoundPlays.MISSED);
			}
			Destroy(ball.rigidbody);
			keeper.KeepBall();
			ballClicked = false; 			
		}
	}
	
	/// <summary>
	/// Picks a dive from where the ball will arrive. Beyond 1.8 m the keeper dives to that side, or
	/// catches high if the ball is above 1.8 m (left) or 1.6 m (right) and within 2.2 m. Otherwise
	/// the catch is low or high at the 1 m mark. For example, (-2.5, 1) gives catchright -0.015 and
	/// (0.5, 0.5) gives catch 0.02.
	/// </summary>
	public void TriggerKeeper(Vector3 target) {
		if(keeper != null) {
			if(target.x < -1.8f) {
				if(target.y < 1.8f || target.x < -2.2f) {
					keeper.Execute("catchright", target.x < -2.2f ? -0.015f : 0.010f, target);
				} else {
					keeper.Execute("catchhigh", -0.03f, target);
				}
			} else
			if(target.x > 1.8f) {
				if(target.y < 1.6f || target.x > 2.2f) {
					keeper.Execute("catchleft", target.x > 2.2f ? 0.015f : -0.010f, target);
				} else {
					keeper.Execute("catchhigh", 0.03f, target);
				}				
			} else
			if(target.x <= 0) {
				keeper.Execute(target.y < 1f ? "catch" : "catchhigh", (target.x < -0.2f ? -0.02f : 0f), target);						
			} else
			if(target.x > 0) {
				keeper.Execute(target.y < 1f ? "catch" : "catchhigh", (target.x > 0.2f ? 0.02f : 0f), target);	
			}
		}
	}
	/// <summary>
	/// Parks a competitor for reuse by Spawn.
	/// </summary>
	public void PutCompInQueue(GameObject go) {
		go.transform.parent = null;
		go.SetActive(false);
		compets.Add(go);
	}
	
	/// <summary>
	/// The popup sits at height 0.5 and shows texture row type * 0.125. Types in use here are 1 to
	/// 7. Every type except 8 also pulses the score HUD unless it is already pulsing.
	/// </summary>
	Transform CreateScoreWin(Vector3 position, int type) {
		var tr = ((GameObject)Instantiate(scoreFab, new Vector3(position.x, 0.5f, position.z), Quaternion.identity));

		tr.renderer.material.mainTextureOffset = new Vector2(0, type * 0.125f);
		var distOb = gui.FindChild("RightPane").FindChild("Distance");
		if(type != 8  && distOb.GetComponent<PopupButton>() == null) {
			distOb.gameObject.AddComponent<PopupButton>().popupDelay = 0.1f;
		}
		
		return tr.transform;			
	}
	
	/// <summary>
	/// Silent when sounds is 0. A clip already playing is not restarted, and samba starts after 0.5
	/// s.
	/// </summary>
	void PlaySound(SoundPlays sound){
		if(SceneBase.sounds != 0) {
			switch(sound){
			case SoundPlays.CAMERA:
				if(!camerashot.isPlaying) camerashot.Play();
				break;
			case SoundPlays.FAUL:
				if(!faul.isPlaying) faul.Play();
				break;
			case SoundPlays.GOAL:
				if(!goal.isPlaying) goal.Play();
				break;
			case SoundPlays.MISSED:
				if(!missed.isPlaying) missed.Play();
				break;
			case SoundPlays.SAMBA:
				if(!samba.isPlaying) samba.PlayDelayed(0.5f);
				break;
			case SoundPlays.WHISTLE:
				if(!whistle.isPlaying) whistle.Play();
				break;
			case SoundPlays.KICK:
				if(!kicks.isPlaying) kicks.Play();
				break;
			case SoundPlays.GULL:
				if(!gull.isPlaying) gull.Play();
				break;
			case SoundPlays.YES:
				if(!yes.isPlaying) yes.Play();
				break;
			}
		}
	}
	
	/// <summary>
	/// Lays out the HUD from the aspect ratio. For example, at 16:9 the ratio 1.78 gives a right
	/// pane scale of 1.14 and buttonSize 1.44, which sets the fire particles to (1.44/9 - 0.05) *
	/// 1.5, about 0.165.
	/// </summary>
	protected override void ArrangeScreen () {
		var ratio = (float)Screen.width / Screen.height;
		var rightPane = gui.FindChild("RightPane");
		rightPane.localScale = Vector3.one * ( 0.5f + ratio)/2f;
		rightPane.localPosition = new Vector3(this.scrSize.x/2 * 0.95f, 0.275f, 1f);
		
		var leftPane = gui.FindChild("LeftPane");
		leftPane.localScale = Vector3.one * (Screen.width > Screen.height ? 0.45f : 0.3f)  * 2.33f;
		leftPane.localPosition = new Vector3(-this.scrSize.x/2 * 0.95f, 0.28f, 1f);

		var sht = gui.FindChild("Shoot");
		buttonSize = (1f + ratio / 4);			

		float buttonCircleSizeGL = buttonSize / 9f  - 0.05f;

		sht.FindChild("Fireball").GetComponent<ParticleEmitter>().minSize = buttonCircleSizeGL * 1.5f;
		sht.FindChild("Fireball").GetComponent<ParticleEmitter>().maxSize = buttonCircleSizeGL * 1.5f;

		sht.localPosition = new Vector3(-0.05f + ratio / 4, -this.scrSize.y/2.2f + buttonSize / 10f, 1f);
		var photo = gui.FindChild("RightPane").FindChild("Photo");
		
		if(Screen.width > Screen.height) {
			SettleGO(gui.FindChild("Help"), 0.1f, 0f, -2.3f, 0.0f, 0.9f, 
			                                             false, true, SceneBase.HorizontalAlign.NONE, SceneBase.VerticalAlign.NONE);
		} else {
			SettleGO(gui.FindChild("Help"), 0f, 0.1f, -2.3f, 0.9f, 0f, 
			                                             true, false, SceneBase.HorizontalAlign.NONE, SceneBase.VerticalAlign.NONE);
		}

		// Records the photo panel's layout scale for its click animation.
		photo.GetComponent<ClickAnimation>().actualScale = photo.localScale;

		// back menu
		gui.FindChild("MenuBack").position = new Vector3(-this.scrSize.x/2, 0, -2);
		// pro
		gui.FindChild("MenuBack").localScale = Vector3.one * (Screen.width > Screen.height ? 0.45f : 0.3f);
		
		// custom settings
		switch(SceneBase.gameMode) {
		// Hides the lives or time readouts the mode does not use; timed modes also show the target
		// score.
		case SceneBase.GameModes.NONE: 
			gui.FindChild("LeftPane").FindChild("Time").gameObject.SetActive(false);
			gui.FindChild("LeftPane").FindChild("Lives").gameObject.SetActive(false);
			break;
		case SceneBase.GameModes.ARCADE:
			gui.FindChild("LeftPane").FindChild("Time").gameObject.SetActive(false);
			break;
		case SceneBase.GameModes.FREEKICK:
			gui.FindChild("LeftPane").FindChild("Time").gameObject.SetActive(false);
			break;
		case SceneBase.GameModes.TIME_ATTACK:
		case SceneBase.GameModes.TARGET:
			gui.FindChild("LeftPane").FindChild("Lives").gameObject.SetActive(false);
			gui.FindChild("RightPane").FindChild("TargetScore").gameObject.SetActive(true);
			break;
		}
	}
}
