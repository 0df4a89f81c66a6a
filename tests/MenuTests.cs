/*
 * Drives the main menu with taps, keys and console commands and checks its layout, the kept sound
 * setting, mode choice, Facebook sign-on, the store and missing-level links, the multiplayer
 * request and the icon ad. Results come from the log, text meshes and texture offsets, and for the
 * chosen mode and multiplayer settings from SceneBase's static fields read by reflection.
 */
using System;
using UnityEngine;
using Xunit;

public class MenuTests : Play {
	static string NameText { get { return Find("Name").GetComponent<TextMesh>().text; } }

	[Fact]
	public void MenuArrangesItselfForLandscapeAndPortrait() {
		Transform items=Find("MenuItems").transform, rate=Find("Rate").transform;
		// The starting layout scales the items to 1.5; after the screen command sets 480 by 800,
		// they sit at scale 1 and y 0.3 and Rate has moved.
		Assert.Equal(1.5f, items.localScale.x, 3);
		Vector3 landscape=rate.position;
		Example.Run("screen 480 800");
		Wait(0.2f);
		Assert.Equal(1f, items.localScale.x, 3);
		Assert.Equal(0.3f, items.position.y, 3);
		Assert.NotEqual(landscape, rate.position);
	}

	[Fact]
	public void SoundSettingGoesOnEffectsOffAndIsKept() {
		Wait(1);
		Assert.True(Logged("played Music"));
		Example.Tap("SoundFx");
		Assert.True(Logged("stopped Music"));
		// The SoundFx offset shows the setting: (0.5, 0.5) once music stops and (0, 0) after the
		// second tap, which stays so across a restart, and (0, 0.5) when music comes back on.
		Assert.Equal(new Vector2(0.5f, 0.5f), Offset("SoundFx"));
		Example.Tap("SoundFx");
		Assert.Equal(new Vector2(0, 0), Offset("SoundFx"));
		Restart();
		Wait(1);
		Assert.False(Logged("played Music"));
		Assert.Equal(new Vector2(0, 0), Offset("SoundFx"));
		Example.Tap("SoundFx");
		Assert.True(Logged("played Music"));
		Assert.Equal(new Vector2(0, 0.5f), Offset("SoundFx"));
	}

	[Fact]
	public void EachModeLoadsTheGameInThatModeWithTheBusyIndicator() {
		string[] modes={ "Arcade", "TimeAttack", "Freekick", "Target" };
		SceneBase.GameModes[] expected={ SceneBase.GameModes.ARCADE, SceneBase.GameModes.TIME_ATTACK, SceneBase.GameModes.FREEKICK, SceneBase.GameModes.TARGET };
		for (int i=0; i<modes.Length; i++) {
			Restart();
			Example.Tap(modes[i]);
			Assert.NotNull(GameObject.Find("Indicator(Clone)"));
			Assert.True(WaitFor(() => Logged("level Game loaded")));
			Assert.Equal(expected[i], Get<SceneBase.GameModes>(typeof(SceneBase), "gameMode"));
			Assert.Null(GameObject.Find("Indicator(Clone)"));
		}
	}

	[Fact]
	public void RestoreSignsOnAndSignoutSignsOff() {
		Example.Tap("Restore");
		// The name text is padded with eight spaces when signed on and when signed off.
		Assert.Equal("        Sam Example", NameText);
		Assert.True(Find("Signout").renderer.enabled);
		Example.Tap("Signout");
		Assert.True(Logged("Facebook: signed out"));
		Assert.Equal("        Sign On Facebook", NameText);
		Assert.False(Find("Signout").renderer.enabled);
		// Without the FACEBOOK_USER variable the next sign-on fails and the menu stays signed out.
		Environment.SetEnvironmentVariable("FACEBOOK_USER", null);
		Example.Tap("Restore");
		Assert.True(Logged("sign-on failed"));
		Assert.Equal("        Sign On Facebook", NameText);
		Assert.False(Find("Signout").renderer.enabled);
	}

	[Fact]
	public void ProfileAndProAreNotInThisBuildAndExitOpensTheStore() {
		Example.Tap("Exit");
		Assert.True(Logged("opened market://search?q=pub:"));
		Example.Tap("Profile");
		Wait(0.1f);
		Assert.True(Logged("level Profile is not part of this build"));
		Restart();
		Example.Tap("Pro");
		Wait(0.1f);
		Assert.True(Logged("level Purchase is not part of this build"));
	}

	[Fact]
	public void MultiplayerAsksTheServiceAndLoadsTheGame() {
		Example.Tap("Multiplayer");
		Assert.NotNull(GameObject.Find("Indicator(Clone)"));
		Assert.True(WaitFor(() => Logged("level Game loaded")));
		Assert.Equal(60f, Get<float>(typeof(SceneBase), "gameDuration"));
		Assert.Equal(1, Get<int>(typeof(SceneBase), "stadCode"));
		// timeToStart must lie within 61 seconds from now.
		Assert.InRange((Get<DateTime>(typeof(SceneBase), "timeToStart")-DateTime.Now).TotalSeconds, 0, 61);
	}

	[Fact]
	public void IconAdShowsAfterTwoSecondsAndOpensItsUrl() {
		Wait(1.9f);
		Assert.False(Find("Ad").activeSelf);
		Assert.True(WaitFor(() => Find("Ad").activeSelf));
		Example.Tap("Ad");
		Assert.True(Logged("opened https://apps.example/ios/"));
		Assert.Null(GameObject.Find("AdIcon"));
	}

	[Fact]
	public void IconAdWithinHalfAnHourComesFromTheSavedCopyAndAnyTapClosesIt() {
		Assert.True(WaitFor(() => Find("Ad").activeSelf));
		Offline(() => {
			// Seeds UnityEngine.Random before the restart so that the run repeats the same way.
			UnityEngine.Random.seed=7;
			Restart();
			Assert.True(WaitFor(() => Find("Ad").activeSelf));
			// Tapping a menu button while the ad shows closes the ad without opening its link.
			Example.Tap("Arcade");
			Assert.Null(GameObject.Find("AdIcon"));
			Assert.False(Logged("opened https://apps.example/"));
		});
	}
}
