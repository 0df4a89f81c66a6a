/*
 * Plays each game mode and checks scores, lives, clocks and menus through the log and by reading
 * the game's private fields (score, lives, goalState, pPos) by reflection. Some tests force a
 * state directly, by setting fields or calling Goal, TargetHit or Collided, instead of playing up
 * to it. The Wait(3) or Wait(4) at the start of most tests lets the count-down finish, which ends
 * with the whistle about 3.2 seconds in.
 */
using System;
using UnityEngine;
using Xunit;

public class GameTests : Play {
	static float Score { get { return Get<float>(game, "score"); } }
	static int Lives { get { return Get<int>(game, "lives"); } }
	static bool ShootShown { get { return Find("Football").transform.localScale.x>0; } }
	static GameObject Tackle(int competitor) {
		return Find("Competitors").transform.GetChild(competitor).FindChild("Hips").FindChild("Spine").FindChild("Chest").FindChild("Tackle").gameObject;
	}
	static void Goal() {
		// goalState is set to 1 before Goal is called; the tests then wait for it to return to 0
		// before the next shot.
		Set(game, "goalState", 1);
		game.Goal();
	}

	[Fact]
	public void ArcadeCountsDownRunsScoresMovesAndEndsWithTheLives() {
		// Offline, no ad asks for a random number: the same run each time.
		Offline(() => Mode("Arcade"));
		Assert.True(Find("CountDown").activeSelf);
		Wait(3.2f);
		Assert.True(Logged("played Whistle"));
		Assert.False(Find("CountDown").activeSelf);
		Wait(1);
		float before=Score;
		Wait(1);
		Assert.True(Score>before);
		Example.Swipe("left");
		Assert.Equal(-1f, Get<float>(game, "pPos"));
		Assert.True(Until(() => Find("MenuBack").activeSelf, 120));
		Assert.Equal(0, Lives);
		// Two Faul sounds for the two lives lost; the fall test shows Arcade starting with two
		// lives.
		Assert.Equal(2, Count("played Faul"));
	}

	[Fact]
	public void TimeAttackClockCountsDownFromSixtyAndEndsTheGame() {
		Mode("TimeAttack");
		Wait(4.5f);
		// The digits use the same row formula, 0.9375 − n/16, as Lives0 below: 4.5 seconds in,
		// Time1 is expected on row 5 and Time2 on row 0.
		Assert.Equal(0.9375f-5/16f, Offset("Time1").y, 3);
		Assert.Equal(0.9375f, Offset("Time2").y, 3);
		// Counting the 4.5 seconds already waited, the game must end after 58.5 and before 66.5
		// seconds from the start of the mode.
		Assert.False(Until(() => Find("MenuBack").activeSelf, 54));
		Assert.True(Until(() => Find("MenuBack").activeSelf, 8));
		Assert.Equal(0.9375f, Offset("Time1").y, 3);
	}

	[Fact]
	public void FreekickShootsAndEndsWhenTheFiveLivesAreOut() {
		Mode("Freekick");
		Wait(3);
		Assert.Equal(5, Lives);
		for (int shot=1; shot<=5; shot++) {
			Assert.True(Until(() => ShootShown, 10));
			Example.Flick("Shoot", 300, 40);
			Assert.NotNull(Find("Ball").GetComponent<Ball>());
			Assert.True(Until(() => Lives==5-shot, 5));
			Assert.True(Until(() => Offset("Lives0").y==0.9375f-(5-shot)/16f, 1));
			if (shot<5) Assert.True(Until(() => Get<int>(game, "goalState")==0, 6));
		}
		Assert.Equal(5, Count("played Kick"));
		Assert.True(Until(() => Find("MenuBack").activeSelf, 5));
	}

	[Fact]
	public void TargetHitByTheBallScores() {
		Mode("Target");
		Assert.True(Until(() => ShootShown, 5));
		Assert.NotEqual(0, Find("Targets").transform.childCount);
		Example.Flick("Shoot", 0, 150);
		Transform ball=Find("Ball").transform, target=Find("HitTarget").transform;
		// The ball is put 0.5 short of the target along its own velocity, so its next steps carry
		// it into the target.
		ball.position=target.position-ball.rigidbody.velocity.normalized*0.5f;
		Assert.True(Until(() => Score>=20, 1));
		Assert.True(Logged("played Woosh"));
	}

	[Fact]
	public void TargetHitsScoreMoreInOneShotAndWithAStreakAndTheTargetScoreMovesTheLevelOn() {
		Mode("Target");
		game.TargetHit();
		Assert.Equal(20f, Score);
		game.TargetHit();
		// The second hit in a row adds 40 rather than 20, taking the score from 20 to 60.
		Assert.Equal(60f, Score);
		Set(game, "targetCounter", 0);
		Set(game, "freekickCounter", 1);
		game.TargetHit();
		// With targetCounter cleared and freekickCounter at 1, the next hit again adds 40 (60 to
		// 100) and LastLevel becomes 1; two more hits raise it to 2.
		Assert.Equal(100f, Score);
		Assert.Equal(1, PlayerPrefs.GetInt("LastLevel", 0));
		game.TargetHit();
		game.TargetHit();
		Assert.Equal(2, PlayerPrefs.GetInt("LastLevel", 0));
		Assert.True(Until(() => Find("TargetFinish").activeSelf, 5));
	}

	[Fact]
	public void PauseMenuStopsTimeShowsHelpAndLeadsBackOrAgain() {
		Mode("Arcade");
		Wait(4);
		Example.Tap("Button");
		Assert.True(Find("MenuBack").activeSelf);
		Assert.Equal(0f, Time.timeScale);
		Example.Tap("Profile");
		Assert.True(Find("Help").activeSelf);
		Example.Key("Escape");
		Assert.False(Find("Help").activeSelf);
		Example.Tap("Button");
		Assert.False(Find("MenuBack").activeSelf);
		Assert.Equal(1f, Time.timeScale);
		Example.Run("pause");
		Assert.True(Find("MenuBack").activeSelf);
		Assert.Equal(0f, Time.timeScale);
		Example.Tap("Restore");
		Assert.True(Until(() => Count("level Game loaded")==2, 1));
		Example.Key("Escape");
		Assert.True(Find("MenuBack").activeSelf);
		Example.Key("Escape");
		Assert.True(Until(() => Logged("level Menu loaded") && GameObject.Find("MenuItems")!=null, 1));
	}

	[Fact]
	public void GoalPhotoIsPostedToFacebookAfterSigningOn() {
		Mode("Arcade");
		Wait(4);
		Goal();
		Wait(0.1f);
		Assert.True(Find("Photo").activeSelf);
		Assert.True(Logged("played Camera"));
		Example.Tap("Photo");
		Assert.True(Logged("Facebook: signed on as Sam Example"));
		Assert.True(Logged("Facebook: posted an image of"));
		Assert.False(Find("Photo").activeSelf);
	}

	[Fact]
	public void HighScoreIsKeptPerModeAndMarkedWhenBeaten() {
		PlayerPrefs.SetInt("High_Score_ARCADE", 3);
		PlayerPrefs.SetInt("High_Score_FREEKICK", 500);
		Mode("Arcade");
		Assert.Equal("High Score: 3", Find("HighScore").GetComponent<TextMesh>().text);
		Wait(4);
		Set(game, "score", 250f);
		Set(game, "lives", 0);
		Assert.True(Until(() => Find("MenuBack").activeSelf, 5));
		int high=PlayerPrefs.GetInt("High_Score_ARCADE", 0);
		// The score is set to 250 just before the game ends, so the saved high score may rise
		// slightly above it in the last moments of play.
		Assert.InRange(high, 250, 260);
		Assert.Equal("High Score: "+high, Find("HighScore").GetComponent<TextMesh>().text);
		Assert.True(Find("NumberOne").activeSelf);
		Assert.Equal(500, PlayerPrefs.GetInt("High_Score_FREEKICK", 0));
	}

	[Fact]
	public void AFallCostsALifeAndFiftyPointsThenSixMetresOfGrace() {
		Mode("Arcade");
		Wait(4);
		Game.distance=10;
		Set(game, "score", 100f);
		// At distance 10 the fall takes a life (2 to 1) and 50 points (100 to 50).
		game.Collided("Comp", Tackle(0));
		Assert.Equal(1, Lives);
		Assert.Equal(50f, Score);
		Assert.True(Until(() => !Get<bool>(game, "paused"), 5));
		// Grace lasts six past the fall at 10: a tackle at 15.9 costs nothing, and at 16.1 only
		// the Comp tackle, not CompBody, takes the last life.
		Game.distance=15.9f;
		game.Collided("Comp", Tackle(0));
		Assert.Equal(1, Lives);
		Game.distance=16.1f;
		game.Collided("CompBody", Tackle(0));
		Assert.Equal(1, Lives);
		game.Collided("Comp", Tackle(0));
		Assert.Equal(0, Lives);
	}

	[Fact]
	public void TheRightMovePastACompetitorGivesTwenty() {
		Mode("Arcade");
		Wait(4);
		Game.distance=20;
		Competitor c=Find("Competitors").transform.GetChild(0).GetComponent<Competitor>();
		Transform hip=Find("Hips").transform;
		float before=Score;
		Example.Touch(new Vector2(Screen.width/2f, Screen.height/2f), new Vector2(0, 0), 0);
		c.intendedAction=2;
		c.transform.position=new Vector3(hip.position.x-0.8f, 0, hip.position.z+1.5f);
		Wait(0.1f);
		// The upper bound of 23 leaves room for the score's rise with time, shown in the first
		// test, during the 0.1 seconds waited.
		Assert.InRange(Score-before, 20, 23);
		Assert.True(Logged("shown ScoreUp(Clone)"));
	}

	[Fact]
	public void FreekickGoalScoresTwentyAndFortyWithFireAfterTwoInARow() {
		Mode("Freekick");
		Wait(3);
		foreach (float points in new float[] { 20, 20, 40 }) {
			Assert.True(Until(() => ShootShown, 10));
			float before=Score;
			Goal();
			Assert.Equal(before+points, Score);
			Assert.True(Logged("played Goal"));
			Assert.True(Until(() => Get<int>(game, "goalState")==0, 6));
		}
	}

	[Fact]
	public void ArcadeGoalDoublesTheScoreAndTheLivesLeftArePaid() {
		Mode("Arcade");
		Wait(4);
		Set(game, "score", 100f);
		Goal();
		Assert.Equal(200f, Score);
		Assert.True(Until(() => Find("MenuBack").activeSelf, 6));
		// The goal doubles 100 to 200, and 40 more is paid for the lives left when the game ends.
		Assert.Equal(240f, Score);
	}

	[Fact]
	public void DistanceDigitsShowEachPlaceAndHideLeadingZeros() {
		Mode("Arcade");
		Set(game, "score", 1234f);
		Example.Frame();
		for (int place=0; place<4; place++) {
			int digit=new int[] { 4, 3, 2, 1 }[place];
			// For 1234, place 0 shows 4 and place 3 shows 1; each offset must equal 0.9 − digit/10
			// up to a whole number, as texture offsets wrap.
			float wrap=Offset("Distance"+place).y-(0.9f-digit/10f);
			Assert.Equal(0, wrap-Math.Round(wrap), 3);
		}
		Assert.Equal(0.1f, Find("Distance3").renderer.material.mainTextureScale.y, 3);
		// A place past the number's length is hidden by a texture scale of 0.001, while shown
		// digits use 0.1.
		Assert.Equal(0.001f, Find("Distance4").renderer.material.mainTextureScale.y, 3);
		Set(game, "score", 7f);
		Example.Frame();
		// For 7, place 0 is 0.9 − 0.7 = 0.2 and place 1 is already hidden.
		Assert.Equal(0.2f, Offset("Distance0").y, 3);
		Assert.Equal(0.001f, Find("Distance1").renderer.material.mainTextureScale.y, 3);
	}
}
