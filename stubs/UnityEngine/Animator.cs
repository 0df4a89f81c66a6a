// Stand-in of the Unity engine (not Unity's code): the Animator. The controller assets are not here, so a rule
// stands in for them. The example gives each animator its entry state, the bool parameters that lead to a
// state of another name (or to none), and which states last; any other parameter leads to the state of its
// own name. A parameter set true enters its state at time 0; such a state plays once for `length`, unless
// it lasts. The current state: one still playing once; else the lasting state whose parameter was set true
// last and still is; else the entry state.
using System.Collections.Generic;

namespace UnityEngine {
	public enum HumanBodyBones { Hips }

	public struct AnimatorStateInfo {
		public int nameHash;
		public float normalizedTime, length;
	}

	public class Animator : Behaviour {
		public const float length=2f;
		string entry="idle", once, current="idle";
		float time;
		Dictionary<string, string> leads=new Dictionary<string, string>();
		HashSet<string> lasting=new HashSet<string>();
		Dictionary<string, bool> bools=new Dictionary<string, bool>();
		List<string> order=new List<string>();

		// For the example: the entry state and the states that last.
		public void SetStates(string entry, params string[] lastingStates) {
			this.entry=current=entry;
			lasting=new HashSet<string>(lastingStates);
			lasting.Add(entry);
		}
		// For the example: a parameter that leads to a state of another name, or to none.
		public void SetLead(string parameter, string state) { leads[parameter]=state; }
		internal override void OnCloned() {
			leads=new Dictionary<string, string>(leads);
			lasting=new HashSet<string>(lasting);
			bools=new Dictionary<string, bool>(bools);
			order=new List<string>(order);
		}

		public static int StringToHash(string name) {
			unchecked {
				int h=(int)2166136261;
				foreach (char c in name) h=(h^c)*16777619;
				return h;
			}
		}
		string Target(string parameter) { return leads.ContainsKey(parameter) ? leads[parameter] : parameter; }
		string Lasting() {
			for (int i=order.Count-1; i>=0; i--) {
				string s=Target(order[i]);
				if (bools[order[i]] && s!=null && lasting.Contains(s)) return s;
			}
			return entry;
		}
		void Become(string state, float at) {
			if (state!=current) { current=state; time=at; }
		}

		public void SetBool(string name, bool value) {
			bools[name]=value;
			order.Remove(name);
			if (value) order.Add(name);
			string s=Target(name);
			if (value && s!=null) {
				if (!lasting.Contains(s)) { once=s; current=s; time=0; }
				else if (once==null) { current=s; time=0; }
			} else if (once==null) Become(Lasting(), 0);
		}
		public void Update(float deltaTime) {
			time+=deltaTime;
			if (once!=null && time>=length) {
				once=null;
				current=null;
				Become(Lasting(), time-length);
			}
		}
		public void ForceStateNormalizedTime(float normalizedTime) { time=normalizedTime*length; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) {
			return new AnimatorStateInfo { nameHash=StringToHash("Base."+current), normalizedTime=time/length, length=length };
		}
		public Transform GetBoneTransform(HumanBodyBones bone) { return transform.GetChild(0); }
	}
}
