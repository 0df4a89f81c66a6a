// The start: does the engine's part for the game's two scenes. It builds the scene asked for, runs the
// frame loop paced to real time and reads commands from standard input, one a line (see README.md).
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Example {
	/// <summary>
	/// When false, Frame only steps the engine and never sleeps, so waits and touches run as fast
	/// as the machine allows.
	/// </summary>
	public static bool paced=true;
	/// <summary>
	/// When the next frame is due; each paced frame moves it on by one frame time, so the sleep
	/// makes up for however long the step took.
	/// </summary>
	static DateTime next;

	// A new run: the engine reset, the scenes registered, the Menu built.
	public static void Start(string dataFolder) {
		Engine.Reset();
		Application.persistentDataPath=dataFolder;
		Screen.width=800; Screen.height=480;
		Engine.levels["Menu"]=Scenes.Menu;
		Engine.levels["Game"]=Scenes.Game;
		Scenes.Resources();
		next=DateTime.Now;
		Engine.LoadLevel("Menu");
	}

	public static void Frame() {
		Engine.Step();
		if (!paced) return;
		next=next.AddSeconds(Engine.FrameTime);
		TimeSpan wait=next-DateTime.Now;
		// Sleeps until the frame is due. When more than a second behind, it resets next to now and
		// drops the backlog instead of running frames back to back.
		if (wait>TimeSpan.Zero) Thread.Sleep(wait);
		else if (wait<TimeSpan.FromSeconds(-1)) next=DateTime.Now;
	}
	public static void Wait(float seconds) {
		// Seconds become a whole count of frames, rounded to nearest: at a frame time of 0.02 s,
		// wait 1 runs 50 frames; zero or less runs none.
		for (int i=0; i<Math.Round(seconds/Engine.FrameTime); i++) Frame();
	}

	// Where the named object stands on the screen of the camera that the GUI raycasts use.
	public static Vector2 OnScreen(string name) {
		GameObject go=GameObject.Find(name);
		if (go==null) throw new ArgumentException("no object "+name+" on screen");
		Camera[] cams=Camera.allCameras;
		// The last camera of allCameras is used; in the Game scene that is the GUI camera, which
		// Scenes.Game makes last.
		return cams[cams.Length-1].WorldToScreenPoint(go.transform.position);
	}
	/// <summary>
	/// Down at from, then steps equal moves along move, then up at from+move, with one frame after
	/// each phase. With steps 0 the loop never runs, so there is no division by zero and Began and
	/// Ended fall on one point, a tap.
	/// </summary>
	public static void Touch(Vector2 from, Vector2 move, int steps) {
		Input.SetTouch(TouchPhase.Began, from);
		Frame();
		for (int i=1; i<=steps; i++) {
			Input.SetTouch(TouchPhase.Moved, from+move*((float)i/steps));
			Frame();
		}
		Input.SetTouch(TouchPhase.Ended, from+move);
		Frame();
	}
	public static void Tap(string name) { Touch(OnScreen(name), new Vector2(0, 0), 0); }
	public static void Swipe(string way) {
		// Starts at the screen centre and covers an eighth of the screen: at 800 by 480, up moves
		// 60 pixels and right 100.
		Vector2 move=way=="up" ? new Vector2(0, Screen.height/8f) : way=="down" ? new Vector2(0, -Screen.height/8f)
			: way=="left" ? new Vector2(-Screen.width/8f, 0) : way=="right" ? new Vector2(Screen.width/8f, 0) : throw new ArgumentException("swipe up, down, left or right");
		Touch(new Vector2(Screen.width/2f, Screen.height/2f), move, 4);
	}
	public static void Flick(string name, float dx, float dy) { Touch(OnScreen(name), new Vector2(dx, dy), 5); }
	public static void Key(string name) {
		Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), name));
		Frame();
	}

	public static string Describe(string name) {
		GameObject go=Engine.FindAny(name);
		if (go==null) return name+": no such object";
		Transform t=go.transform;
		string line=name+": "+(go.activeInHierarchy ? "active" : "inactive")+", position "+t.position+", scale "+t.localScale;
		if (go.renderer!=null) line+=", renderer "+(go.renderer.enabled ? "on" : "off")+", texture offset "+go.renderer.material.mainTextureOffset;
		if (go.GetComponent<TextMesh>()!=null) line+=", text \""+go.GetComponent<TextMesh>().text+"\"";
		if (t.childCount>0) {
			string[] names=new string[t.childCount];
			for (int i=0; i<names.Length; i++) names[i]=t.GetChild(i).name;
			line+=", children "+string.Join(" ", names);
		}
		return line;
	}

	// One command; false when it is quit.
	public static bool Run(string line) {
		// Empty entries are dropped, so repeated spaces are harmless and a blank line does
		// nothing.
		string[] w=line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length==0) return true;
		CultureInfo c=CultureInfo.InvariantCulture;
		try {
			switch (w[0]) {
			case "wait": Wait(float.Parse(w[1], c)); break;
			case "tap": Tap(w[1]); break;
			case "swipe": Swipe(w[1]); break;
			case "flick": Flick(w[1], float.Parse(w[2], c), float.Parse(w[3], c)); break;
			case "key": Key(w[1]); break;
			case "pause": Engine.Broadcast("OnApplicationPause", true); Frame(); break;
			case "resume": Engine.Broadcast("OnApplicationPause", false); Frame(); break;
			case "screen": Screen.width=int.Parse(w[1]); Screen.height=int.Parse(w[2]); Wait(0.2f); break;
			case "show": Console.WriteLine(Describe(w[1])); break;
			case "quit": return false;
			default: Console.WriteLine("commands: wait SECONDS, tap NAME, swipe up|down|left|right, flick NAME DX DY, key NAME, pause, resume, screen WIDTH HEIGHT, show NAME, quit"); break;
			}
		} catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException) {
			// A missing word shows up as IndexOutOfRangeException, a bad number as
			// FormatException, and an unknown name or key as ArgumentException; the message is
			// printed and the loop goes on, while any other exception ends the program.
			Console.WriteLine(e.Message);
		}
		return true;
	}

	public static void Main(string[] args) {
		BlockingCollection<string> lines=new BlockingCollection<string>();
		// Reading input on its own thread keeps frames running while no command waits; end of
		// input completes the collection, which ends the loop below.
		new Thread(() => {
			string l;
			while ((l=Console.ReadLine())!=null) lines.Add(l);
			lines.CompleteAdding();
		}) { IsBackground=true }.Start();
		Start(Path.GetFullPath(args.Length>0 ? args[0] : "data"));
		while (!lines.IsCompleted) {
			string line;
			if (lines.TryTake(out line)) {
				if (!Run(line)) break;
			} else Frame();
		}
	}
}
