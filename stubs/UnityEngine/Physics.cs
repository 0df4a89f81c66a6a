// Stand-in of the Unity engine (not Unity's code): plain physics. Colliders are boxes; rigidbodies move in
// Euler steps with gravity and drag; overlaps that begin after a step send the trigger and collision messages.
// Nothing bounces.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Collider : Component {
		static int count;
		internal int id=++count;
		internal override void OnCloned() { id=++count; }
		public bool enabled=true, isTrigger;
		internal virtual Vector3 Center { get { return transform.position; } }
		internal virtual Vector3 HalfSize { get { return Vector3.zero; } }
		internal bool Live { get { return enabled && !destroyed && Engine.InScene(gameObject) && gameObject.activeInHierarchy; } }
		internal Bounds bounds {
			get {
				Vector3 h=HalfSize;
				Quaternion r=transform.rotation;
				Vector3 ax=r*new Vector3(h.x, 0, 0), ay=r*new Vector3(0, h.y, 0), az=r*new Vector3(0, 0, h.z);
				Vector3 e=new Vector3(Math.Abs(ax.x)+Math.Abs(ay.x)+Math.Abs(az.x), Math.Abs(ax.y)+Math.Abs(ay.y)+Math.Abs(az.y),
					Math.Abs(ax.z)+Math.Abs(ay.z)+Math.Abs(az.z));
				return new Bounds(Center, e*2f);
			}
		}
	}

	// center and size are in the object's own scale.
	public class BoxCollider : Collider {
		public Vector3 center, size=Vector3.one;
		internal override Vector3 Center { get { return transform.TransformPoint(center); } }
		internal override Vector3 HalfSize {
			get { Vector3 s=Vector3.Scale(transform.lossyScale, size)/2f; return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)); }
		}
	}

	public enum ForceMode { Force, Impulse }
	public enum CollisionDetectionMode { Discrete, ContinuousDynamic }
	public enum RigidbodyInterpolation { None, Interpolate }

	public class Rigidbody : Component {
		public Vector3 velocity, angularVelocity;
		public float drag, angularDrag=0.05f;
		public bool isKinematic;
		public CollisionDetectionMode collisionDetectionMode;
		public RigidbodyInterpolation interpolation;
		Vector3 force;
		public void AddForce(Vector3 f) { AddForce(f, ForceMode.Force); }
		public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z), ForceMode.Force); }
		/// <summary>
		/// Force and impulse change velocity as if the mass were 1, since there is no mass field,
		/// whereas Unity divides both by the rigidbody's mass.
		/// </summary>
		public void AddForce(Vector3 f, ForceMode mode) { if (mode==ForceMode.Impulse) velocity+=f; else force+=f; }
		public void AddTorque(float x, float y, float z, ForceMode mode) {
			Vector3 t=new Vector3(x, y, z);
			// Torque goes straight into angular velocity with no inertia tensor, unlike Unity,
			// which scales the change by the body's inertia.
			angularVelocity+=mode==ForceMode.Impulse ? t : t*Engine.FixedTime;
		}
		internal void Step(float dt) {
			if (isKinematic) { force=Vector3.zero; return; }
			velocity+=(force+Physics.gravity)*dt;
			force=Vector3.zero;
			velocity*=Math.Max(0f, 1f-drag*dt);
			angularVelocity*=Math.Max(0f, 1f-angularDrag*dt);
			if (angularVelocity.magnitude>7f) angularVelocity=angularVelocity.normalized*7f;
			transform.position+=velocity*dt;
			transform.rotation=Quaternion.Euler(angularVelocity*dt*Mathf.Rad2Deg)*transform.rotation;
		}
	}

	public struct RaycastHit {
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider==null ? null : collider.transform; } }
	}

	public class Collision {
		public Collider collider;
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
	}

	public static class Physics {
		public static Vector3 gravity=new Vector3(0, -9.81f, 0);
		const int DefaultLayers=~(1<<2);
		static HashSet<long> touching=new HashSet<long>();

		public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray.origin, ray.direction, out hit, float.PositiveInfinity, DefaultLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask) { return Raycast(ray.origin, ray.direction, out hit, distance, layerMask); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance) { return Raycast(origin, direction, out hit, distance, DefaultLayers); }
		// The nearest enabled box along the ray; a box that holds the ray's start is passed over.
		static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int layerMask) {
			hit=new RaycastHit();
			Vector3 dir=direction.normalized;
			float best=distance;
			foreach (GameObject go in Engine.objects.ToArray())
				foreach (Component c in go.components) {
					Collider col=c as Collider;
					if (col==null || !col.Live || (layerMask & (1<<go.layer))==0) continue;
					Vector3 normal;
					float t=Enter(col, origin, dir, out normal);
					if (t>=0 && t<=best) { best=t; hit.collider=col; hit.distance=t; hit.point=origin+dir*t; hit.normal=normal; }
				}
			return hit.collider!=null;
		}
		// The distance to the box's face where the ray enters, and that face's outward normal.
		static float Enter(Collider col, Vector3 origin, Vector3 dir, out Vector3 normal) {
			Vector3 h=col.HalfSize;
			normal=Vector3.zero;
			if (h.x==0 || h.y==0 || h.z==0) return -1;
			Quaternion inv=Quaternion.Inverse(col.transform.rotation);
			Vector3 o=inv*(origin-col.Center), d=inv*dir;
			float near=float.NegativeInfinity, far=float.PositiveInfinity;
			int axis=0;
			float[] os={ o.x, o.y, o.z }, ds={ d.x, d.y, d.z }, hs={ h.x, h.y, h.z };
			for (int i=0; i<3; i++) {
				if (Math.Abs(ds[i])<1e-9f) {
					if (Math.Abs(os[i])>hs[i]) return -1;
					continue;
				}
				float t1=(-hs[i]-os[i])/ds[i], t2=(hs[i]-os[i])/ds[i];
				if (Math.Min(t1, t2)>near) { near=Math.Min(t1, t2); axis=i; }
				far=Math.Min(far, Math.Max(t1, t2));
			}
			if (near>far || near<0) return -1;
			float[] n={ 0, 0, 0 };
			n[axis]=ds[axis]>0 ? -1 : 1;
			normal=col.transform.rotation*new Vector3(n[0], n[1], n[2]);
			return near;
		}

		static bool Overlap(Bounds a, Bounds b) {
			Vector3 d=a.center-b.center, e=a.extents+b.extents;
			return Math.Abs(d.x)<e.x && Math.Abs(d.y)<e.y && Math.Abs(d.z)<e.z;
		}
		internal static void Step(float dt) {
			List<Collider> all=new List<Collider>();
			List<Rigidbody> bodies=new List<Rigidbody>();
			foreach (GameObject go in Engine.objects.ToArray())
				foreach (Component c in go.components) {
					if (c is Collider && ((Collider)c).Live) all.Add((Collider)c);
					if (c is Rigidbody && !c.destroyed && Engine.InScene(go) && go.activeInHierarchy) bodies.Add((Rigidbody)c);
				}
			foreach (Rigidbody r in bodies) r.Step(dt);
			HashSet<long> now=new HashSet<long>();
			foreach (Rigidbody r in bodies) {
				Collider a=r.collider;
				if (a==null || !a.Live) continue;
				foreach (Collider b in all) {
					if (b.gameObject==a.gameObject || !Overlap(a.bounds, b.bounds)) continue;
					long key=Math.Min(a.id, b.id)*100000000L+Math.Max(a.id, b.id);
					if (!now.Add(key)) continue;
					bool trigger=a.isTrigger || b.isTrigger;
					if (!touching.Contains(key)) {
						if (trigger) { Engine.SendToObject(a.gameObject, "OnTriggerEnter", b); Engine.SendToObject(b.gameObject, "OnTriggerEnter", a); }
						else { Engine.SendToObject(a.gameObject, "OnCollisionEnter", new Collision { collider=b }); Engine.SendToObject(b.gameObject, "OnCollisionEnter", new Collision { collider=a }); }
					} else if (trigger) {
						// Only triggers get a Stay message here; Unity also sends OnCollisionStay
						// on each step while two solid colliders keep touching.
						Engine.SendToObject(a.gameObject, "OnTriggerStay", b); Engine.SendToObject(b.gameObject, "OnTriggerStay", a);
					}
				}
			}
			// A pair that stops overlapping just drops out of the set, so no OnTriggerExit or
			// OnCollisionExit is sent, though Unity sends both.
			touching=now;
		}
		internal static void Reset() { touching.Clear(); }
	}
}
