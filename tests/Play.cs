using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization=true)]

// Each test starts the game afresh, as the example does: the engine reset, the game's static fields as
// they were before any run, a new data folder, and the server stand-in as the HTTP proxy.
public abstract class Play {
	protected static readonly Server server;
	protected static readonly int port;
	static readonly List<KeyValuePair<FieldInfo, object>> statics=new List<KeyValuePair<FieldInfo, object>>();
	protected readonly string data=Path.Combine(Path.GetTempPath(), "game-test-"+Guid.NewGuid().ToString("N"));

	static Play() {
		TcpListener probe=new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		port=((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:"+port);
		Environment.SetEnvironmentVariable("no_proxy", null);
		Environment.SetEnvironmentVariable("NO_PROXY", null);
		server=new Server(AppContext.BaseDirectory);
		server.Start(port);
		foreach (Assembly a in new Assembly[] { typeof(Game).Assembly, typeof(AdMob).Assembly })
			foreach (Type t in a.GetTypes()) {
				RuntimeHelpers.RunClassConstructor(t.TypeHandle);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static|BindingFlags.Public|BindingFlags.NonPublic))
					if (!f.IsLiteral && !f.IsInitOnly) statics.Add(new KeyValuePair<FieldInfo, object>(f, f.GetValue(null)));
			}
	}

	protected Play() {
		Console.SetOut(TextWriter.Null);
		Environment.SetEnvironmentVariable("FACEBOOK_USER", "Sam Example");
		UnityEngine.Random.seed=7;
		Restart();
	}

	// A new start on the same data folder: what was saved is kept, nothing else.
	protected void Restart() {
		foreach (KeyValuePair<FieldInfo, object> s in statics) {
			object v=s.Value;
			if (v is ICloneable && !(v is string)) v=((ICloneable)v).Clone();
			else if (v is IDictionary) v=Activator.CreateInstance(v.GetType(), v);
			s.Key.SetValue(null, v);
		}
		Example.paced=false;
		Example.Start(data);
	}

	protected static void Wait(float seconds) { Example.Wait(seconds); }
	// Frames until the condition holds, with real time for the servers' replies.
	protected static bool WaitFor(Func<bool> condition, float seconds=10) {
		DateTime end=DateTime.Now.AddSeconds(seconds);
		while (!condition()) {
			if (DateTime.Now>end) return false;
			Example.Frame();
			Thread.Sleep(2);
		}
		return true;
	}
	// Frames of game time until the condition holds.
	protected static bool Until(Func<bool> condition, float seconds) {
		for (float t=0; t<seconds; t+=Engine.FrameTime) {
			if (condition()) return true;
			Example.Frame();
		}
		return condition();
	}
	// A start while the servers do not answer.
	protected void Offline(Action test) {
		server.Stop();
		try {
			Restart();
			test();
		} finally {
			server.Start(port);
		}
	}
	protected static bool Logged(string text) { lock (Engine.log) return Engine.log.Any(l => l.Contains(text)); }
	protected static int Count(string text) { lock (Engine.log) return Engine.log.Count(l => l.Contains(text)); }
	protected static GameObject Find(string name) { return Engine.FindAny(name); }
	protected static Game game { get { return GameObject.Find("Main Camera").GetComponent<Game>(); } }
	protected static T Get<T>(object o, string field) { return (T)Field(o, field).GetValue(o is Type ? null : o); }
	protected static void Set(object o, string field, object value) { Field(o, field).SetValue(o is Type ? null : o, value); }
	static FieldInfo Field(object o, string field) {
		for (Type t=o as Type ?? o.GetType(); t!=null; t=t.BaseType) {
			FieldInfo f=t.GetField(field, BindingFlags.Instance|BindingFlags.Static|BindingFlags.Public|BindingFlags.NonPublic);
			if (f!=null) return f;
		}
		throw new ArgumentException(field);
	}
	protected static Vector2 Offset(string name) { return Find(name).renderer.material.mainTextureOffset; }
	protected static void Mode(string mode) {
		Example.Tap(mode);
		Assert.True(WaitFor(() => Logged("level Game loaded")));
		Example.Frame();
	}
}
