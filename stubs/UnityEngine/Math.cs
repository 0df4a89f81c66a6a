// Stand-in of the Unity engine (not Unity's code): vectors, rotations and the other math types,
// with Unity's conventions: y up, z forward, left-handed, angles in degrees.
using System;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y) { this.x=x; this.y=y; }
		public float magnitude { get { return (float)Math.Sqrt(x*x+y*y); } }
		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x+b.x, a.y+b.y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x-b.x, a.y-b.y); }
		public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x*d, a.y*d); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
		public override string ToString() { return string.Format("({0:0.00}, {1:0.00})", x, y); }
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x=x; this.y=y; this.z=z; }
		public Vector3(float x, float y) { this.x=x; this.y=y; z=0; }
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
		public static Vector3 back { get { return new Vector3(0, 0, -1); } }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }
		public static Vector3 down { get { return new Vector3(0, -1, 0); } }
		public static Vector3 right { get { return new Vector3(1, 0, 0); } }
		public static Vector3 left { get { return new Vector3(-1, 0, 0); } }
		public float magnitude { get { return (float)Math.Sqrt(x*x+y*y+z*z); } }
		public Vector3 normalized { get { float m=magnitude; return m>1e-5f ? this/m : zero; } }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x+b.x, a.y+b.y, a.z+b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x-b.x, a.y-b.y, a.z-b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x*d, a.y*d, a.z*d); }
		public static Vector3 operator *(float d, Vector3 a) { return a*d; }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x/d, a.y/d, a.z/d); }
		public static bool operator ==(Vector3 a, Vector3 b) { return (a-b).magnitude<1e-5f; }
		public static bool operator !=(Vector3 a, Vector3 b) { return !(a==b); }
		public override bool Equals(object o) { return o is Vector3 && this==(Vector3)o; }
		public override int GetHashCode() { return x.GetHashCode()^y.GetHashCode()<<2^z.GetHashCode()>>2; }
		public static float Dot(Vector3 a, Vector3 b) { return a.x*b.x+a.y*b.y+a.z*b.z; }
		public static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.y*b.z-a.z*b.y, a.z*b.x-a.x*b.z, a.x*b.y-a.y*b.x); }
		public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x*b.x, a.y*b.y, a.z*b.z); }
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { t=Mathf.Clamp01(t); return a+(b-a)*t; }
		public static Vector3 Reflect(Vector3 dir, Vector3 normal) { return dir-2f*Dot(dir, normal)*normal; }
		// Turns the direction and blends the length, as Unity's Slerp of vectors does.
		public static Vector3 Slerp(Vector3 a, Vector3 b, float t) {
			t=Mathf.Clamp01(t);
			float la=a.magnitude, lb=b.magnitude;
			if (la<1e-5f || lb<1e-5f) return Lerp(a, b, t);
			Vector3 na=a/la, nb=b/lb;
			float angle=(float)Math.Acos(Mathf.Clamp(Dot(na, nb), -1f, 1f));
			if (angle<1e-4f) return Lerp(a, b, t);
			float s=(float)Math.Sin(angle);
			Vector3 dir=na*((float)Math.Sin((1-t)*angle)/s)+nb*((float)Math.Sin(t*angle)/s);
			return dir*(la+(lb-la)*t);
		}
		public override string ToString() { return string.Format("({0:0.00}, {1:0.00}, {2:0.00})", x, y, z); }
	}

	public struct Quaternion {
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x=x; this.y=y; this.z=z; this.w=w; }
		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }
		static Quaternion Axis(Vector3 axis, float degrees) {
			float h=degrees*Mathf.Deg2Rad/2, s=(float)Math.Sin(h);
			return new Quaternion(axis.x*s, axis.y*s, axis.z*s, (float)Math.Cos(h));
		}
		// Unity's order: z first, then x, then y.
		public static Quaternion Euler(float x, float y, float z) {
			return Axis(Vector3.up, y)*Axis(Vector3.right, x)*Axis(Vector3.forward, z);
		}
		public static Quaternion Euler(Vector3 e) { return Euler(e.x, e.y, e.z); }
		public Vector3 eulerAngles {
			get {
				Vector3 f=this*Vector3.forward, u=this*Vector3.up, r=this*Vector3.right;
				float ex=(float)Math.Asin(Mathf.Clamp(-f.y, -1f, 1f));
				float ey, ez;
				if (Math.Abs(f.y)<0.9999f) {
					ey=(float)Math.Atan2(f.x, f.z);
					ez=(float)Math.Atan2(r.y, u.y);
				} else {
					ey=(float)Math.Atan2(-r.z, r.x);
					ez=0;
				}
				return new Vector3(Wrap(ex*Mathf.Rad2Deg), Wrap(ey*Mathf.Rad2Deg), Wrap(ez*Mathf.Rad2Deg));
			}
		}
		static float Wrap(float a) { a%=360f; return a<0 ? a+360f : a; }
		public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }
		public static Quaternion LookRotation(Vector3 forward) { return LookRotation(forward, Vector3.up); }
		/// <summary>
		/// The up argument is ignored, so the result always has zero roll about the world's up
		/// axis; Unity turns the rotation so its up leans toward the given vector.
		/// </summary>
		public static Quaternion LookRotation(Vector3 forward, Vector3 up) {
			if (forward.magnitude<1e-6f) return identity;
			Vector3 f=forward.normalized;
			float yaw=(float)Math.Atan2(f.x, f.z)*Mathf.Rad2Deg;
			float pitch=-(float)Math.Asin(Mathf.Clamp(f.y, -1f, 1f))*Mathf.Rad2Deg;
			return Euler(pitch, yaw, 0);
		}
		public static float Dot(Quaternion a, Quaternion b) { return a.x*b.x+a.y*b.y+a.z*b.z+a.w*b.w; }
		public static Quaternion Slerp(Quaternion a, Quaternion b, float t) {
			t=Mathf.Clamp01(t);
			float d=Dot(a, b);
			if (d<0) { b=new Quaternion(-b.x, -b.y, -b.z, -b.w); d=-d; }
			float wa=1-t, wb=t;
			if (d<0.9995f) {
				float angle=(float)Math.Acos(d), s=(float)Math.Sin(angle);
				wa=(float)Math.Sin((1-t)*angle)/s; wb=(float)Math.Sin(t*angle)/s;
			}
			Quaternion q=new Quaternion(a.x*wa+b.x*wb, a.y*wa+b.y*wb, a.z*wa+b.z*wb, a.w*wa+b.w*wb);
			float m=(float)Math.Sqrt(Dot(q, q));
			return new Quaternion(q.x/m, q.y/m, q.z/m, q.w/m);
		}
		public static Quaternion operator *(Quaternion a, Quaternion b) {
			return new Quaternion(a.w*b.x+a.x*b.w+a.y*b.z-a.z*b.y, a.w*b.y+a.y*b.w+a.z*b.x-a.x*b.z,
				a.w*b.z+a.z*b.w+a.x*b.y-a.y*b.x, a.w*b.w-a.x*b.x-a.y*b.y-a.z*b.z);
		}
		public static Vector3 operator *(Quaternion q, Vector3 v) {
			Vector3 u=new Vector3(q.x, q.y, q.z);
			Vector3 t=2f*Vector3.Cross(u, v);
			return v+q.w*t+Vector3.Cross(u, t);
		}
	}

	public static class Mathf {
		public const float PI=(float)Math.PI, Deg2Rad=PI/180f, Rad2Deg=180f/PI;
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
		public static float Abs(float f) { return Math.Abs(f); }
		public static float Sign(float f) { return f>=0 ? 1f : -1f; }
		public static float Min(float a, float b) { return a<b ? a : b; }
		public static float Max(float a, float b) { return a>b ? a : b; }
		public static int Min(int a, int b) { return a<b ? a : b; }
		public static int Max(int a, int b) { return a>b ? a : b; }
		public static float Clamp(float v, float min, float max) { return v<min ? min : v>max ? max : v; }
		public static int Clamp(int v, int min, int max) { return v<min ? min : v>max ? max : v; }
		public static float Clamp01(float v) { return Clamp(v, 0f, 1f); }
		public static float Lerp(float a, float b, float t) { return a+(b-a)*Clamp01(t); }
	}

	public static class Random {
		static System.Random rnd=new System.Random();
		static int lastSeed;
		public static int seed { get { return lastSeed; } set { lastSeed=value; rnd=new System.Random(value); } }
		// The int form leaves out its max, the float form takes it in.
		public static int Range(int min, int max) { return max<=min ? min : rnd.Next(min, max); }
		/// <summary>
		/// Results fall on a grid of a millionth of the span; for example, Range(0, 2) steps by
		/// 0.000002. Unity can return any float between the two ends.
		/// </summary>
		public static float Range(float min, float max) { return min+(max-min)*(float)(rnd.Next(0, 1000001)/1000000.0); }
	}

	public struct Rect {
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x=x; this.y=y; this.width=width; this.height=height; }
	}

	public struct Color {
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r=r; this.g=g; this.b=b; this.a=a; }
		public static Color red { get { return new Color(1, 0, 0, 1); } }
	}

	public struct Ray {
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin=origin; this.direction=direction.normalized; }
	}

	public struct Bounds {
		public Vector3 center, size;
		public Bounds(Vector3 center, Vector3 size) { this.center=center; this.size=size; }
		public Vector3 extents { get { return size/2f; } }
	}
}
