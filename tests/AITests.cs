using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Kickmen.Tests.Play;

namespace Kickmen.Tests {

	/// <summary>
	/// Each test drives a scene through Play scripts of set, call and wait lines, then reads the
	/// game objects directly.
	/// </summary>
	public class AITests {

		// What the game logged (Debug.Log and the sounds played) while the script ran.
		static string Logged (Play play, string script) {
			// The game writes its log lines to standard error, so they are caught by swapping it
			// for a string writer.
			TextWriter stderr = Console.Error;
			StringWriter log = new StringWriter ();
			Console.SetError (log);
			try {
				play.Run (script);
			} finally {
				Console.SetError (stderr);
			}
			return log.ToString ();
		}

		// The ball lies still where nobody may take it: not collectible while within 8 of where it was last kicked from.
		static string Untouchable (Vector3 at, bool moving = false) {
			// The last argument to SetToPosition is true unless moving, where the caller sets a
			// velocity right after.
			return "set Ball.KickedFrom " + V (at) + "\nset Ball.IsCollectible false\ncall Ball.SetToPosition " + V (at) + (moving ? " false\n" : " true\n");
		}

		static object Private (object target, string field) {
			// GetField gives null for a missing field, so a wrong name fails here with a
			// NullReferenceException.
			return target.GetType ().GetField (field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue (target);
		}

		static string Name (object clip) {
			return ((UnityEngine.Object)clip).name;
		}

		// The ball at a player's feet, as when he wins it.
		static void GiveBall (Ball ball, ObjectController p) {
			// The current holder lets go first, so two players never hold the ball at once.
			if (ball.ourOwner != null) ball.ourOwner.ballManager.DisownBall ();
			p.ballManager.ourBallFinder.OwnBall (ball);
		}

		// Five a side, our striker on the ball and his partner up in their half: one of their defenders marks the partner;
		// when that marker wins the ball himself he dribbles on, his run 15 ahead of him along the ground.
		[Fact]
		public void MarkerWhoWinsTheBallDribblesOn () {
			Play play = KickedOff ("set QuickPlayMenu.TeamSize.value 5\nwait 0.1\n");
			TeamManager tm = play.Find<TeamManager> ();
			Ball ball = tm.mother.ball;
			GiveBall (ball, tm.teams[0].players[0]);
			ObjectController partner = tm.teams[0].players[1], marker = null;
			partner.ourTransform.position = new Vector3 (15, partner.ourTransform.position.y, 40);
			// The lambda assigns marker as it tests, so the first defender seen in MarkPlayer is
			// the one used.
			play.WaitUntil (() => (marker = tm.teams[1].players.Find (p => p.aiControl.currentStateName == "MarkPlayer")) != null, 10, 1f / 60);
			GiveBall (ball, marker);
			play.WaitUntil (() => marker.aiControl.currentStateName != "MarkPlayer", 5, 1f / 60);
			Vector3 run = marker.aiControl.desiredPosition - marker.ourTransform.position;
			Assert.Equal ("DribbleTowardsGoal", marker.aiControl.currentStateName);
			// Along the ground means a horizontal length of 15 within 1 and a height change under
			// 0.5; a run of (9, 0, 12) passes.
			Assert.True (Mathf.Abs (new Vector2 (run.x, run.z).magnitude - 15f) < 1f && Mathf.Abs (run.y) < 0.5f, V (run));
		}

		// While the pad's man charges a tackle, a dribbler who takes fright and turns to pass stops to look up: 10 on towards the goal.
		[Fact]
		public void DribblerWhoTurnsToPassUnderAChargingTackleStopsToLookUp () {
			Play play = KickedOff ();
			TeamManager tm = play.Find<TeamManager> ();
			ObjectController dribbler = tm.teams[1].players[0];
			ObjectAI ai = dribbler.aiControl;
			// Set once on the pad's man, before all trials.
			play.Run ("set TeamManager.currentControlledPlayer.tackleController.chargingTackle true");
			int passes = 0;
			for (int trial = 0; trial < 20; trial++) {
				// Each trial starts only once the dribbler has left PassBall and may own the ball
				// again, so GiveBall is not refused.
				play.WaitUntil (() => ai.currentStateName != "PassBall" && dribbler.ballManager.CanOwnBall, 5, 1f / 60);
				dribbler.ourTransform.position = new Vector3 (0, dribbler.ourTransform.position.y, 30);
				GiveBall (tm.mother.ball, dribbler);
				// Up to 600 frames, about 10 s, while he still holds the ball and has not turned
				// to pass.
				for (int f = 0; f < 600 && tm.mother.ball.ourOwner == dribbler && ai.currentStateName != "PassBall"; f++) {
					play.Run ("wait 0.0167");
				}
				// Trials that end with the ball lost or the time run out are not checked; only
				// turns to pass are.
				if (ai.currentStateName == "PassBall") {
					passes++;
					Vector3 run = ai.desiredPosition - dribbler.ourTransform.position;
					// Team 1 attacks towards negative z, as the keeper's clearance test also
					// expects, so the stop point is (0, 0, -10) from him.
					Assert.True (Vector3.Distance (run, new Vector3 (0, 0, -10)) < 0.5f, V (run));
				}
			}
			// At least one of the 20 trials must turn to pass, or the check above never ran.
			Assert.True (passes > 0);
		}

		// Left to itself to full time, five a side: both teams win and lose the ball; team 1's AI dribbles, passes,
		// shoots on goal and scores; team 0's players that the pad does not hold chase, attack, mark and block;
		// the keepers stay near their goals; the coaches' attack routes reach the defenders subscribed to them.
		[Fact]
		public void UnattendedMatchBothTeamsPlayTheirRoles () {
			Play play = KickedOff ("set QuickPlayMenu.TeamSize.value 5\nwait 0.1\n");
			TeamManager tm = play.Find<TeamManager> ();
			Ball ball = tm.mother.ball;
			// "/D" marks a defender's state, so defenders' roles are told apart from the rest.
			var states = new[] { new HashSet<string> (), new HashSet<string> () };
			int[] won = new int[2], shots = new int[2];
			int lastTeam = -1, coached = 0, followed = 0;
			float dribbled = 0, farthestKeeper = 0;
			ObjectController owner = null;
			Vector3 ownedFrom = Vector3.zero;
			var lastState = new Dictionary<ObjectAI, object> ();
			var lastPoint = new Dictionary<ObjectAI, Vector3> ();
			foreach (ObjectController p in tm.AllPlayers) {
				// Seeded with null so the first lookup at each player finds a key.
				lastState[p.aiControl] = null;
			}
			for (int frame = 0; tm.mother.gameStateMgr.halfState != HalfState.EndHalf; frame++) {
				// 60 × 300 frames of 0.0167 s is about 300 s of play before the test gives up.
				Assert.True (frame < 60 * 300, "no full time");
				play.Run ("wait 0.0167");
				// Kick-offs and other pauses are skipped; only Gameplay frames are counted.
				if (tm.mother.gameStateMgr.currentGameState != GameState.Gameplay) {
					continue;
				}
				foreach (ObjectController p in tm.AllPlayers) {
					ObjectAI ai = p.aiControl;
					// Players the pad holds are left out, as their states follow input rather than
					// the AI.
					if (!p.UnderInputControl) {
						states[p.ourTeam].Add (ai.currentStateName + (p.ourPlayerType == PlayerType.Defender ? "/D" : ""));
					}
					// A subscribed defender heads for its attack route, and the coach's fresh analysis moves that route on.
					object state = Private (ai, "currentState");
					// List.Contains compares Vector3 exactly, so the subscribed point must be one
					// of the coach's routes as stored.
					if (ai.currentStateName == "SupportStrikerAsDefender" && ((List<Vector3>)Private (ai.coach, "AttackRoutes")).Contains (ai.subscribedPosition)) {
						followed += ai.desiredPosition == ai.subscribedPosition ? 1 : 0;
						// The same state object with a moved point means the coach shifted the
						// route under a defender still in that state.
						coached += state == lastState[ai] && ai.subscribedPosition != lastPoint[ai] ? 1 : 0;
					}
					lastState[ai] = state;
					lastPoint[ai] = ai.subscribedPosition;
				}
				foreach (Team t in tm.teams) {
					farthestKeeper = Mathf.Max (farthestKeeper, Vector3.Distance (t.ourGoalie.ourTransform.position, t.ourGoal.ourTransform.position));
				}
				// The rest of the frame runs only when the ball changes hands.
				if (ball.ourOwner == owner) {
					continue;
				}
				if (owner != null && ball.ourOwner == null) {
					// Let go: a shot when it heads into the mouth of the goal its kicker attacks.
					Vector3 goal = owner.opponentGoal.ourTransform.position, v = ball.ourRigidbody.velocity, at = ball.ourTransform.position;
					// The first test keeps only balls moving towards the goal's z, and a zero v.z
					// never reaches the division. Projected to that z, the ball must fall within
					// half the goal's width: from x 0, z 10 with v (3, _, 10) and the goal at z
					// 40, it reaches x 9.
					if (v.z * (goal.z - at.z) > 0 && Mathf.Abs (at.x + v.x * (goal.z - at.z) / v.z - goal.x) < tm.mother.pitchManager.GoalWidth / 2f) {
						shots[owner.ourTeam]++;
					}
				}
				// Distance from where a team 1 outfielder won the ball to where he lost it.
				if (owner != null && owner.ourTeam == 1 && owner.ourPlayerType != PlayerType.Goalie) {
					dribbled = Mathf.Max (dribbled, Vector3.Distance (owner.ourTransform.position, ownedFrom));
				}
				// Updated only after the checks above, which need the previous owner.
				owner = ball.ourOwner;
				if (owner != null) {
					ownedFrom = owner.ourTransform.position;
					// Counts changes of possession between teams, not passes within one; the first
					// owner counts, as lastTeam starts at -1.
					if (owner.ourTeam != lastTeam) {
						won[owner.ourTeam]++;
						lastTeam = owner.ourTeam;
					}
				}
			}
			string seen = "team 0: " + string.Join (",", states[0]) + "; team 1: " + string.Join (",", states[1])
				+ $"; won {won[0]}/{won[1]} shots {shots[1]} passes {tm.teams[1].Passes} dribbled {dribbled} keeper {farthestKeeper} coached {coached}/{followed}";
			Assert.True (won[0] >= 1 && won[1] >= 2, seen);
			foreach (string s in new[] { "ScrambleForBall", "DribbleTowardsGoal", "PassBall", "SupportStriker", "SupportStrikerAsDefender/D" }) {
				Assert.True (states[1].Contains (s), s + " missing: " + seen);
			}
			foreach (string s in new[] { "ScrambleForBall", "AttackStriker", "MarkPlayer/D", "BlockAttackers" }) {
				Assert.True (states[0].Contains (s), s + " missing: " + seen);
			}
			Assert.True (tm.teams[1].Passes >= 1 && dribbled > 5f && shots[1] >= 1, seen);
			Assert.True (tm.teams[1].score > 0, seen);
			Assert.True (farthestKeeper < 45f, seen);
			Assert.True (coached > 0 && followed > 0, seen);
		}

		// A ball far off: the keeper waits on his line, across from the ball; a loose ball near goal: he takes it and clears it upfield.
		[Fact]
		public void KeeperHoldsHisLineThenCollectsALooseBallAndClearsItUpfield () {
			Play play = KickedOff ();
			TeamManager tm = play.Find<TeamManager> ();
			ObjectController keeper = tm.teams[1].ourGoalie;
			Vector3 goal = tm.teams[1].ourGoal.ourTransform.position;
			// The 3 s wait lets the keeper settle before his spot is checked.
			play.Run (Untouchable (new Vector3 (-40, 0.5f, -40)) + "wait 3");
			// His sideways offset follows the ball's x: -40 out of 80 puts him half the goal's
			// width to that side, 6 in front of it.
			Vector3 line = goal + new Vector3 (-40f / 80f * tm.teams[1].ourGoal.GoalWidthActual, 0, -6);
			Assert.True (Vector3.Distance (keeper.ourTransform.position, line) < 1.5f, V (keeper.ourTransform.position));

			int bigKicks = tm.teams[1].BigKicks;
			// Placed while not collectible, then opened up after 0.05 s, so nobody takes it before
			// it lies still.
			play.Run (Untouchable (goal + new Vector3 (6, 0.5f, -14)) + "wait 0.05\nset Ball.IsCollectible true");
			// Up to 120 × 0.05 s = 6 s for the keeper to take the ball and release it.
			for (int i = 0; i < 120 && (tm.mother.ball.lastOwner != keeper || tm.mother.ball.ourOwner != null); i++) {
				play.Run ("wait 0.05");
			}
			Assert.Equal (keeper, tm.mother.ball.lastOwner);
			Assert.Null (tm.mother.ball.ourOwner);
			Vector3 cleared = tm.mother.ball.ourRigidbody.velocity;
			Assert.True (cleared.z < 0 && new Vector2 (cleared.x, cleared.z).magnitude > 10f, V (cleared));
			Assert.True (tm.teams[1].BigKicks > bigKicks);
			Assert.Equal ("GoalieState", keeper.aiControl.currentStateName);
			Assert.True (Vector3.Distance (keeper.ourTransform.position, goal) < 30f);
		}

		// By a still ball the referee settles 30 to 45 from it; a ball kicked at him sends him off along its path, up to 60 degrees aside.
		[Fact]
		public void RefereeKeepsHisDistanceAndStepsOutOfAShot () {
			Play play = KickedOff ();
			TeamManager tm = play.Find<TeamManager> ();
			Transform referee = tm.theRef.ourTransform, ball = tm.mother.ball.ourTransform;
			// The 8 s wait lets the referee settle before his distance is checked.
			play.Run (Untouchable (new Vector3 (-20, 0.5f, -10)) + "wait 8");
			// Checked 8 times over 2 s, so merely passing through the band does not pass the test.
			for (int i = 0; i < 8; i++) {
				Assert.InRange (Vector3.Distance (referee.position, ball.position), 30f, 45f);
				play.Run ("wait 0.25");
			}

			// The ball starts 10 on his negative-x side, 1 up, moving at 30 straight at him.
			Vector3 from = referee.position + new Vector3 (-10, 1, 0), velocity = new Vector3 (30, 0, 0);
			play.Run (Untouchable (from, true) + "set Ball.ourRigidbody.velocity " + V (velocity) + "\nwait 0.0167");
			Vector3 away = tm.theRef.aiControl.desiredPosition - referee.position;
			// The upper bounds leave 1 of slack over 60.
			Assert.InRange (away.magnitude, 50f, 61f);
			Assert.InRange (Vector3.Angle (away, velocity), 0f, 61f);
		}

		// At kick-off an in-game track, preloaded when the teams came out, plays and settles lower; DeathBall preloads its own tracks.
		[Fact]
		public void KickOffPlaysThePreloadedInGameTrack () {
			Play play = new Play ("QuickPlay");
			play.Run ("call QuickPlayMenu.GoQuickPlay\nwait 0.1");
			string preloaded = Name (play.Get ("MusicManager.preloadedAudio.clip"));
			Assert.Contains (preloaded, new[] { "Music/Kickmen Match 1", "Music/Kickmen Match 2", "Music/Kickmen Match 3" });
			Assert.Equal (false, play.Get ("MusicManager.ourAudio.isPlaying"));
			// By 13 s the match has kicked off and the preloaded track should be playing.
			play.Run ("wait 13");
			Assert.Equal (preloaded, Name (play.Get ("MusicManager.ourAudio.clip")));
			Assert.Equal (true, play.Get ("MusicManager.ourAudio.isPlaying"));
			Assert.Equal (MusicType.InGame, play.Get ("MusicManager.musicType"));
			Assert.InRange ((float)play.Get ("MusicManager.ourAudio.volume"), 0.42f, 0.99f);

			play = new Play ("QuickPlay", skin: "DeathBall");
			play.Run ("call QuickPlayMenu.GoQuickPlay\nwait 0.1");
			Assert.StartsWith ("Music/DBtracks/Deathball Match ", Name (play.Get ("MusicManager.preloadedAudio.clip")));
		}

		// The sound volume saved by the title screen's options is applied when the game scene starts; none saved, none applied.
		[Fact]
		public void SavedSoundVolumeIsApplied () {
			// The global volume outlives a scene, so it is set to 1 before and after the test.
			AudioController.SetGlobalVolume (1f);
			Play play = new Play ("QuickPlay");
			Assert.Equal (1f, AudioController.GetGlobalVolume ());
			ES2.Save<float> (0.25f, "SaveData.txt?tag=soundVol");
			// The second scene uses the first one's save folder, where the volume was just
			// written.
			new Play ("QuickPlay", play.SaveDir);
			Assert.Equal (0.25f, AudioController.GetGlobalVolume ());
			AudioController.SetGlobalVolume (1f);
		}

		// The pitch value names the sprite and its scale; DeathBall swaps in its own pitches, shifted, with their line colours.
		[Fact]
		public void PitchShowsTheSpriteItsValueNamesAndRecoloursItsLines () {
			Play play = new Play ("QuickPlay");
			PitchManager pitch = play.Find<PitchManager> ();
			play.Run ("call PitchManager.SetPitchValue 3\nwait 0.05");
			Assert.Matches ("^HorizGrass[1-4]$", pitch.ourSprite.spriteName);
			Assert.Equal (new Vector3 (0.8f, 0.8f, 0), pitch.ourSprite.scale);
			play.Run ("call PitchManager.SetPitchValue 9\nwait 0.05");
			Assert.Equal ("FinalPitch", pitch.ourSprite.spriteName);

			play.Run ("set SkinManager.ourSkinMode DeathBall\ncall PitchManager.SetPitchValue 7\nwait 0.05");
			Assert.Matches ("^SpeedballMetal[1-3]$", pitch.ourSprite.spriteName);
			Assert.Equal (3f, pitch.ourSprite.transform.localPosition.x);
			Assert.All (pitch.LineSprites, s => Assert.Equal (pitch.DeathBallLineColoursBlue[0], s.color));
			var lines = new Dictionary<string, Color> { ["1"] = pitch.DeathBallLineColoursBlue[0], ["2"] = pitch.DeathBallLineColoursYellow[0], ["3"] = pitch.DeathBallLineColoursGreen[0] };
			// Alternating values 3 and 2 makes each value 3 a fresh pick; the sprite name's suffix
			// then picks the line colours.
			for (int i = 0; i < 12; i++) {
				play.Run ("call PitchManager.SetPitchValue " + (i % 2 == 0 ? 3 : 2) + "\nwait 0.05");
				if (i % 2 == 0) {
					string variant = pitch.ourSprite.spriteName.Substring ("SpeedballLeague4_".Length);
					Assert.All (pitch.LineSprites, s => Assert.Equal (lines[variant], s.color));
				}
			}
		}

		// DeathBall's kick-off counts in numerals to ENGAGE with its own whistles.
		[Fact]
		public void DeathBallKickOffHasItsOwnCountAndWhistles () {
			Play play = new Play ("QuickPlay", skin: "DeathBall");
			var texts = new List<string> ();
			string log = Logged (play, "call QuickPlayMenu.GoQuickPlay\nwait 1");
			// Up to 60 × 0.25 s = 15 s. Get returns a boxed value, so Equals is used where ==
			// would compare references.
			for (int i = 0; i < 60 && !GameState.Gameplay.Equals (play.Get ("GameStateManager.currentGameState")); i++) {
				log += Logged (play, "wait 0.25");
				string text = (string)play.Get ("KickOffUI.theText.text");
				// Blank texts are skipped and repeats collapse, so a count seen on two polls is
				// listed once.
				if (text != "" && (texts.Count == 0 || texts[texts.Count - 1] != text)) {
					texts.Add (text);
				}
			}
			Assert.Equal (new List<string> { "-III-", "-II-", "-I-", "ENGAGE" }, texts);
			// The split gives one more piece than there are matches, so this asks for exactly
			// three short whistles.
			Assert.Equal (3, log.Split ("sound: DBShortWhistle").Length - 1);
			Assert.Contains ("sound: DBBigWhistle", log);
			Assert.DoesNotContain ("sound: ShortWhistle", log);
			Assert.DoesNotContain ("sound: StartWhistle", log);
		}

		// Winning the match unlocks "ComeOnLads": logged, with Steam never signed in; losing unlocks nothing.
		[Fact]
		public void WinningUnlocksAnAchievementThatIsLogged () {
			Play play = KickedOff ();
			Assert.Contains ("Unlocked achievement: ComeOnLads", Logged (play, "set TeamManager.teams.0.score 2\ncall TheTimer.EndMatch\nwait 6"));
			play = KickedOff ();
			Assert.DoesNotContain ("Unlocked achievement", Logged (play, "set TeamManager.teams.1.score 2\ncall TheTimer.EndMatch\nwait 6"));
		}

		// A goal kick goes to the clearest team-mate upfield, not to the one an opponent stands by.
		[Fact]
		public void GoalKickGoesToTheClearestTeamMateUpfield () {
			Play play = KickedOff ();
			TeamManager tm = play.Find<TeamManager> ();
			Team team = tm.teams[1];
			ObjectController keeper = team.ourGoalie, marked = team.players[0], clear = team.players[1];
			Vector3 goal = team.ourGoal.ourTransform.position;
			// up is the sign of z towards the goal team 1 attacks.
			float up = team.opponentGoal.ourTransform.position.z > goal.z ? 1 : -1;
			marked.ourTransform.position = goal + new Vector3 (-20, 0, 35 * up);
			clear.ourTransform.position = goal + new Vector3 (20, 0, 35 * up);
			foreach (ObjectController o in tm.teams[0].players) {
				o.aiControl.isDisabled = true;
				// The opponents are stopped and sent far off, with one then put 2 beside the
				// marked player.
				o.ourTransform.position = new Vector3 (-60, 0, -goal.z);
			}
			tm.teams[0].players[0].ourTransform.position = marked.ourTransform.position + new Vector3 (2, 0, 0);
			// The keeper's team-mates stand still where they are put, so that none comes near the keeper's spot.
			foreach (ObjectController o in team.players) {
				if (o != keeper) {
					o.aiControl.isDisabled = true;
					o.MoveVector = Vector2.zero;
					o.aiControl.desiredPosition = o.ourTransform.position;
					// Ratings are recomputed after the moves, so the keeper compares the new
					// positions.
					o.aiControl.CalculateClearnessRating ();
				}
			}
			keeper.ourTransform.position = goal + new Vector3 (0, 0, 8 * up);
			GiveBall (tm.mother.ball, keeper);
			// Switching into GoalieCollectBall with the ball in hand goes straight on to GoalKick,
			// as asserted next.
			keeper.aiControl.SwitchState (new GoalieCollectBall (), true);
			Assert.Equal ("GoalKick", keeper.aiControl.currentStateName);
			play.WaitUntil (() => tm.mother.ball.ourOwner == null, 10);
			Vector3 kick = tm.mother.ball.ourRigidbody.velocity;
			string seen = V (kick) + " marked " + V (marked.ourTransform.position) + " clear " + V (clear.ourTransform.position) + " " + marked.aiControl.ClearnessRating + "/" + clear.aiControl.ClearnessRating;
			// Only the kick's horizontal direction counts; within 15° of the clear player means
			// the ball went his way.
			Assert.True (Vector3.Angle (new Vector3 (kick.x, 0, kick.z), clear.ourTransform.position - keeper.ourTransform.position) < 15f, seen);
		}

		// The coach offers the nearest pass opening that no opponent stands near: one that stands on it moves the offer on.
		[Fact]
		public void CoachOffersNoPassOpeningAnOpponentStandsNear () {
			Play play = KickedOff ();
			TeamManager tm = play.Find<TeamManager> ();
			TeamCoach coach = tm.teams[1].ourCoach;
			Vector3 from = tm.teams[1].ourGoal.ourTransform.position;
			// Both kinds of offer are checked; the opponent moved in the first round stays there
			// until the second moves him.
			foreach (bool safe in new[] { false, true }) {
				Vector3 nearest = coach.GetNearestPassOpening (from, safe);
				tm.teams[0].players[1].ourTransform.position = nearest;
				Vector3 offered = coach.GetNearestPassOpening (from, safe);
				Assert.NotEqual (nearest, offered);
				// Every opponent, not just the moved one, must be more than 15 from the new offer.
				Assert.All (tm.teams[0].players, o => Assert.True (Vector3.Distance (o.ourTransform.position, offered) > 15f, V (offered)));
			}
		}
	}
}
