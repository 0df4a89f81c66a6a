/*
 * Tests the shared helpers on and around SceneBase: the Zipper packet codec, text wrapping, effect
 * and music playback, and the screenshot key. It also tests the calls on the Facebook object,
 * whose answers a Listener scene records in the order they arrive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class HelperTests : Play {
	// Hears what the Facebook object reports back, as a scene does.
	class Listener : SceneBase {
		public List<string> heard=new List<string>();
		public override void FacebokDialogCompleted(IFacebook.DialogTypes type) { heard.Add("dialog "+type); }
		public override void FacebookQueryResult(string error, string name, List<object> data) {
			heard.Add("query "+name+" "+((Dictionary<string, object>)data[0])["name"]);
		}
	}

	[Fact]
	public void ZipperPacksAndUnpacksAndRefusesANegativeLength() {
		string packet=Zipper.ZipString("a=scr&c=state");
		Assert.Equal("a=scr&c=state", Zipper.UnzipString(packet));
		byte[] bytes=Convert.FromBase64String(packet);
		// Writes −1 over the first four bytes of the decoded packet, which UnzipString must refuse
		// with a FormatException.
		BitConverter.GetBytes(-1).CopyTo(bytes, 0);
		Assert.Throws<FormatException>(() => Zipper.UnzipString(Convert.ToBase64String(bytes)));
	}

	[Fact]
	public void SplitTextWrapsToTheLineLength() {
		// At width 9, adding " cccc" to "aaa bbbb" would make 13 characters, so the line breaks
		// there; a word longer than the width, such as "extraordinarily" at 8, stands unbroken on
		// its own line.
		Assert.Equal("aaa bbbb\ncccc\nddddd", SceneBase.SplitText("aaa bbbb cccc ddddd", 9));
		Assert.Equal("go\nextraordinarily\nfar", SceneBase.SplitText("go extraordinarily far", 8));
	}

	[Fact]
	public void SoundsPlayByNameAndBackMusicFromTheDataFolder() {
		SceneBase.PlaySFX("Click");
		Assert.True(Logged("played Click"));
		Wait(0.9f);
		Assert.NotNull(GameObject.Find("Audio"));
		Wait(0.2f);
		// The Audio object for a played effect is still there at 0.9 seconds and is gone by 1.1.
		Assert.Null(GameObject.Find("Audio"));
		SceneBase.PlayBackMusic("music.raw", 0);
		Wait(0.1f);
		Assert.True(Logged("played Spectators"));
		File.WriteAllBytes(Path.Combine(data, "music.raw"), new byte[4*16384]);
		// Music from a missing file plays Spectators; once 64 KiB of zeros is written, a 0.5
		// second delay must bring Welcome between 0.4 and 0.6 seconds.
		SceneBase.PlayBackMusic("music.raw", 0.5f);
		Wait(0.4f);
		Assert.False(Logged("played Welcome"));
		Wait(0.2f);
		Assert.True(Logged("played Welcome"));
		Set(typeof(SceneBase), "sounds", 0);
		SceneBase.PlaySFX("Whistle");
		Assert.False(Logged("played Whistle"));
	}

	[Fact]
	public void TheXKeyTakesAScreenshot() {
		Wait(1);
		Example.Key("X");
		Assert.True(Logged("screenshot C:\\S800x480_1.png"));
	}

	[Fact]
	public void FacebookCallsReachThePluginAndTheirResultsComeBack() {
		Wait(0.1f);
		Listener listener=new GameObject("Listener").AddComponent<Listener>();
		IFacebook fb=Get<IFacebook>(typeof(SceneBase), "fbObject");
		fb.SignOnFacebook();
		fb.ShareOnMyWall("Goal!", "A goal");
		fb.PostToWall("Look", "http://game.example", "Game", "http://game.example/i.png", "Image", "About");
		fb.InviteFriend("Come", "Play", "friend");
		fb.ExecuteFql("me", "SELECT name FROM user WHERE uid = me()");
		Assert.Equal(new string[] { "query profile Sam Example", "dialog SHARE", "dialog SHARE", "dialog REQUEST", "query me Sam Example" }, listener.heard);
		Assert.True(Logged("Facebook dialog stream_publish"));
		Assert.True(Logged("Facebook: posted \"Look\""));
		Assert.Equal("Sam Example", IFacebook.fbInfo["name"]);
		fb.ClearFBData();
		Assert.Null(IFacebook.fbInfo);
	}
}
