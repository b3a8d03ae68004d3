/*
 * Drives the quick-play scene through a Play's script and checks a match from the menu through
 * kick-off, goals, half time and extra time to the final scorecard. KickOffCount polls the
 * kick-off text, collecting each new text until it has shown KICK OFF! and the state is back to
 * Gameplay. State reads the current game state as a string. Goals are staged by setting the ball's
 * last owner, kicking it, and placing it beyond a goal line at z 77 or -77, then reading the score
 * and goal text from show.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Xunit;
using static Kickmen.Tests.Play;

namespace Kickmen.Tests {

	/// <summary>
	/// Team 0 is the player's side, shown as P1U, and team 1 is the CPU. In the first half team 0
	/// defends the south goal at negative z.
	/// </summary>
	public class MatchTests {

		// The kick-off count's texts in the order seen, until the game is back in Gameplay.
		static List<string> KickOffCount (Play play) {
			List<string> seen = new List<string> ();
			// The wait starts from the text already on screen, so only changes are recorded.
			string last = (string)play.Get ("KickOffUI.theText.text");
			play.WaitUntil (() => {
				string text = (string)play.Get ("KickOffUI.theText.text");
				if (text != last) {
					seen.Add (text);
					last = text;
				}
				// Both conditions must hold, so a KICK OFF! that shows before play resumes keeps
				// the wait going.
				return last == "KICK OFF!" && State (play) == "Gameplay";
			}, 20);
			return seen;
		}

		static string State (Play play) {
			// ToString gives the names the tests compare, such as "Gameplay" and "HalfTime".
			return play.Get ("GameStateManager.currentGameState").ToString ();
		}

		[Fact]
		public void QuickPlayMenuWarnsAndItsOptionsTakeEffect () {
			Play play = new Play ("QuickPlay");
			Assert.Equal (1f, F (play, "QuickPlayMenu.QPwarning.alpha"));
			play.Run ("call QuickPlayMenu.WarningOk");
			Assert.Equal (0f, F (play, "QuickPlayMenu.QPwarning.alpha"));

			// The starting items are read first so the later checks can be stated relative to
			// them.
			int turf = (int)play.Get ("QuickPlayMenu.turfCycler.currentItem"), timeOfDay = (int)play.Get ("QuickPlayMenu.TODCycler.currentItem");
			// A field of a list's value-type element: the time of day's colour.
			play.Run ("set QuickPlayMenu.TODcolours." + (timeOfDay + 2) % 3 + ".r 0.25");
			string screen = play.Run ("set QuickPlayMenu.TeamSize.value 4\nset QuickPlayMenu.MatchLength.value 25\nset QuickPlayMenu.BallWeight.value 0.8\n"
				+ "call QuickPlayMenu.turfCycler.CycleDown\ncall QuickPlayMenu.weatherCycler.CycleUp\ncall QuickPlayMenu.weatherCycler.CycleUp\n"
				+ "call QuickPlayMenu.VFXcycler.CycleDown\ncall QuickPlayMenu.BallType.CycleUp\ncall QuickPlayMenu.TODCycler.CycleDown\n"
				+ "wait 0.1\ncall QuickPlayMenu.GoQuickPlay\nwait 0.1\nshow");
			Assert.Contains ("players: 4 - 4", screen);
			Assert.Equal (0f, F (play, "QuickPlayMenu.theCanvasGroup.alpha"));
			// A match length of 25 shows up as a clock speed multiplier of 10.
			Assert.Equal (10f, F (play, "TheTimer.speedMultiplier"));
			Assert.Equal (0.8f, F (play, "Ball.ourRigidbody.drag"));
			// (turf + 9) % 10 is one step down among ten pitches: from 0 it wraps to 9.
			Assert.Equal ((turf + 9) % 10, play.Get ("PitchManager.pitchValue"));
			// One CycleDown of the VFX cycler leaves item 4 active and item 0 off. With it, the
			// lo-fi effect is on with the GameBoy palette.
			Assert.Equal (true, play.Get ("QuickPlayMenu.VFXcycler.itemsToCycle.4.activeSelf"));
			Assert.Equal (false, play.Get ("QuickPlayMenu.VFXcycler.itemsToCycle.0.activeSelf"));
			// Two CycleUps of the weather give wind and no rain.
			Assert.Equal (true, play.Get ("WeatherManager.wind.activeSelf"));
			Assert.Equal (false, play.Get ("WeatherManager.rain.activeSelf"));
			// Track 2 holds the ball type, so one CycleUp gives BallType_1.
			Assert.Equal ("BallType_1", ((Dictionary<int, string>)play.Get ("Ball.ourAnim.state.Tracks"))[2]);
			Assert.Equal (true, play.Get ("QuickPlayMenu.loFiFX.enabled"));
			Assert.Equal (Colorful.LoFiPalette.Preset.GameBoy, play.Get ("QuickPlayMenu.loFiFX.Palette"));
			// The sprite takes the chosen colour, including the 0.25 red written before
			// GoQuickPlay, so the list element is read when the option takes effect.
			Assert.Equal (play.Get ("QuickPlayMenu.TODcolours." + (timeOfDay + 2) % 3), play.Get ("QuickPlayMenu.TODsprite.color"));
			Assert.Equal (0.25f, ((Color)play.Get ("QuickPlayMenu.TODsprite.color")).r);
		}

		[Fact]
		public void NoWarningOnceTheLeagueHasBeenSaved () {
			Play league = new Play ("LeaguePlay");
			// One second of the league saves it. A quick play on that directory then skips the
			// warning and shows the menu straight away.
			league.Run ("wait 1");
			Play play = new Play ("QuickPlay", league.SaveDir);
			Assert.Equal (0f, F (play, "QuickPlayMenu.QPwarning.alpha"));
			Assert.Equal (1f, F (play, "QuickPlayMenu.theCanvasGroup.alpha"));
		}

		// Also issue 3's full match: left to itself (the clock sped up) it runs to 30:00 and 60:00 and shows the scorecard.
		// This seed's match gets no extra time: no icons come.
		[Fact]
		public void MatchRunsFromKickOffThroughHalfTimeToTheScorecard () {
			Play play = new Play ("QuickPlay", null, 2);
			Assert.Equal (false, play.Get ("ExtraTimeManager.DoExtraTime"));
			// One second after GoQuickPlay the teams are lined up.
			Assert.Contains ("state: AllLinedUp", play.Run ("call QuickPlayMenu.GoQuickPlay\nwait 1\nshow"));
			Assert.Equal (new List<string> { "-3-", "-2-", "-1-", "KICK OFF!" }, KickOffCount (play));
			// Half a second after kick-off the clock has moved off 00:00.
			Assert.DoesNotContain ("timer: 00:00", play.Run ("wait 0.5\nshow"));

			// At 300 times speed, half time comes within the wait's limit.
			play.Run ("set TheTimer.speedMultiplier 300");
			play.WaitUntil (() => State (play) == "HalfTime", 10);
			string screen = play.Run ("show");
			Assert.Contains ("CameraStateManager/caption: HALFTIME", screen);
			// By half time the half state already reads SecondHalf.
			Assert.Contains ("half: SecondHalf", screen);
			Assert.Contains ("timer: 30:", screen);
			// The short wait lets the goals swap before they are checked.
			play.Run ("wait 0.1");
			// Goals swapped: team 0 now defends the north goal, and that goal counts as team 0's.
			Assert.True (((Vector3)play.Get ("TeamManager.teams.0.ourGoal.ourTransform.position")).z > 0);
			Assert.Equal (0, play.Get ("TeamManager.teams.0.ourGoal.ourTeam"));
			Assert.Equal (new List<string> { "-3-", "-2-", "-1-", "KICK OFF!" }, KickOffCount (play));

			play.WaitUntil (() => play.Get ("GameStateManager.halfState").Equals (HalfState.EndHalf), 10);
			screen = play.Run ("show");
			Assert.Contains ("HalfTimeText: HOME TIME!", screen);
			Assert.Contains ("timer: 60:", screen);
			Assert.Contains ("state: NotInGame", screen);
			// The scorecard is not yet shown. It appears within the next 5.5 seconds.
			Assert.DoesNotContain ("FinalScorecard/theScores", screen);
			Assert.Empty ((IList)play.Get ("ExtraTimeManager.ouricons"));

			screen = play.Run ("wait 5.5\nshow");
			// The expected line is built from the live scores, because this seed's result is not
			// fixed by the test.
			Assert.Contains ("FinalScorecard/theScores: P1U <size=+20>" + play.Get ("TeamManager.teams.0.score") + " - " + play.Get ("TeamManager.teams.1.score") + "</size> CPU", screen);
			Assert.Contains ("RightResult4/label: ", screen);
			// Kick on the scorecard asks for Scene_01. Kick is released afterwards, outside the
			// checked output.
			Assert.Contains ("scene requested: Scene_01", play.Run ("press Kick\nwait 0.1"));
			play.Run ("release Kick");
		}

		[Fact]
		public void GoalScoresTwoRefereeKissesTheScorerAndALeadEnhancesTheOpponents () {
			Play play = KickedOff ();
			float aggression = F (play, "TeamManager.teams.1.ourTeamProfile.Aggression");
			// Team 0 starts on 1 and the kick comes from z 30. The goal's 2 points make the 3 - 0
			// shown.
			string screen = play.Run ("set TeamManager.teams.0.score 1\nset Ball.lastOwner PLAYER_0_Striker_0\n"
				+ "call Ball.Kick 0,40 1 0,0,30 false\ncall Ball.SetToPosition 0,1,77 false\nwait 0.1\nshow");
			Assert.Contains ("TeamManager/ScoreText: 3 - 0", screen);
			Assert.Contains ("UIManager/goalText: GOAL! +2 POINTS", screen);
			Assert.Contains ("state: GoalScored", screen);

			play.WaitUntil (() => play.Get ("TeamManager.theRef.objectState").Equals (ObjectState.Kissing), 10);
			Vector3 referee = (Vector3)play.Get ("TeamManager.theRef.ourTransform.position");
			Vector3 scorer = (Vector3)play.Get ("TeamManager.lastGoalScorer.ourTransform.position");
			Assert.Equal ("PLAYER_0_Striker_0", play.Get ("TeamManager.lastGoalScorer.name"));
			// The referee reaches Kissing within 4 units of the scorer, the striker set as the
			// ball's last owner.
			Assert.True (Vector3.Distance (referee, scorer) < 4f);

			Assert.Equal (new List<string> { "-3-", "-2-", "-1-", "KICK OFF!" }, KickOffCount (play));
			// A 3-goal lead raises the CPU's Aggression; the next test shows that a 2-goal lead
			// does not.
			Assert.True (F (play, "TeamManager.teams.1.ourTeamProfile.Aggression") > aggression);

			// EndMatch plus seven seconds reaches the scorecard with the winner's text.
			screen = play.Run ("call TheTimer.EndMatch\nwait 7\nshow");
			Assert.Contains ("FinalScorecard/theScores: P1U <size=+20>3 - 0</size> CPU", screen);
			Assert.Contains ("LeftResult0/label: 3", screen);
			Assert.Contains ("YOU HAVE WON THE SPORT, THIS TIME.", screen);
		}

		[Fact]
		public void GoalValueComesFromTheZoneTheOwnHalfOrBeingCarriedIn () {
			Play play = KickedOff ();
			float aggression = F (play, "TeamManager.teams.1.ourTeamProfile.Aggression");

			// Shot from the pitch zone in front of the north goal: the zone's value (1); a 2-goal lead enhances nobody.
			string screen = play.Run ("set TeamManager.teams.0.score 1\nset Ball.lastOwner PLAYER_0_Striker_0\ncall Ball.SetToPosition 20,0.5,50 false\nwait 0.05\n"
				+ "call Ball.Kick 0,40 1 20,0,50 false\ncall Ball.SetToPosition 0,1,77 false\nwait 0.1\nshow");
			Assert.Contains ("UIManager/goalText: GOAL! +1 POINT", screen);
			// The preset 1 plus the zone's 1 gives 2.
			Assert.Contains ("score: P1U 2 - 0 CPU", screen);
			// Out of Gameplay a goal counts nothing.
			Assert.Contains ("score: P1U 2 - 0 CPU", play.Run ("wait 2.5\ncall Ball.SetToPosition 0,1,-77 false\nwait 0.1\nshow"));
			KickOffCount (play);
			// After the kick-off the 2-0 lead has left Aggression unchanged.
			Assert.Equal (aggression, F (play, "TeamManager.teams.1.ourTeamProfile.Aggression"));

			// Team 1 shoots from its own half into team 0's (south) goal: 3 for team 1.
			screen = play.Run ("set Ball.lastOwner PLAYER_1_Striker_0\ncall Ball.Kick 0,-40 1 0,0,30 false\ncall Ball.SetToPosition 0,1,-77 false\nwait 0.1\nshow");
			Assert.Contains ("UIManager/goalText: GOAL! +3 POINTS", screen);
			Assert.Contains ("score: P1U 2 - 3 CPU", screen);
			KickOffCount (play);

			// Carried in by its owner: 1, though last kicked from the own half.
			play.Run ("set Ball.KickedFrom 0,0,-30\nset TeamManager.currentControlledPlayer.ourTransform.position 8,0,66\ncall Ball.SetToPosition 8,0.5,67 false\nwait 0.1");
			Assert.Equal (play.Get ("TeamManager.currentControlledPlayer"), play.Get ("Ball.ourOwner"));
			// Moving the owner to z 79 carries the ball over the north line. The goal is worth 1,
			// not the own-half value.
			screen = play.Run ("set TeamManager.currentControlledPlayer.ourTransform.position 8,0,79\nwait 0.1\nshow");
			Assert.Contains ("UIManager/goalText: GOAL! +1 POINT", screen);
			Assert.Contains ("score: P1U 3 - 3 CPU", screen);
		}

		// Just after the kick-off nobody has owned the ball yet: it still bounces off the wall as any ball does.
		// The referee's finder is disabled: he never takes the ball, even free to own it.
		[Fact]
		public void ABallNobodyOwnedHitsTheWallAndTheRefereeNeverTakesIt () {
			Play play = KickedOff ();
			Assert.Null (play.Get ("Ball.lastOwner"));
			// The kick from x 70 sends the ball into the side wall. The lastPassedTo set just
			// before is cleared within the half second.
			play.Run ("set Ball.lastPassedTo PLAYER_1_Striker_0\ncall Ball.SetToPosition 70,0.5,0 false\ncall Ball.Kick 40,0 0 70,0,0 false\nwait 0.5");
			Assert.Null (play.Get ("Ball.lastPassedTo"));

			// The ball is placed half a unit above the referee with CanOwnBall forced true, and he
			// still does not take it.
			play.Run ("set TeamManager.theRef.ballManager.CanOwnBall true\ncall Ball.SetToPosition " + V ((Vector3)play.Get ("TeamManager.theRef.ourTransform.position") + new Vector3 (0, 0.5f, 0)) + " false\nwait 0.1");
			Assert.NotEqual (play.Get ("TeamManager.theRef"), play.Get ("Ball.ourOwner"));
			Assert.Null (play.Get ("TeamManager.theRef.ballManager.ourBall"));
		}

		[Fact]
		public void ExtraTimeIconsComeAfterMinute40AndTheControlledPlayersTouchTakesMinutesOff () {
			Play play = KickedOff ();
			int at = (int)play.Get ("ExtraTimeManager.spawnAtTime");
			int count = (int)play.Get ("ExtraTimeManager.iconsToSpawn");
			// The spawn minute lies between 40 and 52, and iconsToSpawn icons appear together.
			Assert.InRange (at, 40, 52);
			Assert.Equal (true, play.Get ("ExtraTimeManager.DoExtraTime")); // this seed's match gets extra time

			play.Run ("set TheTimer.speedMultiplier 300");
			// The clock runs at 300 until three minutes before the spawn minute, then at 60, so
			// the wait stops in the last minute before it without overshooting.
			play.WaitUntil (() => F (play, "TheTimer.minutes") >= at - 3, 30);
			play.Run ("set TheTimer.speedMultiplier 60");
			play.WaitUntil (() => F (play, "TheTimer.minutes") >= at - 1, 5);
			Assert.True (F (play, "TheTimer.minutes") < at);
			Assert.Empty ((IList)play.Get ("ExtraTimeManager.ouricons"));
			// The icons appear only once the spawn minute is reached.
			play.WaitUntil (() => ((IList)play.Get ("ExtraTimeManager.ouricons")).Count == count, 5);
			Assert.True (F (play, "TheTimer.minutes") >= at);

			// An AI player on an icon takes nothing; the controlled player takes 4 to 7 minutes off.
			play.Run ("set TheTimer.speedMultiplier 0");
			float timer = F (play, "TheTimer.timer");
			play.Run ("set ExtraTimeManager.ouricons.0.transform.position " + V ((Vector3)play.Get ("TeamManager.teams.1.players.0.ourTransform.position")) + "\nwait 0.1");
			Assert.Equal (count, ((IList)play.Get ("ExtraTimeManager.ouricons")).Count);
			// An icon moved onto a CPU player stays in place and leaves the timer unchanged.
			Assert.Equal (timer, F (play, "TheTimer.timer"));
			play.WaitUntil (() => play.Get ("Ball.ourOwner") == null, 10);
			// Once the ball is free it is made collectible and put just in front of team 0's
			// player 0, who takes it and is under input control.
			play.Run ("set Ball.IsCollectible true\ncall Ball.SetToPosition " + V ((Vector3)play.Get ("TeamManager.teams.0.players.0.ourTransform.position") + new Vector3 (0, 0.5f, 1)) + " false\nwait 0.1");
			Assert.Equal (true, play.Get ("Ball.ourOwner.UnderInputControl"));
			play.Run ("set ExtraTimeManager.ouricons.1.transform.position " + V ((Vector3)play.Get ("Ball.ourOwner.ourTransform.position")) + "\nwait 0.02");
			Assert.Equal (count - 1, ((IList)play.Get ("ExtraTimeManager.ouricons")).Count);
			// His touch removes one icon and cuts the timer by 240 to 420, which is 4 to 7 minutes
			// counted in seconds.
			Assert.InRange (timer - F (play, "TheTimer.timer"), 240f, 420f);

			// EndMatch still ends the match after extra time has been granted.
			string screen = play.Run ("call TheTimer.EndMatch\nwait 0.1\nshow");
			Assert.Contains ("HOME TIME!", screen);
			Assert.Contains ("half: EndHalf", screen);
			Assert.Contains ("state: NotInGame", screen);
		}
	}
}
