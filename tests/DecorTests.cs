/*
 * Drives the animated decor with simulated touches and single frames, then checks transforms and
 * texture offsets. The checks cover pressed buttons shrinking or sliding and coming back, a popup
 * button growing in, score badges rising and expiring, and targets spinning, circling and
 * drifting. They also cover the menu light pulsing, textures scrolling and the busy indicator
 * ticking.
 */
using UnityEngine;
using Xunit;

public class DecorTests : Play {
	/// <summary>
	/// A press is a Began touch followed by a Stationary touch on every frame until the given
	/// seconds of frame time have passed, so the button sees a held finger.
	/// </summary>
	static void Hold(string name, float seconds) {
		Vector2 at=Example.OnScreen(name);
		Input.SetTouch(TouchPhase.Began, at);
		Example.Frame();
		for (float t=0; t<seconds; t+=Engine.FrameTime) {
			Input.SetTouch(TouchPhase.Stationary, at);
			Example.Frame();
		}
	}
	static void Release() {
		// Ends the touch wherever the pointer last was.
		Input.SetTouch(TouchPhase.Ended, Input.mousePosition);
		Example.Frame();
	}

	[Fact]
	public void ButtonsShrinkOrSlideWhilePressedPopInAndBadgesFloatAway() {
		Wait(0.5f);
		Transform sound=Find("SoundFx").transform, pro=Find("Pro").transform, logo=Find("Logo").transform;
		Vector3 full=sound.localScale, place=pro.position, size=logo.localScale;
		Hold("SoundFx", 0.5f);
		Assert.Equal(full.x*0.9f, sound.localScale.x, 3);
		Release();
		Wait(0.5f);
		Assert.Equal(full.x, sound.localScale.x, 3);
		Hold("Pro", 0.5f);
		Assert.Equal(place.x+0.4f, pro.position.x, 2);
		Release();
		Wait(0.5f);
		Assert.Equal(place.x, pro.position.x, 2);
		logo.gameObject.AddComponent<PopupButton>();
		Example.Frame();
		// Right after being added the popup sits at zero scale; a second later it is back at full
		// size and the component has removed itself.
		Assert.Equal(0f, logo.localScale.x);
		Wait(1);
		Assert.Equal(size, logo.localScale);
		Assert.Null(logo.GetComponent<PopupButton>());

		Restart();
		Mode("Arcade");
		Transform badge=((GameObject)Object.Instantiate(game.scoreFab, new Vector3(0, 0.5f, 5), Quaternion.identity)).transform;
		Wait(1);
		Assert.True(badge.position.y>0.6f);
		Wait(2.1f);
		Assert.True(badge==null);
	}

	[Fact]
	public void TargetsSpinCircleAndDriftWithinTheGoalMouth() {
		Mode("Target");
		Transform spin=((GameObject)Object.Instantiate(game.targetFabs[0], new Vector3(0, 1, 10), Quaternion.identity)).transform.FindChild("HitTarget");
		GameObject round=(GameObject)Object.Instantiate(game.targetFabs[3], new Vector3(0, 2, 10), Quaternion.identity);
		round.GetComponent<TargetAround>().r=1.5f;
		Transform drift=((GameObject)Object.Instantiate(game.targetFabs[1], new Vector3(0, 1, 10), Quaternion.identity)).transform;
		Example.Frame();
		float angle=spin.localRotation.eulerAngles.z;
		Vector3 start=drift.position, last=round.transform.position;
		for (int i=0; i<600; i++) {
			Example.Frame();
			// The circling target must stay 1.5 from its centre (0, 2, 10) on every frame, while
			// the drifting one keeps inside the goal-mouth box.
			Assert.Equal(1.5f, (round.transform.position-new Vector3(0, 2, 10)).magnitude, 3);
			Assert.InRange(drift.position.x, -2.51f, 2.81f);
			Assert.InRange(drift.position.y, 0.89f, 1.81f);
		}
		Assert.NotEqual(angle, spin.localRotation.eulerAngles.z, 0);
		Assert.NotEqual(last, round.transform.position);
		Assert.NotEqual(start, drift.position);
	}

	[Fact]
	public void DecorPulsesScrollsKeepsItsTileAndTheIndicatorTicks() {
		Transform light=Find("Light0").transform;
		Wait(0.1f);
		float first=light.localScale.x;
		Wait(0.2f);
		Assert.InRange(light.localScale.x, 1f, 3f);
		Assert.NotEqual(first, light.localScale.x);
		Assert.Equal(light.localScale.x, light.localPosition.z, 3);
		Assert.Equal(new Vector2(0, 0.5f), Offset("Logo"));
		Example.Tap("Profile");
		Wait(0.25f);
		float tick=GameObject.Find("Indicator(Clone)").transform.localRotation.eulerAngles.z;
		// The indicator steps 30 degrees each tenth of a second through twelve positions: at
		// Time.time 12.34, (int)123.4 % 12 is 3, giving 90 degrees.
		Assert.Equal((int)(Time.time*10)%12*30f, tick, 1);

		Restart();
		Mode("Arcade");
		Assert.Equal(new Vector2(Time.time*1.021f, Time.time*0.372f), Offset("Board"));
	}
}
