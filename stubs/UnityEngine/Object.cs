// Stand-in of the Unity engine (not Unity's code): objects, game objects, components and transforms.
// A destroyed object equals null under ==, != and its bool conversion, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		string objectName;
		public virtual string name { get { return objectName; } set { objectName=value; } }
		internal bool destroyed, awoken;
		static bool Dead(Object o) { return (object)o==null || o.destroyed; }
		public static bool operator ==(Object a, Object b) { return Dead(a) ? Dead(b) : !Dead(b) && ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a==b); }
		public static implicit operator bool(Object o) { return !Dead(o); }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		// Carried out at the end of the frame in which the delay runs out.
		public static void Destroy(Object obj, float delay) {
			if (!Dead(obj)) Engine.destroys.Add(new KeyValuePair<float, Object>(Time.time+delay, obj));
		}
		public static void DontDestroyOnLoad(Object obj) {
			GameObject go=obj as GameObject ?? (obj as Component)?.gameObject;
			if (go!=null) go.keep=true;
		}
		public static Object Instantiate(Object original) {
			// Only a game object can be cloned here: for a component, go is null and this throws.
			// Unity clones the component's object and returns the copied component.
			GameObject go=original as GameObject;
			return Clone(go, go.transform.position, go.transform.rotation);
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			return Clone((GameObject)original, position, rotation);
		}

		// Clones the tree with its components: fields copied, references into the tree pointed at the clone's parts.
		static GameObject Clone(GameObject original, Vector3 position, Quaternion rotation) {
			Dictionary<Object, Object> map=new Dictionary<Object, Object>();
			List<KeyValuePair<Component, Component>> pairs=new List<KeyValuePair<Component, Component>>();
			GameObject root=CloneTree(original, null, map, pairs);
			foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map);
			root.name=original.name+"(Clone)";
			root.transform.position=position;
			root.transform.rotation=rotation;
			Engine.Enter(root);
			if (root.renderer!=null && root.activeSelf) Engine.Print("shown "+root.name);
			return root;
		}
		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs) {
			GameObject go=new GameObject(src.name, false);
			go.tag=src.tag; go.layer=src.layer; go.activeSelf=src.activeSelf;
			map[src]=go;
			foreach (Component c in src.components) {
				Component copy=c is Transform ? go.transform : (Component)Activator.CreateInstance(c.GetType());
				if (!(c is Transform)) { copy.gameObject=go; go.components.Add(copy); }
				map[c]=copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			go.transform.parent=parent;
			foreach (Transform child in src.transform.children.ToArray()) CloneTree(child.gameObject, go.transform, map, pairs);
			return go;
		}
		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map) {
			for (Type t=src.GetType(); t!=typeof(Component) && t!=typeof(MonoBehaviour); t=t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance|BindingFlags.Public|BindingFlags.NonPublic|BindingFlags.DeclaredOnly)) {
					// Public script fields are copied whatever their type, so a list or other
					// reference value is shared with the clone, and private fields keep their
					// initial values; Unity copies only serialized fields, giving the clone its
					// own lists.
					if (!f.IsPublic && t.Assembly!=typeof(Object).Assembly) continue;
					if (t==typeof(Transform) && f.FieldType!=typeof(Vector3) && f.FieldType!=typeof(Quaternion)) continue;
					object v=f.GetValue(src);
					Object o=v as Object;
					if (o!=null && map.ContainsKey(o)) v=map[o];
					f.SetValue(dst, v);
				}
			}
			dst.OnCloned();
		}

		public override string ToString() { return name; }
	}

	public class GameObject : Object {
		internal List<Component> components=new List<Component>();
		internal bool keep, prefab;
		bool active=true;
		public string tag="Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool enter) {
			this.name=name;
			components.Add(new Transform { gameObject=this });
			if (enter) Engine.Enter(this);
		}
		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }

		public bool activeSelf { get { return active; } internal set { active=value; } }
		public bool activeInHierarchy { get { return active && (transform.parent==null || transform.parent.gameObject.activeInHierarchy); } }
		/// <summary>
		/// Activation sends only Awake, and only to components that have not had it; Unity also
		/// sends OnEnable and OnDisable as the object turns on and off.
		/// </summary>
		public void SetActive(bool value) {
			if (value==active) return;
			active=value;
			if (Engine.InScene(this)) Engine.Print((value ? "shown " : "hidden ")+name);
			if (value) Engine.Wake(this);
		}

		public T AddComponent<T>() where T : Component, new() {
			T c=new T();
			c.gameObject=this;
			components.Add(c);
			Engine.Added(c);
			return c;
		}
		public T GetComponent<T>() where T : class {
			foreach (Component c in components) if (!c.destroyed && c is T) return c as T;
			return null;
		}
		public Component GetComponent(string type) {
			foreach (Component c in components) if (!c.destroyed && c.GetType().Name==type) return c;
			return null;
		}
		/// <summary>
		/// A tag that is not defined just gives false here; Unity logs an error for it.
		/// </summary>
		public bool CompareTag(string tag) { return this.tag==tag; }
		public static GameObject Find(string name) {
			foreach (GameObject go in Engine.objects) if (!go.destroyed && go.name==name && go.activeInHierarchy && !Engine.IsPrefab(go)) return go;
			return null;
		}
	}

	public class Component : Object {
		internal GameObject go;
		public GameObject gameObject { get { return go; } internal set { go=value; } }
		public override string name { get { return go.name; } set { go.name=value; } }
		public Transform transform { get { return go.transform; } }
		public Renderer renderer { get { return go.renderer; } }
		public Rigidbody rigidbody { get { return go.rigidbody; } }
		public Collider collider { get { return go.collider; } }
		public string tag { get { return go.tag; } set { go.tag=value; } }
		public bool CompareTag(string tag) { return go.tag==tag; }
		public T GetComponent<T>() where T : class { return go.GetComponent<T>(); }
		public Component GetComponent(string type) { return go.GetComponent(type); }
		internal virtual void OnCloned() { }
	}

	public class Behaviour : Component {
		/// <summary>
		/// This is a plain field here, so changing it sends no OnEnable or OnDisable, as Unity's
		/// property does.
		/// </summary>
		public bool enabled=true;
	}

	public class YieldInstruction { }
	public class Coroutine : YieldInstruction {
		internal IEnumerator routine;
		internal object waitFor;
		internal float until;
		internal int frame;
	}
	public sealed class WaitForSeconds : YieldInstruction {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds=seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class MonoBehaviour : Behaviour {
		internal List<Coroutine> coroutines=new List<Coroutine>();
		internal bool started;
		// Runs to the first yield, then on in the frame loop until it ends or its component does.
		public Coroutine StartCoroutine(IEnumerator routine) {
			Coroutine c=new Coroutine { routine=routine };
			if (Engine.Resume(c)) coroutines.Add(c);
			return c;
		}
	}

	public sealed class HideInInspector : Attribute { }
	public enum Space { World, Self }

	public class Transform : Component, IEnumerable {
		internal Transform parentT;
		internal List<Transform> children=new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation=Quaternion.identity;
		public Vector3 localScale=Vector3.one;

		public Transform parent {
			get { return parentT; }
			set {
				Vector3 p=position, s=lossyScale; Quaternion r=rotation;
				if (parentT!=null) parentT.children.Remove(this);
				parentT=value;
				if (value!=null) value.children.Add(this);
				position=p; rotation=r;
				Vector3 ps=value==null ? Vector3.one : value.lossyScale;
				localScale=new Vector3(Div(s.x, ps.x), Div(s.y, ps.y), Div(s.z, ps.z));
			}
		}
		static float Div(float a, float b) { return b==0 ? 0 : a/b; }
		public Vector3 lossyScale { get { return parentT==null ? localScale : Vector3.Scale(parentT.lossyScale, localScale); } }
		public Vector3 position {
			get { return parentT==null ? localPosition : parentT.TransformPoint(localPosition); }
			set { localPosition=parentT==null ? value : parentT.InverseTransformPoint(value); }
		}
		public Quaternion rotation {
			get { return parentT==null ? localRotation : parentT.rotation*localRotation; }
			set { localRotation=parentT==null ? value : Quaternion.Inverse(parentT.rotation)*value; }
		}
		public Vector3 TransformPoint(Vector3 p) { return position+rotation*Vector3.Scale(lossyScale, p); }
		public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
		public Vector3 InverseTransformPoint(Vector3 p) {
			Vector3 l=Quaternion.Inverse(rotation)*(p-position), s=lossyScale;
			return new Vector3(Div(l.x, s.x), Div(l.y, s.y), Div(l.z, s.z));
		}
		public Vector3 TransformDirection(Vector3 d) { return rotation*d; }
		public void Translate(Vector3 v) { Translate(v, Space.Self); }
		public void Translate(Vector3 v, Space relativeTo) { position+=relativeTo==Space.Self ? rotation*v : v; }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
		public void Translate(float x, float y, float z, Space relativeTo) { Translate(new Vector3(x, y, z), relativeTo); }
		public void Rotate(float x, float y, float z) { localRotation=localRotation*Quaternion.Euler(x, y, z); }
		public void LookAt(Vector3 target) { if ((target-position).magnitude>1e-6f) rotation=Quaternion.LookRotation(target-position); }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		// Direct children by name, inactive ones too.
		public Transform FindChild(string name) {
			foreach (Transform t in children) if (t.name==name && !t.destroyed) return t;
			return null;
		}
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}
}
