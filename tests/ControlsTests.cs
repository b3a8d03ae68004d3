using System;
using System.Globalization;
using UnityEngine;
using Xunit;

namespace Kickmen.Tests {

	// The pad in a quick-play match: controls, fouls, penalties, red cards, throw-ins, pause.
	public class ControlsTests : IDisposable {
		/// <summary>
		/// Set by KickOff, which every test calls first; a test that fails before that leaves play
		/// null.
		/// </summary>
		Play play;
		TeamManager tm;
		GameStateManager gsm;
		Ball ball;

		/// <summary>
		/// The lines in before run ahead of the kick-off, so match settings such as the team size
		/// can change first.
		/// </summary>
		void KickOff (string before = "") {
			play = Play.KickedOff (before);
			tm = play.Find<TeamManager> ();
			gsm = play.Find<GameStateManager> ();
			ball = play.Find<Ball> ();
		}

		// The pad outlives the game: leave it untouched.
		public void Dispose () {
			// This releases every button and zeroes every axis the tests use, so the next test
			// starts with a neutral pad. The null check covers a test that failed before KickOff.
			play?.Run ("release Kick\nrelease Tackle\nrelease DashLeft\nrelease DashRight\nrelease Pause\naxis Horizontal 0\naxis Vertical 0\naxis Sprint 0\naxis RSHorizontal 0");
		}

		/// <summary>
		/// Read afresh on each use, because control moves between players during a test. Tests that
		/// must follow one man keep a local copy, and re-read Me after a switch (as in the second
		/// slide of the grab test).
		/// </summary>
		ObjectController Me { get { return tm.currentControlledPlayer; } }

		static void Place (ObjectController p, float x, float z) {
			// The height is kept so the man is not lifted off or sunk into the pitch. The velocity
			// is zeroed so a run in progress does not carry him off the mark.
			p.ourTransform.position = new Vector3 (x, p.ourTransform.position.y, z);
			p.ourRigidbody.velocity = Vector3.zero;
		}

		void GiveBall (ObjectController p) {
			// The current owner lets go first, so the ball never has two owners.
			if (ball.ourOwner != null) ball.ourOwner.ballManager.DisownBall ();
			p.ballManager.ourBallFinder.OwnBall (ball);
			// Lets the ownership settle before the test reads any state.
			play.Run ("wait 0.1");
		}

		// The ball dropped loose; its owner lets it go as after a kick.
		void LooseBall (float x, float z) {
			ObjectController owner = ball.ourOwner;
			if (owner != null) {
				owner.ballManager.DisownBall ();
				owner.ballManager.CanOwnBall = false;
			}
			ball.SetToPosition (new Vector3 (x, 0.5f, z), false);
		}

		// Hold Tackle and push the stick up: a light touch first, as a tackle charges only from standing.
		void Charge (float hold) {
			// Written with the invariant culture so 0.5 goes into the script as "0.5", not "0,5"
			// under a comma-decimal culture.
			play.Run ("press Tackle\naxis Vertical 0.01\nwait 0.05\naxis Vertical 1\nwait " + hold.ToString (CultureInfo.InvariantCulture));
		}

		void Slide (float hold) {
			Charge (hold);
			// Tackle is released while the stick is still up, and only then is the stick centred.
			// Letting go with the stick at rest drops the charge and gives no slide.
			play.Run ("release Tackle\nwait 0.02\naxis Vertical 0");
		}

		// A slide into a man without the ball, far from it (behind our man, who stays the nearest to it).
		void FoulNoBaller (ObjectController victim) {
			// Ball at z -40, victim at -30, our man at -33.5. Our man is 6.5 from the ball and the
			// victim 10, so the pad stays with us and the victim is 3.5 ahead, in the slide's
			// path.
			LooseBall (30, -40);
			Place (victim, 30, -30);
			Place (Me, 30, -33.5f);
			Slide (0.5f);
			play.WaitUntil (() => gsm.currentGameState == GameState.Penalty, 2, 1f / 60);
		}

		// Our man slides from 6 behind into a man on the ball.
		void SlideIntoTheBaller (ObjectController enemy, float x) {
			// The enemy takes the ball at z 0 and our man stands at -6, so the slide forward (+z)
			// meets him.
			Place (enemy, x, 0);
			GiveBall (enemy);
			Place (Me, x, -6);
			Slide (0.6f);
		}

		// Our man slides into their keeper (Rule 14(f)) with two strikes against us already.
		void ThirdStrikeOnTheirKeeper () {
			// Two strikes already, so this foul is the third, which brings the red card.
			tm.teams[0].penaltyStrikes = 2;
			Vector3 k = tm.teams[1].ourGoalie.ourTransform.position;
			// The ball goes 9.5 in front of the keeper and our man 3.5 in front. The keeper is
			// then the man in the slide's path, 6 from the ball.
			LooseBall (k.x, k.z - 9.5f);
			Place (Me, k.x, k.z - 3.5f);
			Slide (0.5f);
		}

		[Fact]
		public void AxesMoveTheControlledPlayer () {
			KickOff ();
			ObjectController me = Me;
			float x = me.ourTransform.position.x;
			play.Run ("axis Horizontal 1\nwait 1");
			Assert.InRange (me.ourTransform.position.x - x, 3f, 7f);
			Assert.Equal (ObjectState.Running, me.objectState);
			Assert.Equal (ObjectDir.Right, me.ourDir);
			play.Run ("axis Horizontal 0\nwait 0.1");
			Assert.Equal (ObjectState.Idle, me.objectState);
			// Left and a touch down: still left.
			play.Run ("axis Horizontal -1\naxis Vertical -0.1\nwait 0.3\naxis Horizontal 0\naxis Vertical 0");
			Assert.Equal (ObjectDir.Left, me.ourDir);
		}

		[Fact]
		public void SprintSpeedsThePlayerUpUntilItRunsOut () {
			KickOff ();
			ObjectController me = Me;
			play.Run ("axis Horizontal 1\nwait 0.3");
			float run = me.ourRigidbody.velocity.x;
			play.Run ("axis Sprint 1\nwait 0.2");
			Assert.True (me.objectSprint.isSprinting);
			// The sprint must be at least 30% faster than the run measured just before it.
			Assert.True (me.ourRigidbody.velocity.x > run * 1.3f);
			// Still held, but run out: back to a run, and no new sprint until it is let go.
			play.Run ("wait 3");
			Assert.False (me.objectSprint.isSprinting);
			// Within 5% of the earlier run speed means the sprint has fully worn off.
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
			Assert.True (me.kickBar.inUse && me.kickBar.amount > 0f);
			play.Run ("release Kick\nwait 0.02");
			Assert.Null (ball.ourOwner);
			Vector3 v = ball.ourRigidbody.velocity;
			Assert.True (new Vector2 (v.x, v.z).magnitude >= 30f && v.z > 0f);
			play.Run ("axis Vertical 0\nwait 0.3");
			Assert.Equal (1f, Time.timeScale);
		}

		[Fact]
		public void ATapPassesToTheTeamMateInView () {
			KickOff ();
			ObjectController me = Me, mate = tm.teams[0].players[1];
			GiveBall (me);
			// A brief push up turns our man to face up-field before the mate is placed.
			play.Run ("axis Vertical 1\nwait 0.1\naxis Vertical 0\nwait 0.1");
			Vector3 p = me.ourTransform.position;
			// 16 ahead and 2 to the side: inside the view, so he becomes the pass candidate.
			Place (mate, p.x + 2, p.z + 16);
			play.Run ("wait 0.05");
			Assert.Equal (mate, me.ballManager.PassCandidate);
			// Kick held for only 0.1 counts as a tap, giving a pass rather than a charged kick.
			play.Run ("press Kick\nwait 0.1\nrelease Kick\nwait 0.02");
			Assert.Equal (mate, ball.lastPassedTo);
			Vector3 v = ball.ourRigidbody.velocity, to = mate.ourTransform.position - ball.ourTransform.position;
			// The ball must leave within 5 degrees of the line to the mate, measured flat,
			// ignoring height.
			Assert.True (Vector3.Angle (new Vector3 (v.x, 0, v.z), new Vector3 (to.x, 0, to.z)) < 5f);
			play.WaitUntil (() => ball.ourOwner == mate, 2, 1f / 60);
			play.Run ("wait 0.1");
			Assert.Equal (mate, Me);
		}

		[Fact]
		public void DashWithTheBallGivesBriefImmunityFromTackles () {
			KickOff ();
			ObjectController me = Me, enemy = tm.teams[1].players[0];
			Place (me, -50, -20);
			GiveBall (me);
			play.Run ("press DashLeft\nwait 0.05\nrelease DashLeft");
			Assert.Equal (ObjectState.Dashing, me.objectState);
			Assert.True (me.ourRigidbody.velocity.x < -30f);
			Assert.True (me.objectDash.hasDashImmunity);
			// A slide into him now leaves him the ball.
			Place (enemy, me.ourTransform.position.x - 5, -20);
			// The enemy stands 5 to the left and slides right at strength 40, straight into our
			// dasher.
			enemy.tackleController.DoChargedTackleAtVector (new Vector2 (1, 0), 40);
			play.Run ("wait 0.3");
			Assert.Equal (me, ball.ourOwner);
			// Moved far off so he plays no further part.
			Place (enemy, 50, 50);
			// One dash per time on the ball; the immunity wears off.
			play.Run ("press DashRight\nwait 0.05\nrelease DashRight");
			Assert.NotEqual (ObjectState.Dashing, me.objectState);
			play.Run ("wait 1");
			Assert.Equal (me, ball.ourOwner);
			Assert.False (me.objectDash.hasDashImmunity);
		}

		[Fact]
		public void HoldingTackleWithADirectionChargesAndReleaseSlides () {
			KickOff ();
			ObjectController me = Me;
			LooseBall (me.ourTransform.position.x, me.ourTransform.position.z - 8);
			Charge (0.4f);
			Assert.Equal (ObjectState.ChargingTackle, me.objectState);
			// A tackle charge slows time to 0.05, far more than the kick charge's 0.3.
			Assert.Equal (0.05f, Time.timeScale);
			play.Run ("release Tackle\nwait 0.02\naxis Vertical 0");
			Assert.Equal (ObjectState.Tackling, me.objectState);
			Assert.True (me.ourRigidbody.velocity.z > 15f);
			Assert.Equal (1f, Time.timeScale);
			play.Run ("wait 2");
			Assert.NotEqual (ObjectState.Tackling, me.objectState);
			// Let go with the stick at rest: the charge is dropped, no slide.
			Charge (0.3f);
			// The stick is centred before Tackle is released: the reverse of Slide's order.
			play.Run ("axis Vertical 0\nwait 0.02\nrelease Tackle\nwait 0.05");
			Assert.True (me.objectState != ObjectState.Tackling && !me.tackleController.chargingTackle && Time.timeScale == 1f);
		}

		[Fact]
		public void ASlideTakesTheBallAndTackleInTheGrabZoneKeepsIt () {
			KickOff ();
			ObjectController me = Me, enemy = tm.teams[1].players[1];
			TackleGrabIdentifier grab = play.Find<TackleGrabIdentifier> ();
			// Pressed too early: the ball is knocked loose, the slide goes on.
			SlideIntoTheBaller (enemy, 0);
			play.WaitUntil (() => grab.isOpen, 1, 1f / 60);
			Assert.NotEqual (enemy, ball.ourOwner);
			// Time runs at 0.01 while the grab ring is open.
			Assert.Equal (0.01f, Time.timeScale);
			play.Run ("press Tackle\nwait 0.02\nrelease Tackle\nwait 0.02");
			Assert.False (grab.isOpen);
			Assert.Equal (ObjectState.ImpotentTackling, me.objectState);
			Assert.Equal (1f, Time.timeScale);
			// In the zone: out of the slide with the ball.
			play.Run ("wait 2");
			// A different enemy at x 30, so the first slide's aftermath is out of the way.
			SlideIntoTheBaller (tm.teams[1].players[0], 30);
			me = Me;
			play.WaitUntil (() => grab.isInZone, 2, 1f / 60);
			play.Run ("press Tackle\nwait 0.02\nrelease Tackle");
			Assert.False (grab.isOpen);
			Assert.Equal (me, ball.ourOwner);
			Assert.Equal (ObjectState.Idle, me.objectState);
			// Both slides count as tackles, including the one that only knocked the ball loose.
			Assert.Equal (2, tm.teams[0].Tackles);
		}

		[Fact]
		public void TheCurveStickBendsAKickedBall () {
			KickOff ();
			GiveBall (Me);
			play.Run ("axis Vertical 1\nwait 0.1\npress Kick\nwait 0.8\nrelease Kick\nwait 0.05");
			// With the stick at rest, the heading must stay within a degree: the ball flies
			// straight without aftertouch.
			float before = Heading ();
			play.Run ("axis Vertical 0\nwait 0.1");
			Assert.InRange (Heading () - before, -1f, 1f);
			play.Run ("axis RSHorizontal 1\nwait 1.2");
			Assert.True (ball.isInAftertouch);
			Assert.Equal (0.65f, Time.timeScale);
			// Bent to the right of its path (clockwise seen from above).
			Assert.True (Heading () - before < -3f);
		}

		/// <summary>
		/// Degrees, counter-clockwise from +x toward +z, in -180..180. For example, a velocity of
		/// (0, 0, 10) gives 90.
		/// </summary>
		float Heading () {
			Vector3 v = ball.ourRigidbody.velocity;
			return Mathf.Atan2 (v.z, v.x) * Mathf.Rad2Deg;
		}

		[Fact]
		public void ControlMovesToTheOutfielderNearestTheBall () {
			KickOff ();
			ObjectController striker = Me, defender = tm.teams[0].players[1], goalie = tm.teams[0].ourGoalie;
			// Not before the ball's first touch.
			Assert.True (ball.isFreshTouch);
			// The defender is 8 from the ball and the striker about 40.8, yet the pad stays with
			// the striker during the fresh touch.
			Place (striker, 0, -20);
			Place (defender, 40, -20);
			LooseBall (40, -28);
			play.Run ("wait 0.3");
			Assert.Equal (striker, Me);
			// An enemy touch ends the fresh touch, so the nearest man now takes the pad.
			GiveBall (tm.teams[1].players[0]);
			LooseBall (40, -28);
			play.Run ("wait 0.1");
			Assert.Equal (defender, Me);
			Assert.True (defender.UnderInputControl && !striker.UnderInputControl);
			// Once the lock-in is over, a team-mate only a little nearer does not take it: our man keeps the pad.
			play.Run ("wait 0.7");
			Place (defender, 40, -20);
			// The striker at 7 from the ball is nearer than the defender at 8, but not by enough
			// to take the pad.
			Place (striker, 40, -35);
			LooseBall (40, -28);
			play.Run ("wait 0.1");
			Assert.Equal (defender, Me);
			Assert.True (defender.UnderInputControl);
			// Never to the goalkeeper, however near.
			Vector3 g = goalie.ourTransform.position;
			LooseBall (g.x, g.z + 1);
			play.Run ("wait 1");
			Assert.False (goalie.UnderInputControl);
		}

		[Fact]
		public void SlidingIntoANoBallerIsAPenaltyWithStrikesAndTheAITakesIt () {
			KickOff ();
			ObjectController victim = tm.teams[1].players[1];
			FoulNoBaller (victim);
			string screen = play.Run ("wait 0.1\nshow");
			Assert.Contains ("PenaltyOffenceText: Rule 47(c): 'Thou Shalt not Tackle a No-baller'", screen);
			Assert.Contains ("PenaltyStrikesText: P1U, STRIKE I", screen);
			Assert.Contains ("caption: PENALTY", screen);
			Assert.Equal (victim, play.Get ("GameStateManager.penaltyKicker"));
			// The fouled man runs up, gets the ball and shoots; play goes on.
			play.WaitUntil (() => victim.ballManager.hadBallTimer > 0f, 30, 1f / 60);
			Assert.Equal (GameState.Gameplay, gsm.currentGameState);
			Assert.Null (ball.ourOwner);
			// Once play settles (it may have been a goal), the next foul is the second strike.
			play.WaitUntil (() => gsm.currentGameState == GameState.Gameplay && ball.ourRigidbody.velocity.magnitude < 5f, 30, 1f / 60);
			FoulNoBaller (tm.teams[1].players[0]);
			Assert.Contains ("STRIKE II", play.Run ("wait 0.1\nshow"));
			Assert.Equal (2, tm.teams[0].Penalties);
		}

		[Fact]
		public void NoPenaltyForASlideIntoAManNearTheBallButItHurts () {
			KickOff ();
			ObjectController me = Me;
			// The victim is only 4 from the loose ball, so this slide is not a no-baller foul.
			Place (tm.teams[1].players[1], 30, -30);
			LooseBall (34, -30);
			Place (me, 30, -33);
			Slide (1f);
			play.Run ("wait 0.3");
			Assert.Equal (HealthState.Damaged, me.ourHealth.healthState);
			Assert.Equal (GameState.Gameplay, gsm.currentGameState);
			Assert.Equal (0, tm.teams[0].penaltyStrikes);
		}

		[Fact]
		public void SlidingIntoTheirKeeperOnTheThirdStrikeSendsTheOffenderOffAndADefenderUp () {
			KickOff ();
			// defenders[0] is the man expected to move up and fill the striker's place.
			ObjectController offender = Me, defender = tm.teams[0].defenders[0];
			ThirdStrikeOnTheirKeeper ();
			play.WaitUntil (() => gsm.currentGameState == GameState.Penalty, 2, 1f / 60);
			string screen = play.Run ("wait 0.1\nshow");
			Assert.Contains ("PenaltyOffenceText: Rule 14(f): 'GOLDKEEPERS are precious'", screen);
			Assert.Contains ("PenaltyStrikesText: P1U, STRIKE III", screen);
			Assert.Equal (tm.teams[1].players[0], play.Get ("GameStateManager.penaltyKicker"));
			play.WaitUntil (() => gsm.RedCardCanvasGroup.alpha == 1f, 10, 1f / 60);
			screen = play.Run ("wait 0.1\nshow");
			Assert.Contains ("RedCardInfoText: ONE OF YOUR STRIKERS HAS BEEN / ORDERED OUT OF THE ARENA", screen);
			Assert.Contains ("players: 2 - 3", screen);
			Assert.Contains (offender, tm.RedCardedPlayers);
			Assert.Equal (defender, Assert.Single (tm.teams[0].strikers));
			Assert.Equal (PlayerType.Striker, defender.ourPlayerType);
			play.WaitUntil (() => gsm.RedCardCanvasGroup.alpha == 0f, 20, 1f / 60);
			// A red card clears the team's strikes.
			Assert.Equal (0, tm.teams[0].penaltyStrikes);
		}

		// Two a side: the third strike sends off our only outfielder, and the match is called off.
		[Fact]
		public void TheThirdStrikeOnTheLastOutfielderCancelsTheMatch () {
			KickOff ("set QuickPlayMenu.TeamSize.value 2\nwait 0.5\n");
			ThirdStrikeOnTheirKeeper ();
			play.WaitUntil (() => gsm.currentGameState == GameState.AllPlayersRedCarded, 30, 1f / 60);
			Assert.Contains ("players: 1 - 2", play.Run ("wait 2\nshow"));
			Assert.True (gsm.MatchCancelledOpenClose.isOpen);
		}

		[Fact]
		public void OurManTakesHisPenaltyFromTheSpotWithKick () {
			KickOff ();
			ObjectController me = Me, enemy = tm.teams[1].players[1];
			// The ball sits in this zone when the foul happens, which puts the penalty on its
			// spot.
			PitchZone box = play.Find<PitchManager> ().pitchZones[1];
			LooseBall (box.transform.position.x, box.transform.position.z);
			Place (me, 30, -30);
			Place (enemy, 30, -34);
			// The enemy slides from 4 below into our man, who does not have the ball.
			enemy.tackleController.DoChargedTackleAtVector (new Vector2 (0, 1), 30);
			play.WaitUntil (() => gsm.currentGameState == GameState.Penalty, 2, 1f / 60);
			Assert.Equal (me, play.Get ("GameStateManager.penaltyKicker"));
			// From the box: the ball goes on the spot, and our man waits for the stick.
			play.WaitUntil (() => gsm.currentGameState == GameState.Penalty_waitingForInput, 30, 1f / 60);
			Vector3 d = ball.ourTransform.position - box.OurPenaltySpot.position;
			// Squared flat distance under 0.25 means within 0.5 of the spot, ignoring height.
			Assert.True (d.x * d.x + d.z * d.z < 0.25f);
			play.Run ("wait 0.5");
			Assert.True (gsm.currentGameState == GameState.Penalty_waitingForInput && me == Me);
			play.Run ("axis Vertical 1\nwait 0.1");
			Assert.Equal (GameState.Gameplay, gsm.currentGameState);
			// On the ball the kick is forced: Kick shoots at full strength, straight.
			play.WaitUntil (() => ball.ourOwner == me, 5, 1f / 60);
			play.Run ("wait 0.1\npress Kick\nwait 0.05\nrelease Kick\nwait 0.05\naxis Vertical 0");
			Vector3 v = ball.ourRigidbody.velocity;
			// Straight (|x| under 1) and at full strength (z speed between 46 and 48.5), whatever
			// the charge time.
			Assert.True (ball.ourOwner == null && v.z > 46f && v.z < 48.5f && Mathf.Abs (v.x) < 1f);
		}

		[Fact]
		public void DoRedCardSendsThePlayerOffAndTheLastOneOffCancelsTheMatch () {
			KickOff ();
			ObjectController striker = Me;
			string screen = play.Run ("call GameStateManager.DoRedCard PLAYER_0_Striker_0\nwait 0.5\nshow");
			Assert.Contains ("caption: RED CARD", screen);
			play.WaitUntil (() => gsm.currentGameState == GameState.Gameplay, 20, 1f / 60);
			Assert.Contains ("players: 2 - 3", play.Run ("wait 0.1\nshow"));
			Vector3 off = play.Find<PitchManager> ().SentOffPlayersPos.position;
			Assert.True (Vector3.Distance (striker.ourTransform.position, off) < 3f);
			ObjectController last = tm.teams[0].players[0];
			Assert.Equal (PlayerType.Striker, last.ourPlayerType);
			// After the send-off, players[0] is the team's one outfielder, and he holds the pad.
			Assert.True (last == Me && last.UnderInputControl);
			// Only the goalkeeper left: the match is called off.
			play.Run ("call GameStateManager.DoRedCard " + last.name);
			play.WaitUntil (() => gsm.currentGameState == GameState.AllPlayersRedCarded, 20, 1f / 60);
			Assert.Contains ("players: 1 - 3", play.Run ("wait 2\nshow"));
			Assert.True (gsm.MatchCancelledOpenClose.isOpen && gsm.currentGameState == GameState.AllPlayersRedCarded);
		}

		[Fact]
		public void DoThrowinHasTheOtherSideThrowTheBallIn () {
			KickOff ();
			GiveBall (Me);
			LooseBall (-65, 0);
			string screen = play.Run ("call GameStateManager.DoThrowin\nwait 0.2\nshow");
			Assert.Contains ("caption: THROWING", screen);
			Assert.Contains ("state: Throwin", screen);
			// Their first man runs to the ball and plays it.
			ObjectController thrower = tm.teams[1].players[0];
			// All three together mean the thrower held the ball and has already played it away.
			play.WaitUntil (() => thrower.ballManager.hadBallTimer > 0f && ball.ourOwner == null && ball.ourRigidbody.velocity.magnitude > 10f, 10, 1f / 60);
			Assert.Equal (GameState.Gameplay, gsm.currentGameState);
		}

		// Paused while the tackle-grab ring is up, which runs out meanwhile: resumed, time runs as with no pause.
		[Fact]
		public void ResumingAfterBulletTimeEndedInThePauseRunsAtFullSpeed () {
			KickOff ();
			TackleGrabIdentifier grab = play.Find<TackleGrabIdentifier> ();
			SlideIntoTheBaller (tm.teams[1].players[1], 0);
			play.WaitUntil (() => grab.isOpen, 1, 1f / 60);
			// Two seconds pass in the pause, during which the grab ring runs out; then the game
			// resumes.
			play.Run ("press Pause\nwait 0.05\nrelease Pause\nwait 2\npress Pause\nwait 0.05\nrelease Pause\nwait 0.1");
			Assert.False (play.Find<PauseManager> ().GetIsPaused ());
			Assert.Equal (1f, Time.timeScale);
		}

		[Fact]
		public void PauseStopsTimeAndTheQuitQuestionLeadsToTheTitle () {
			KickOff ();
			PauseManager pause = play.Find<PauseManager> ();
			play.Run ("press Pause\nwait 0.05\nrelease Pause\nwait 1");
			Assert.True (pause.GetIsPaused () && Time.timeScale == 0f && pause.pausedTextCanvasGroup.alpha > 0.9f);
			// The clock text is read during the pause; it must not change until the game resumes.
			string clock = (string)play.Get ("TheTimer.theText.text");
			play.Run ("wait 1");
			Assert.Equal (clock, play.Get ("TheTimer.theText.text"));
			play.Run ("call PauseManager.ShowQuitSure");
			Assert.True (pause.quitSure.alpha == 1f && pause.returnButton.alpha == 0f);
			play.Run ("call PauseManager.QuitSureNo");
			Assert.True (pause.quitSure.alpha == 0f && pause.returnButton.alpha == 1f);
			play.Run ("press Pause\nwait 0.05\nrelease Pause\nwait 1");
			Assert.True (!pause.GetIsPaused () && Time.timeScale == 1f);
			Assert.NotEqual (clock, play.Get ("TheTimer.theText.text"));
			// From a running game: pause again, ask, then quit.
			Assert.Contains ("scene requested: TitleScreen", play.Run ("press Pause\nwait 0.05\nrelease Pause\ncall PauseManager.ShowQuitSure\ncall PauseManager.ReturnToTitle"));
		}
	}
}
