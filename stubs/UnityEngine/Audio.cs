// Stand-in of the Unity engine (not Unity's code): audio. Nothing sounds; a sound played or stopped is
// printed, and a source is playing for its clip's length.
namespace UnityEngine {
	public class AudioClip : Object {
		public float length;
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool is3D, bool stream) {
			return new AudioClip { name=name, length=(float)lengthSamples/frequency };
		}
		public bool SetData(float[] data, int offsetSamples) { return data!=null; }
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public bool loop;
		public int priority;
		public float volume=1, time;
		bool playing;
		float endsAt;
		public bool isPlaying { get { return playing && (loop || Time.time<endsAt); } }
		public void Play() { PlayDelayed(0); }
		public void PlayDelayed(float delay) {
			playing=true;
			endsAt=Time.time+delay+(clip==null ? 0 : clip.length);
			Engine.Print("played "+(clip==null ? name : clip.name)+(delay>0 ? " in "+delay+" s" : ""));
		}
		public void Stop() {
			if (isPlaying) Engine.Print("stopped "+(clip==null ? name : clip.name));
			playing=false;
		}
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { Engine.Print("played "+clip.name); }
	}
}
