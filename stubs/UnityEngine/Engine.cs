// Stand-in of the Unity engine (not Unity's code): the frame loop, time, input, screen, application,
// player prefs and resources. The example drives it: it builds scenes, sets the input and steps frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine {
	public static class Engine {
		public const float FrameTime=1f/60f, FixedTime=0.02f;
		internal static List<GameObject> objects=new List<GameObject>();
		internal static List<KeyValuePair<float, Object>> destroys=new List<KeyValuePair<float, Object>>();
		static Dictionary<string, MethodInfo> methods=new Dictionary<string, MethodInfo>();
		static bool building;
		static float fixedTime;
		static string pendingLevel;
		internal static int frame;
		// The scenes the example can build, by level name.
		public static Dictionary<string, Action> levels=new Dictionary<string, Action>();
		// Every line printed of what a player would see or hear.
		public static List<string> log=new List<string>();

		public static void Print(string line) {
			line=string.Format("[{0,7:0.00}] {1}", Time.time, line);
			lock (log) log.Add(line);
			Console.WriteLine(line);
		}

		public static void Reset() {
			objects.Clear(); destroys.Clear(); log.Clear(); levels.Clear(); Resources.assets.Clear();
			Camera.cameras.Clear(); PlayerPrefs.values=null; Physics.Reset();
			Time.time=0; Time.deltaTime=FrameTime; Time.timeScale=1; fixedTime=0; frame=0;
			pendingLevel=null; building=false; Input.EndFrame(); Input.mousePosition=Vector3.zero;
		}

		public static void LoadLevel(string name) {
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parent==null && !go.keep && !Resources.assets.ContainsValue(go)) DestroyNow(go);
			building=true;
			levels[name]();
			building=false;
			foreach (GameObject go in objects.ToArray()) if (go.transform.parent==null) Wake(go);
			Print("level "+name+" loaded");
		}
		internal static void RequestLevel(string name) {
			if (levels.ContainsKey(name)) pendingLevel=name;
			else Print("level "+name+" is not part of this build");
		}

		// A prefab is a template kept out of the scene: not updated, not found.
		public static void MakePrefab(GameObject go) { go.prefab=true; }
		internal static bool IsPrefab(GameObject go) {
			for (Transform t=go.transform; t!=null; t=t.parentT) if (t.gameObject.prefab) return true;
			return false;
		}
		internal static bool InScene(GameObject go) { return !go.destroyed && !building && !IsPrefab(go); }
		static bool Live(Component c) { return !c.destroyed && c.gameObject.activeInHierarchy && !IsPrefab(c.gameObject); }

		internal static void Enter(GameObject root) {
			Stack<Transform> todo=new Stack<Transform>();
			todo.Push(root.transform);
			while (todo.Count>0) {
				Transform t=todo.Pop();
				objects.Add(t.gameObject);
				foreach (Transform c in t.children) todo.Push(c);
			}
			Wake(root);
		}
		internal static void Added(Component c) { Wake(c.gameObject); }
		// Awake for the components of an active tree that have not had it; held while a scene is built.
		internal static void Wake(GameObject root) {
			if (building || !root.activeInHierarchy || IsPrefab(root)) return;
			foreach (Component c in root.components.ToArray()) {
				if (c.awoken || c.destroyed) continue;
				c.awoken=true;
				// As the engine loads a script's class before it runs it, its static fields are set first.
				RuntimeHelpers.RunClassConstructor(c.GetType().TypeHandle);
				Send(c, "Awake");
			}
			foreach (Transform t in root.transform.children.ToArray()) Wake(t.gameObject);
		}

		static MethodInfo Method(Type type, string name) {
			string key=type.FullName+"."+name;
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			for (Type t=type; m==null && t!=typeof(MonoBehaviour) && t!=null; t=t.BaseType)
				m=t.GetMethod(name, BindingFlags.Instance|BindingFlags.Public|BindingFlags.NonPublic|BindingFlags.DeclaredOnly);
			return methods[key]=m;
		}
		// Calls a message on a script, private methods too; an error is printed and the frame goes on.
		internal static void Send(Component c, string name, params object[] args) {
			if (!(c is MonoBehaviour)) return;
			MethodInfo m=Method(c.GetType(), name);
			if (m==null) return;
			try {
				m.Invoke(c, m.GetParameters().Length==0 ? null : args);
			} catch (TargetInvocationException e) {
				Console.Error.WriteLine("error in "+c.GetType().Name+"."+name+": "+e.InnerException);
			}
		}
		// A message to every script in the scene, as the engine sends OnApplicationPause.
		public static void Broadcast(string name, params object[] args) {
			foreach (GameObject go in objects.ToArray()) if (Live(go.transform)) SendToObject(go, name, args);
		}
		// Any object of the scene by name, inactive ones too.
		public static GameObject FindAny(string name) {
			GameObject found=GameObject.Find(name);
			return found ?? objects.Find(go => go.name==name && !go.destroyed && !IsPrefab(go));
		}
		public static void SendToObject(GameObject go, string name, params object[] args) {
			foreach (Component c in go.components.ToArray()) if (!c.destroyed) Send(c, name, args);
		}
		// A message to every enabled, started script of the scene.
		static void Each(string name) {
			foreach (GameObject go in objects.ToArray())
				foreach (Component c in go.components.ToArray()) {
					MonoBehaviour b=c as MonoBehaviour;
					if (b!=null && b.enabled && b.started && Live(b)) Send(b, name);
				}
		}

		// One frame in Unity's order: Start, FixedUpdate and physics at 50 Hz, Update, coroutines,
		// animators, LateUpdate, the end of the frame, destroys, then a level asked for.
		public static void Step() {
			frame++;
			Time.deltaTime=FrameTime*Time.timeScale;
			Time.time+=Time.deltaTime;
			foreach (GameObject go in objects.ToArray())
				foreach (Component c in go.components.ToArray()) {
					MonoBehaviour b=c as MonoBehaviour;
					if (b!=null && !b.started && b.enabled && b.awoken && Live(b)) { b.started=true; Send(b, "Start"); }
				}
			fixedTime+=Time.deltaTime;
			float dt=Time.deltaTime;
			while (fixedTime>=FixedTime) {
				fixedTime-=FixedTime;
				Time.deltaTime=FixedTime;
				Each("FixedUpdate");
				Physics.Step(FixedTime);
			}
			Time.deltaTime=dt;
			Each("Update");
			Coroutines(false);
			foreach (GameObject go in objects.ToArray()) {
				Animator a=go.GetComponent<Animator>();
				if (a!=null && a.enabled && Live(a)) a.Update(Time.deltaTime);
			}
			Each("LateUpdate");
			Coroutines(true);
			foreach (KeyValuePair<float, Object> d in destroys.ToArray()) {
				if (d.Key>Time.time) continue;
				destroys.Remove(d);
				if (d.Value is GameObject) DestroyNow((GameObject)d.Value);
				else DestroyNow((Component)d.Value);
			}
			Input.EndFrame();
			if (pendingLevel!=null) {
				string level=pendingLevel;
				pendingLevel=null;
				LoadLevel(level);
			}
		}

		static void DestroyNow(Component c) {
			if (c.destroyed) return;
			c.destroyed=true;
			if (c.awoken) Send(c, "OnDestroy");
			// A transform goes only with its object, and stays its first component.
			if (!(c is Transform)) c.gameObject.components.Remove(c);
		}
		static void DestroyNow(GameObject go) {
			if (go.destroyed) return;
			go.destroyed=true;
			Camera.cameras.Remove(go.GetComponent<Camera>());
			foreach (Transform t in go.transform.children.ToArray()) DestroyNow(t.gameObject);
			if (go.transform.parentT!=null) go.transform.parentT.children.Remove(go.transform);
			foreach (Component c in go.components.ToArray()) DestroyNow(c);
			objects.Remove(go);
		}

		static void Coroutines(bool endOfFrame) {
			foreach (GameObject go in objects.ToArray())
				foreach (Component c in go.components.ToArray()) {
					MonoBehaviour b=c as MonoBehaviour;
					if (b==null || b.coroutines.Count==0 || !Live(b)) continue;
					foreach (Coroutine co in b.coroutines.ToArray()) {
						if (endOfFrame!=(co.waitFor is WaitForEndOfFrame)) continue;
						bool ready=co.waitFor is WaitForEndOfFrame
							|| (co.waitFor is WaitForSeconds ? Time.time>=co.until && co.frame<frame
							: co.waitFor is WWW ? ((WWW)co.waitFor).isDone : co.frame<frame);
						if (ready && !Resume(co)) b.coroutines.Remove(co);
					}
				}
		}
		internal static bool Resume(Coroutine co) {
			bool more;
			try {
				more=co.routine.MoveNext();
			} catch (Exception e) {
				Console.Error.WriteLine("error in coroutine: "+e);
				return false;
			}
			if (!more) return false;
			co.waitFor=co.routine.Current;
			co.frame=frame;
			WaitForSeconds w=co.waitFor as WaitForSeconds;
			if (w!=null) co.until=Time.time+w.seconds;
			return true;
		}
	}

	public static class Time {
		public static float time, deltaTime=Engine.FrameTime, timeScale=1;
	}

	public enum KeyCode { Escape, X }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch {
		public TouchPhase phase;
		public Vector2 position, deltaPosition;
		public float deltaTime;
	}

	// The example sets the input of the next frame; a touch also drives mouse button 0, as on a phone.
	public static class Input {
		static bool down, held, up;
		static List<KeyCode> keys=new List<KeyCode>();
		static Touch[] current=new Touch[0];
		public static Vector3 mousePosition;
		public static void SetTouch(TouchPhase phase, Vector2 position) {
			Touch t=new Touch { phase=phase, position=position, deltaPosition=position-(Vector2)mousePosition, deltaTime=Engine.FrameTime };
			if (phase==TouchPhase.Began) t.deltaPosition=new Vector2(0, 0);
			current=new Touch[] { t };
			mousePosition=position;
			down=phase==TouchPhase.Began;
			held=phase!=TouchPhase.Ended;
			up=phase==TouchPhase.Ended;
		}
		public static void PressKey(KeyCode key) { keys.Add(key); }
		internal static void EndFrame() { down=held=up=false; keys.Clear(); current=new Touch[0]; }
		/// <summary>
		/// Only button 0 is ever held, pressed or released, and only through SetTouch; Unity also
		/// reports the other mouse buttons.
		/// </summary>
		public static bool GetMouseButton(int button) { return button==0 && held; }
		public static bool GetMouseButtonDown(int button) { return button==0 && down; }
		public static bool GetMouseButtonUp(int button) { return button==0 && up; }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
		public static Touch[] touches { get { return current; } }
		public static int touchCount { get { return current.Length; } }
	}

	public enum ScreenOrientation { Portrait, LandscapeLeft, AutoRotation }
	public static class Screen {
		/// <summary>
		/// Width and height are fixed at 800 by 480 here, and setting orientation leaves them
		/// unchanged; Unity reports the real size of the display.
		/// </summary>
		public static int width=800, height=480, sleepTimeout;
		public static ScreenOrientation orientation;
	}

	public class AsyncOperation : YieldInstruction { }

	public static class Application {
		static string dataPath;
		/// <summary>
		/// Step here does not read this value, and every frame still advances by FrameTime times
		/// timeScale; Unity paces its frames to the rate asked for.
		/// </summary>
		public static int targetFrameRate;
		/// <summary>
		/// This path can be set here, and the folder is created on the first read; in Unity the
		/// path is read-only and chosen by the platform.
		/// </summary>
		public static string persistentDataPath {
			get { Directory.CreateDirectory(dataPath); return dataPath; }
			set { dataPath=value; }
		}
		/// <summary>
		/// This only prints the address; Unity hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url) { Engine.Print("opened "+url); }
		/// <summary>
		/// The level loads at the end of the frame in which this is called, and the returned
		/// operation has no progress or isDone, unlike Unity's.
		/// </summary>
		public static AsyncOperation LoadLevelAsync(string name) { Engine.RequestLevel(name); return new AsyncOperation(); }
		/// <summary>
		/// This only prints the name and writes no image file; Unity saves one.
		/// </summary>
		public static void CaptureScreenshot(string fileName) { Engine.Print("screenshot "+fileName); }
	}

	// Kept in a file in persistentDataPath, so they last from run to run.
	public static class PlayerPrefs {
		internal static Dictionary<string, string> values;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
		static Dictionary<string, string> Values {
			get {
				if (values==null)
					values=File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
				return values;
			}
		}
		/// <summary>
		/// Every change writes the whole file straight away; Unity keeps changes in memory until
		/// PlayerPrefs.Save is called or the application quits.
		/// </summary>
		static void Set(string key, string value) {
			Values[key]=value;
			Save();
		}
		static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(values)); }
		public static int GetInt(string key, int defaultValue) { string v; return Values.TryGetValue(key, out v) ? int.Parse(v) : defaultValue; }
		public static void SetInt(string key, int value) { Set(key, value.ToString()); }
		public static string GetString(string key, string defaultValue) { string v; return Values.TryGetValue(key, out v) ? v : defaultValue; }
		public static void SetString(string key, string value) { Set(key, value); }
		public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
	}

	public static class Resources {
		internal static Dictionary<string, Object> assets=new Dictionary<string, Object>();
		public static void Add(string path, Object asset) { assets[path]=asset; }
		public static Object Load(string path) { Object o; return assets.TryGetValue(path, out o) ? o : null; }
		/// <summary>
		/// This does nothing here; Unity frees the assets that nothing refers to and returns an
		/// operation to wait on.
		/// </summary>
		public static void UnloadUnusedAssets() { }
	}
}
