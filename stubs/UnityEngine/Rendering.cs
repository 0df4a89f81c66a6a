// Stand-in of the Unity engine (not Unity's code): cameras and what would be drawn. Nothing is rendered;
// a renderer shown or hidden and a text set are printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine {
	// Perspective, with its vertical field of view in degrees.
	public class Camera : Behaviour {
		internal static List<Camera> cameras=new List<Camera>();
		public float fieldOfView=60;
		public Camera() { cameras.Add(this); }
		static bool Live(Camera c) { return c.enabled && Engine.InScene(c.gameObject) && c.gameObject.activeInHierarchy; }
		public static Camera main { get { return cameras.Find(c => Live(c) && c.CompareTag("MainCamera")); } }
		public static Camera[] allCameras { get { return cameras.FindAll(Live).ToArray(); } }
		float TanY { get { return (float)Math.Tan(fieldOfView*Mathf.Deg2Rad/2); } }
		float Aspect { get { return (float)Screen.width/Screen.height; } }
		Vector3 Local(Vector3 screen) {
			return new Vector3((2*screen.x/Screen.width-1)*TanY*Aspect, (2*screen.y/Screen.height-1)*TanY, 1);
		}
		public Ray ScreenPointToRay(Vector3 screen) { return new Ray(transform.position, transform.rotation*Local(screen)); }
		public Vector3 ScreenToWorldPoint(Vector3 screen) { return transform.position+transform.rotation*(Local(screen)*screen.z); }
		public Vector3 WorldToScreenPoint(Vector3 world) {
			Vector3 l=Quaternion.Inverse(transform.rotation)*(world-transform.position);
			return new Vector3((l.x/(l.z*TanY*Aspect)+1)*Screen.width/2, (l.y/(l.z*TanY)+1)*Screen.height/2, l.z);
		}
	}

	public class Texture : Object {
		public int width, height;
	}
	public enum TextureFormat { RGB24 }
	public enum TextureWrapMode { Repeat, Clamp }

	public class Texture2D : Texture {
		public TextureWrapMode wrapMode;
		public Texture2D(int width, int height) { this.width=width; this.height=height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		public void Apply() { }
		// Nothing is drawn, so the pixels read are blank.
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
		// A valid PNG of the texture's size, blank.
		public byte[] EncodeToPNG() {
			MemoryStream raw=new MemoryStream();
			using (ZLibStream z=new ZLibStream(raw, CompressionLevel.Fastest, true))
				for (int y=0; y<height; y++) z.Write(new byte[1+width*3], 0, 1+width*3);
			MemoryStream png=new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] header=new byte[13];
			BigEndian(header, 0, width); BigEndian(header, 4, height);
			header[8]=8; header[9]=2;
			Chunk(png, "IHDR", header);
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}
		// Takes the size of a PNG; refuses other bytes.
		public bool LoadImage(byte[] data) {
			// Unity's LoadImage also decodes JPG data and loads the pixels; here JPG bytes give
			// false and no pixels are kept.
			if (data==null || data.Length<24 || data[0]!=137 || data[1]!=80 || data[2]!=78 || data[3]!=71 || data[12]!=73 || data[13]!=72) return false;
			width=data[16]<<24|data[17]<<16|data[18]<<8|data[19];
			height=data[20]<<24|data[21]<<16|data[22]<<8|data[23];
			return true;
		}
		static void BigEndian(byte[] b, int at, int v) { b[at]=(byte)(v>>24); b[at+1]=(byte)(v>>16); b[at+2]=(byte)(v>>8); b[at+3]=(byte)v; }
		static void Chunk(Stream s, string type, byte[] data) {
			byte[] b=new byte[12+data.Length];
			BigEndian(b, 0, data.Length);
			for (int i=0; i<4; i++) b[4+i]=(byte)type[i];
			Array.Copy(data, 0, b, 8, data.Length);
			uint crc=0xffffffff;
			for (int i=4; i<8+data.Length; i++) {
				crc^=b[i];
				for (int k=0; k<8; k++) crc=(crc&1)!=0 ? 0xedb88320^(crc>>1) : crc>>1;
			}
			BigEndian(b, 8+data.Length, (int)~crc);
			s.Write(b, 0, b.Length);
		}
	}

	public class Material : Object {
		public Texture mainTexture;
		public Vector2 mainTextureOffset, mainTextureScale=new Vector2(1, 1);
		public Material() { }
		public Material(Material source) { name=source.name; mainTexture=source.mainTexture; mainTextureOffset=source.mainTextureOffset; mainTextureScale=source.mainTextureScale; }
	}

	public class Renderer : Component {
		bool on=true;
		public Material[] materials={ new Material() };
		/// <summary>
		/// Unity hands back a copy of the material made for this renderer on first access; here the
		/// array entry itself is returned.
		/// </summary>
		public Material material { get { return materials[0]; } set { materials[0]=value; } }
		public bool enabled {
			get { return on; }
			set {
				if (value==on) return;
				on=value;
				if (!(this is TrailRenderer) && Engine.InScene(gameObject) && gameObject.activeInHierarchy) Engine.Print((value ? "shown " : "hidden ")+name);
			}
		}
		/// <summary>
		/// The bounds here are a unit box at the position scaled by lossyScale, ignoring rotation
		/// and mesh, whereas Unity gives the mesh's world-space bounds.
		/// </summary>
		public Bounds bounds { get { Vector3 s=transform.lossyScale; return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z))); } }
		// Each renderer its own material.
		internal override void OnCloned() { materials=Array.ConvertAll(materials, m => new Material(m)); }
	}
	public class TrailRenderer : Renderer { }

	public class TextMesh : Component {
		string value="";
		public string text {
			get { return value; }
			set { if (value!=this.value && Engine.InScene(gameObject)) Engine.Print("text "+name+": "+value.Trim()); this.value=value; }
		}
	}

	public class ParticleEmitter : Component {
		public bool emit;
		public float minSize, maxSize;
	}

	public class GUIStyleState {
		public Color textColor;
	}
	public class GUIStyle {
		public GUIStyleState normal=new GUIStyleState();
	}
}
