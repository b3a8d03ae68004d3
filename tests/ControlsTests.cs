using System;
using System.Globalization;
using UnityEngine;
using Xunit;

namespace Kickmen.Tests {

	// The player's pad in a quick-play match: moving, sprinting, kicking, passing, dashing, tackling, the curve,
	// control switching; fouls, penalties, red cards, throw-ins and the pause menu.
	public class ControlsTests : IDisposable {
		Play play;
		TeamManager tm;
		GameStateManager gsm;
		Ball ball;

		void KickOff (string setup = "") {
			play = new Play ("QuickPlay");
			play.Run (setup + "call QuickPlayMenu.GoQuickPlay\nwait 12");
			tm = play.Find<TeamManager> ();
			gsm = play.Find<GameStateManager> ();
			ball = play.Find<Ball> ();
			Assert.Equal (GameState.Gameplay, gsm.currentGameState);
		}

		// The pad is shared by every test: leave it untouched.
		public void Dispose () {
			play?.Run ("release Kick\nrelease Tackle\nrelease DashLeft\nrelease DashRight\nrelease Pause\naxis Horizontal 0\naxis Vertical 0\naxis Sprint 0\naxis RSHorizontal 0\naxis RSVertical 0");
		}

		ObjectController Me { get { return tm.currentControlledPlayer; } }

		static void Place (ObjectController p, float x, float z) {
			p.ourTransform.position = new Vector3 (x, p.ourTransform.position.y, z);
			p.ourRigidbody.velocity = Vector3.zero;
		}

		void GiveBall (ObjectController p) {
			if (ball.ourOwner != null) ball.ourOwner.ballManager.DisownBall ();
			p.ballManager.ourBallFinder.OwnBall (ball);
			play.Run ("wait 0.1");
		}

		// The ball dropped loose somewhere (its owner, if any, lets it go as after a kick).
		void LooseBall (float x, float z) {
			ObjectController owner = ball.ourOwner;
			if (owner != null) {
				owner.ballManager.DisownBall ();
				owner.ballManager.CanOwnBall = false;
			}
			ball.SetToPosition (new Vector3 (x, 0.5f, z), false);
		}

		// Hold Tackle, lean the stick (a light touch first: a tackle charges only from standing), release with it held.
		void Slide (float hold, string axis = "Vertical", int way = 1) {
			play.Run (string.Format (CultureInfo.InvariantCulture,
				"press Tackle\naxis {0} {1}\nwait 0.05\naxis {0} {2}\nwait {3}\nrelease Tackle\nwait 0.02\naxis {0} 0", axis, 0.01f * way, way, hold));
		}

		void WaitUntil (Func<bool> done, float maxSeconds = 30, float step = 0.1f) {
			for (float t = 0; !done (); t += step) {
				Assert.True (t < maxSeconds, "timed out");
				play.Run ("wait " + step.ToString (CultureInfo.InvariantCulture));
			}
		}

		// A slide into a man without the ball, far from it (the ball lies behind our man, who stays the nearest to it).
		void FoulNoBaller (ObjectController victim) {
			LooseBall (30, -40);
			Place (victim, 30, -30);
			Place (Me, 30, -33.5f);
			Slide (0.5f);
			WaitUntil (() => gsm.currentGameState == GameState.Penalty, 2);
		}

		// ---- Controls ----

		[Fact]
		public void AxesMoveTheControlledPlayer () {
			KickOff ();
			ObjectController me = Me;
			Vector3 from = me.ourTransform.position;
			play.Run ("axis Horizontal 1\nwait 1");
			Assert.InRange (me.ourTransform.position.x - from.x, 3f, 7f);
			Assert.InRange (me.ourTransform.position.z - from.z, -0.5f, 0.5f);
			Assert.Equal (ObjectState.Running, me.objectState);
			Assert.Equal (ObjectDir.Right, me.ourDir);
			play.Run ("axis Horizontal 0\naxis Vertical -1\nwait 0.5\naxis Vertical 0\nwait 0.1");
			Assert.Equal (ObjectDir.Down, me.ourDir);
			Assert.Equal (ObjectState.Idle, me.objectState);
		}

		[Fact]
		public void SprintSpeedsThePlayerUpUntilItRunsOut () {
			KickOff ();
			ObjectController me = Me;
			play.Run ("axis Horizontal 1\nwait 0.3");
			float run = me.ourRigidbody.velocity.x;
			play.Run ("axis Sprint 1\nwait 0.2");
			Assert.True (me.objectSprint.isSprinting);
			Assert.True (me.ourRigidbody.velocity.x > run * 1.3f, "sprint is faster");
			play.Run ("wait 3");
			// Still held, but run out: back to a run, and no new sprint until it is let go.
			Assert.False (me.objectSprint.isSprinting);
			Assert.InRange (me.ourRigidbody.velocity.x, run * 0.95f, run * 1.05f);
		}

		[Fact]
		public void HoldingKickChargesInBulletTimeAndReleaseKicksHard () {
			KickOff ();
			ObjectController me = Me;
			GiveBall (me);
			play.Run ("axis Vertical 1\nwait 0.1\npress Kick\nwait 0.6");
			Assert.Equal (ObjectState.ChargingKick, me.objectState);
			Assert.Equal (0.3f, Time.timeScale);
			Assert.True (me.kickBar.inUse);
			Assert.True (me.kickBar.amount > 0f);
			play.Run ("release Kick\nwait 0.02");
			Assert.Null (ball.ourOwner);
			Vector3 v = ball.ourRigidbody.velocity;
			Assert.True (new Vector2 (v.x, v.z).magnitude >= 30f, "a hard kick: " + v);
			Assert.True (v.z > 0f, "kicked the way the stick points");
			Assert.Equal (1, tm.teams[0].BigKicks);
			play.Run ("axis Vertical 0\nwait 0.3");
			Assert.Equal (1f, Time.timeScale);
			Assert.False (me.kickBar.inUse);
		}

		[Fact]
		public void ATapPassesToTheTeamMateInView () {
			KickOff ();
			ObjectController me = Me;
			ObjectController mate = tm.teams[0].players[1];
			GiveBall (me);
			play.Run ("axis Vertical 1\nwait 0.1\naxis Vertical 0\nwait 0.1");
			Vector3 p = me.ourTransform.position;
			Place (mate, p.x + 2, p.z + 16);
			play.Run ("wait 0.05");
			Assert.Equal (mate, me.ballManager.PassCandidate);
			play.Run ("press Kick\nwait 0.1\nrelease Kick\nwait 0.02");
			Assert.Null (ball.ourOwner);
			Assert.Equal (mate, ball.lastPassedTo);
			Assert.Equal (1, tm.teams[0].Passes);
			Vector3 v = ball.ourRigidbody.velocity, to = mate.ourTransform.position - ball.ourTransform.position;
			Assert.True (Vector3.Angle (new Vector3 (v.x, 0, v.z), new Vector3 (to.x, 0, to.z)) < 5f, "towards the team-mate");
			WaitUntil (() => ball.ourOwner == mate, 2);
			play.Run ("wait 0.1");
			Assert.Equal (mate, Me);
		}

		[Fact]
		public void DashWithTheBallGivesBriefImmunityFromTackles () {
			KickOff ();
			ObjectController me = Me;
			Place (me, -50, -20);
			GiveBall (me);
			play.Run ("press DashLeft\nwait 0.05\nrelease DashLeft");
			Assert.Equal (ObjectState.Dashing, me.objectState);
			Assert.True (me.ourRigidbody.velocity.x < -30f);
			Assert.True (me.objectDash.hasDashImmunity);
			// A slide into him now leaves him the ball.
			ObjectController enemy = tm.teams[1].players[0];
			Vector3 p = me.ourTransform.position;
			Place (enemy, p.x - 5, p.z);
			enemy.tackleController.DoChargedTackleAtVector (new Vector2 (1, 0), 40);
			play.Run ("wait 0.3");
			Assert.Equal (me, ball.ourOwner);
			// One dash per time on the ball; the immunity wears off.
			play.Run ("press DashRight\nwait 0.05\nrelease DashRight");
			Assert.NotEqual (ObjectState.Dashing, me.objectState);
			Assert.True (me.ourRigidbody.velocity.x < 30f);
			play.Run ("wait 1");
			Assert.Equal (me, ball.ourOwner);
			Assert.False (me.objectDash.hasDashImmunity);
		}

		[Fact]
		public void HoldingTackleWithADirectionChargesAndReleaseSlides () {
			KickOff ();
			ObjectController me = Me;
			LooseBall (me.ourTransform.position.x, me.ourTransform.position.z - 8);
			play.Run ("press Tackle\naxis Horizontal 0.01\nwait 0.05\naxis Horizontal 1\nwait 0.4");
			Assert.Equal (ObjectState.ChargingTackle, me.objectState);
			Assert.True (me.tackleController.chargingTackle);
			Assert.Equal (0.05f, Time.timeScale);
			Assert.True (me.tackleBar.inUse);
			play.Run ("release Tackle\nwait 0.02\naxis Horizontal 0");
			Assert.Equal (ObjectState.Tackling, me.objectState);
			Assert.True (me.ourRigidbody.velocity.x > 15f, "slides the way the stick points");
			Assert.Equal (1f, Time.timeScale);
			play.Run ("wait 2");
			Assert.NotEqual (ObjectState.Tackling, me.objectState);
			Assert.NotEqual (ObjectState.ImpotentTackling, me.objectState);
			// Let go with the stick at rest: the charge is dropped, no slide.
			play.Run ("press Tackle\naxis Horizontal 0.01\nwait 0.05\naxis Horizontal 1\nwait 0.3\naxis Horizontal 0\nwait 0.02\nrelease Tackle\nwait 0.05");
			Assert.NotEqual (ObjectState.Tackling, me.objectState);
			Assert.False (me.tackleController.chargingTackle);
			Assert.Equal (1f, Time.timeScale);
		}

		[Fact]
		public void ASlideTakesTheBallAndTackleInTheGrabZoneKeepsIt () {
			KickOff ();
			ObjectController me = Me;
			ObjectController enemy = tm.teams[1].players[1];
			TackleGrabIdentifier grab = play.Find<TackleGrabIdentifier> ();
			// Pressed too early: the ball is knocked loose, the slide goes on.
			Place (enemy, 0, 0);
			GiveBall (enemy);
			Place (me, 0, -6);
			Slide (0.6f);
			WaitUntil (() => grab.isOpen, 1);
			Assert.Null (ball.ourOwner);
			Assert.Equal (ConfusionState.Confused, enemy.confusion.confusionState);
			Assert.Equal (0.01f, Time.timeScale);
			play.Run ("press Tackle\nwait 0.02\nrelease Tackle\nwait 0.02");
			Assert.False (grab.isOpen);
			Assert.Equal (ObjectState.ImpotentTackling, me.objectState);
			Assert.Equal (1f, Time.timeScale);
			play.Run ("wait 2");
			ObjectController other = tm.teams[1].players[0];
			Place (other, 30, 0);
			GiveBall (other);
			Place (Me, 30, -6);
			me = Me;
			Slide (0.6f);
			WaitUntil (() => grab.isInZone, 2, 1f / 60);
			play.Run ("press Tackle\nwait 0.02\nrelease Tackle");
			// In the zone: out of the slide with the ball.
			Assert.False (grab.isOpen);
			Assert.Equal (me, ball.ourOwner);
			Assert.Equal (ObjectState.Idle, me.objectState);
			Assert.Equal (2, tm.teams[0].Tackles);
			Assert.Equal (1f, Time.timeScale);
		}

		[Fact]
		public void TheCurveStickBendsAKickedBall () {
			KickOff ();
			GiveBall (Me);
			play.Run ("axis Vertical 1\nwait 0.1\npress Kick\nwait 0.8\nrelease Kick\nwait 0.05");
			float before = Heading ();
			play.Run ("axis Vertical 0\nwait 0.1");
			Assert.InRange (Heading () - before, -1f, 1f);
			play.Run ("axis RSHorizontal 1\nwait 1.2");
			Assert.True (ball.isInAftertouch);
			Assert.Equal (0.65f, Time.timeScale);
			// Bent to the right of its path (clockwise seen from above).
			Assert.True (Heading () - before < -3f, "bent by " + (Heading () - before));
			play.Run ("axis RSHorizontal 0\nwait 0.05");
			Assert.Equal (1f, Time.timeScale);
		}

		float Heading () {
			Vector3 v = ball.ourRigidbody.velocity;
			return Mathf.Atan2 (v.z, v.x) * Mathf.Rad2Deg;
		}

		[Fact]
		public void ControlMovesToTheOutfielderNearestTheBall () {
			KickOff ();
			ObjectController striker = Me, defender = tm.teams[0].players[1], goalie = tm.teams[0].ourGoalie;
			Assert.True (ball.isFreshTouch);
			// Before the ball's first touch control stays put.
			Place (striker, 0, -20);
			Place (defender, 40, -20);
			LooseBall (40, -28);
			play.Run ("wait 0.3");
			Assert.Equal (striker, Me);
			GiveBall (tm.teams[1].players[0]);
			LooseBall (40, -28);
			play.Run ("wait 0.1");
			Assert.Equal (defender, Me);
			Assert.True (defender.UnderInputControl);
			Assert.False (striker.UnderInputControl);
			// Never the goalkeeper, however near.
			Vector3 g = goalie.ourTransform.position;
			LooseBall (g.x, g.z + 1);
			play.Run ("wait 1");
			Assert.NotEqual (goalie, Me);
			Assert.False (goalie.UnderInputControl);
		}

		// ---- Fouls and penalties ----

		[Fact]
		public void SlidingIntoANoBallerIsAPenaltyWithStrikesAndTheAITakesIt () {
			KickOff ();
			ObjectController victim = tm.teams[1].players[1];
			FoulNoBaller (victim);
			string screen = play.Run ("wait 0.1\nshow");
			Assert.Contains ("PenaltyOffenceText: Rule 47(c): 'Thou Shalt not Tackle a No-baller'", screen);
			Assert.Contains ("PenaltyStrikesText: P1U, STRIKE I", screen);
			Assert.Contains ("caption: PENALTY", screen);
			Assert.Equal (1f, gsm.PenaltyCanvasGroup.alpha);
			Assert.Equal (victim, play.Get ("GameStateManager.penaltyKicker"));
			// The fouled man takes it: runs up, gets the ball, shoots; play goes on.
			WaitUntil (() => victim.ballManager.hadBallTimer > 0f, 30);
			Assert.Equal (GameState.Gameplay, gsm.currentGameState);
			Assert.Null (ball.ourOwner);
			play.Run ("wait 1");
			FoulNoBaller (victim);
			Assert.Contains ("STRIKE II", play.Run ("wait 0.1\nshow"));
			Assert.Equal (2, tm.teams[0].Penalties);
		}

		[Fact]
		public void NoPenaltyForASlideIntoAManNearTheBallButItHurts () {
			KickOff ();
			ObjectController victim = tm.teams[1].players[1];
			Place (victim, 30, -30);
			LooseBall (34, -30);
			Place (Me, 30, -33);
			ObjectController me = Me;
			Slide (1f);
			play.Run ("wait 0.3");
			Assert.Equal (HealthState.Damaged, me.ourHealth.healthState);
			Assert.Equal (GameState.Gameplay, gsm.currentGameState);
			Assert.Equal (0, tm.teams[0].penaltyStrikes);
		}

		[Fact]
		public void SlidingIntoTheirGoalkeeperIsAPenalty () {
			KickOff ();
			ObjectController keeper = tm.teams[1].ourGoalie;
			Vector3 k = keeper.ourTransform.position;
			LooseBall (k.x, k.z - 9.5f);
			Place (Me, k.x, k.z - 3.5f);
			Slide (0.5f);
			WaitUntil (() => gsm.currentGameState == GameState.Penalty, 2);
			Assert.Contains ("PenaltyOffenceText: Rule 14(f): 'GOLDKEEPERS are precious'", play.Run ("wait 0.1\nshow"));
			Assert.Equal (tm.teams[1].players[0], play.Get ("GameStateManager.penaltyKicker"));
		}

		[Fact]
		public void TheThirdStrikeSendsTheOffenderOffAndADefenderUp () {
			KickOff ();
			ObjectController offender = Me, defender = tm.teams[0].defenders[0];
			Assert.Equal (PlayerType.Striker, offender.ourPlayerType);
			tm.teams[0].penaltyStrikes = 2;
			FoulNoBaller (tm.teams[1].players[1]);
			Assert.Contains ("STRIKE III", play.Run ("wait 0.1\nshow"));
			WaitUntil (() => gsm.RedCardCanvasGroup.alpha == 1f, 10);
			string screen = play.Run ("wait 0.1\nshow");
			Assert.Contains ("RedCardInfoText: ONE OF YOUR STRIKERS HAS BEEN / ORDERED OUT OF THE ARENA", screen);
			Assert.Contains ("caption: RED CARD", screen);
			Assert.Contains ("players: 2 - 3", screen);
			Assert.Contains (offender, tm.RedCardedPlayers);
			Assert.Equal (12, offender.gameObject.layer);
			Assert.False (offender.UnderInputControl);
			Assert.Equal (defender, Assert.Single (tm.teams[0].strikers));
			Assert.Equal (PlayerType.Striker, defender.ourPlayerType);
			Assert.Empty (tm.teams[0].defenders);
			WaitUntil (() => gsm.RedCardCanvasGroup.alpha == 0f, 20);
			Vector3 off = play.Find<PitchManager> ().SentOffPlayersPos.position;
			Assert.True (Vector3.Distance (offender.ourTransform.position, off) < 3f, "at the sent-off place");
			Assert.Equal (0, tm.teams[0].penaltyStrikes);
			WaitUntil (() => gsm.currentGameState == GameState.Gameplay, 20);
		}

		[Fact]
		public void OurManTakesHisPenaltyFromTheSpotWithKick () {
			KickOff ();
			ObjectController me = Me, enemy = tm.teams[1].players[1];
			PitchZone box = play.Find<PitchManager> ().pitchZones[1];
			LooseBall (box.transform.position.x, box.transform.position.z);
			Place (me, 30, -30);
			Place (enemy, 30, -34);
			enemy.tackleController.DoChargedTackleAtVector (new Vector2 (0, 1), 30);
			WaitUntil (() => gsm.currentGameState == GameState.Penalty, 2);
			Assert.Equal (me, play.Get ("GameStateManager.penaltyKicker"));
			Assert.Contains ("CPU, STRIKE I", play.Run ("show"));
			// The ball is put on the spot; he is given control and waits for the stick.
			WaitUntil (() => gsm.currentGameState == GameState.Penalty_waitingForInput, 30);
			Vector3 spot = box.OurPenaltySpot.position;
			Assert.InRange (ball.ourTransform.position.x - spot.x, -0.5f, 0.5f);
			Assert.InRange (ball.ourTransform.position.z - spot.z, -0.5f, 0.5f);
			Assert.Equal (me, Me);
			play.Run ("wait 0.5");
			Assert.Equal (GameState.Penalty_waitingForInput, gsm.currentGameState);
			play.Run ("axis Vertical 1\nwait 0.1");
			Assert.Equal (GameState.Gameplay, gsm.currentGameState);
			WaitUntil (() => ball.ourOwner == me, 5);
			play.Run ("press Kick\nwait 0.05\nrelease Kick\nwait 0.05\naxis Vertical 0");
			Assert.Null (ball.ourOwner);
			Vector3 v = ball.ourRigidbody.velocity;
			Assert.InRange (v.z, 46f, 48.5f);
			Assert.InRange (v.x, -1f, 1f);
			Assert.Equal (9, me.gameObject.layer);
		}

		[Fact]
		public void SendingOffTheLastOutfielderCancelsTheMatch () {
			KickOff ("set QuickPlayMenu.TeamSize.value 2\nwait 0.1\n");
			ObjectController last = tm.teams[0].strikers[0];
			play.Run ("call GameStateManager.DoRedCard " + last.name);
			WaitUntil (() => gsm.currentGameState == GameState.AllPlayersRedCarded, 20);
			Assert.True (gsm.MatchCancelledOpenClose.isOpen);
			Assert.Contains ("players: 1 - 2", play.Run ("wait 2\nshow"));
			Assert.Equal (GameState.AllPlayersRedCarded, gsm.currentGameState);
		}

		// ---- Called sequences ----

		[Fact]
		public void DoRedCardSendsThePlayerOffAndPlayResumes () {
			KickOff ();
			ObjectController striker = Me;
			string screen = play.Run ("call GameStateManager.DoRedCard PLAYER_0_Striker_0\nwait 0.5\nshow");
			Assert.Contains ("caption: RED CARD", screen);
			Assert.Contains ("state: RedCard", screen);
			WaitUntil (() => gsm.currentGameState == GameState.Gameplay, 20);
			Assert.Contains ("players: 2 - 3", play.Run ("show"));
			Vector3 off = play.Find<PitchManager> ().SentOffPlayersPos.position;
			Assert.True (Vector3.Distance (striker.ourTransform.position, off) < 3f, "at the sent-off place");
			Assert.Equal (PlayerType.Striker, tm.teams[0].players[0].ourPlayerType);
			Assert.Equal (tm.teams[0].players[0], Me);
			Assert.True (Me.UnderInputControl);
		}

		[Fact]
		public void DoThrowinHasTheOtherSideThrowTheBallIn () {
			KickOff ();
			GiveBall (Me);
			LooseBall (-65, 0);
			string screen = play.Run ("call GameStateManager.DoThrowin\nwait 0.2\nshow");
			Assert.Contains ("caption: THROWING", screen);
			Assert.Contains ("state: Throwin", screen);
			ObjectController thrower = tm.teams[1].players[0];
			WaitUntil (() => thrower.ballManager.hadBallTimer > 0f, 10);
			Assert.True (Vector3.Distance (thrower.ourTransform.position, new Vector3 (-65, 0.5f, 0)) < 1.5f, "thrown from where the ball was");
			Assert.True (ball.ourRigidbody.velocity.magnitude > 10f);
			Assert.Equal (GameState.Gameplay, gsm.currentGameState);
		}

		// ---- Pause ----

		[Fact]
		public void PauseStopsTimeAndTheQuitQuestionLeadsToTheTitle () {
			KickOff ();
			PauseManager pause = play.Find<PauseManager> ();
			play.Run ("press Pause\nwait 0.05\nrelease Pause\nwait 1");
			Assert.True (pause.GetIsPaused ());
			Assert.Equal (0f, Time.timeScale);
			Assert.True (pause.pausedTextCanvasGroup.alpha > 0.9f);
			Assert.Equal (1f, pause.returnButton.alpha);
			string clock = (string)play.Get ("TheTimer.theText.text");
			Vector3 p = Me.ourTransform.position;
			play.Run ("axis Horizontal 1\nwait 1\naxis Horizontal 0");
			Assert.Equal (clock, play.Get ("TheTimer.theText.text"));
			Assert.Equal (p, Me.ourTransform.position);
			play.Run ("call PauseManager.ShowQuitSure");
			Assert.Equal (1f, pause.quitSure.alpha);
			Assert.Equal (0f, pause.returnButton.alpha);
			play.Run ("call PauseManager.QuitSureNo");
			Assert.Equal (0f, pause.quitSure.alpha);
			Assert.Equal (1f, pause.returnButton.alpha);
			play.Run ("press Pause\nwait 0.05\nrelease Pause\nwait 1");
			Assert.False (pause.GetIsPaused ());
			Assert.Equal (1f, Time.timeScale);
			Assert.NotEqual (clock, play.Get ("TheTimer.theText.text"));
			Assert.Contains ("scene requested: TitleScreen", play.Run ("press Pause\nwait 0.05\nrelease Pause\ncall PauseManager.ShowQuitSure\ncall PauseManager.ReturnToTitle"));
		}
	}
}
