using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

namespace Kickmen.Tests {

	// The tutorial (--mode Tutorial), played with the pad alone: each text closed with Kick, each lesson done by hand.
	public class TutorialTests : IDisposable {
		/// <summary>
		/// xUnit builds a new instance for each test, so each test starts its own tutorial game.
		/// </summary>
		readonly Play play = new Play ("Tutorial");
		readonly StringWriter log = new StringWriter ();
		readonly TextWriter stderr = Console.Error;

		public TutorialTests () {
			// stderr is captured so that achievements and exceptions can be checked. It is put
			// back in Dispose.
			Console.SetError (log);
		}

		public void Dispose () {
			Console.SetError (stderr);
			// Every input is let go, so none stays held into the next game on the static host.
			play.Run ("release Kick\nrelease Tackle\nrelease DashLeft\nrelease DashRight\naxis Horizontal 0\naxis Vertical 0\naxis Sprint 0\naxis RSHorizontal 0");
		}

		[Fact]
		public void PlayedThroughWithThePadItEndsSavedAndBackToTheTitle () {
			play.Run ("call TrainingMenu.GoTraining\nwait 1.5");
			Assert.Equal ("Music/training", Name (play.Get ("MusicManager.ourAudio.clip")));

			Close ("欢迎来到训练");
			Hold ("axis Vertical 1", 0.5f, "axis Vertical 0");
			Close ("哇哦，领跑者");
			Assert.True ((bool)play.Get ("TrainingManager.factListOpenClose.isOpen"));
			play.Run ("axis Sprint 1");
			Close ("球：");
			play.Run ("axis Sprint 0");
			RunToBall ();
			Close ("有球技巧");
			Hold ("axis Horizontal 1", 3f, "axis Horizontal 0");
			Close ("就是这样");
			Close ("踢球：");
			Assert.Equal (2, play.Get ("TrainingManager.factoidNumber"));

			// A big kick (hold Kick, let go), chased until the curve text; then one more, curved while it flies.
			BigKick ();
			Close ("后触球");
			RunToBall ();
			BigKick ();
			play.Run ("wait 0.1\naxis RSHorizontal 1\nwait 0.3\naxis RSHorizontal 0");
			Close ("KICKING:");
			// The curve kick can leave the player without the ball. In that case an extra text
			// comes first and the ball has to be fetched.
			if (play.Get ("TrainingManager.thePlayer.ballManager.ourBall") == null) {
				Close ("You'll need the ball first");
				RunToBall ();
			}

			Close ("To PASS the ball");
			Close ("keep doing passes");
			// Seven passes, back and forth: the one with the ball is the one under control.
			for (int i = 0; i < 7; i++) {
				Assert.Equal ("Passing", play.Get ("TrainingManager.phase").ToString ());
				// On even passes thePlayer has the ball; on odd passes the teammate has it.
				Pass (i % 2 == 0 ? "thePlayer" : "teammate", i % 2 == 0 ? "teammate" : "thePlayer");
			}
			Close ("That's passing!");

			Close ("The main way to snag the ball");
			Close ("ADDENDUM");
			Close ("THE ENEMY MAN HAS THE BALL");
			Tackle ();
			Close ("Tackle Possession Identifier!");
			Close ("let's do tackling some more times");
			for (int i = 0; i < 4; i++) {
				Assert.Equal ("Tackling", play.Get ("TrainingManager.phase").ToString ());
				Tackle ();
			}
			Close ("quite enough of that");
			Close ("DASHING:");
			Dash ("DashLeft");
			Close ("That's a DASH");
			for (int i = 0; i < 5; i++) {
				Dash (i % 2 == 0 ? "DashRight" : "DashLeft");
			}
			Close ("MASTERFUL");
			Close ("OTHER BUSINESS");
			Close ("THE END");

			Assert.Contains ("scene requested: TitleScreen", play.Run ("wait 6"));
			Assert.True (ES2.Load<bool> ("UserData.txt?tag=PlayedTutorial"));
			Assert.Equal (9, play.Get ("TrainingManager.factoidNumber"));
			Assert.Equal ("\n[R2]按住即可冲刺\n[A]——按住再放开\n[RightStick] - Curve the ball\n[A] - Tap to Pass\n[X] - Hold and release to TACKLE\n[[L1] / [R1]] - Dash",
				Text ("TrainingManager.factListText.text"));
			Assert.Contains ("Unlocked achievement: DevsFav", log.ToString ());
			// Any exception the game logged during the run fails the test.
			Assert.DoesNotContain ("Exception", log.ToString ());
		}

		[Fact]
		public void TextsHoldTheGameAndEachLessonWaitsForItsOwnInput () {
			play.Run ("call TrainingMenu.GoTraining\nwait 4.2");
			// The welcome text holds the game (the stick moves no one), and Kick in its first second does not close it.
			Vector3 start = Pos ("thePlayer");
			// Kick is pressed within the text's first second, and the stick is held, but nothing
			// may change.
			play.Run ("axis Vertical 1\nwait 0.3\npress Kick\nwait 0.05\nrelease Kick\nwait 0.3\naxis Vertical 0");
			Assert.Contains ("欢迎来到训练", Text ("TextMessage.theText.text"));
			Assert.Equal (start, Pos ("thePlayer"));
			// After its first second, Tackle closes it as well as Kick.
			play.Run ("wait 0.5\npress Tackle\nwait 0.05\nrelease Tackle\nwait 0.05");
			Assert.Equal ("", Text ("TextMessage.theText.text"));

			// Standing still, the lesson waits; a move goes on to the sprint text.
			play.Run ("wait 10");
			Assert.False ((bool)play.Get ("TrainingManager.factListOpenClose.isOpen"));
			Assert.Equal ("", Text ("TextMessage.theText.text"));
			Hold ("axis Horizontal 1", 0.5f, "axis Horizontal 0");
			Close ("哇哦，领跑者");
			// Sprint half held is no sprint: the ball stays up until it is held fully.
			play.Run ("wait 1\naxis Sprint 0.5\nwait 5");
			Assert.Equal ("", Text ("TextMessage.theText.text"));
			Assert.True ((bool)play.Get ("Ball.ourRigidbody.isKinematic"));
			play.Run ("axis Sprint 1");
			Close ("球：");
			play.Run ("axis Sprint 0");

			// With the ball, kicking and dashing wait for their own lessons.
			RunToBall ();
			Close ("有球技巧");
			// Kick held for a second must not kick in this phase; the player keeps the ball.
			play.Run ("wait 1.1\npress Kick\nwait 1\nrelease Kick");
			Assert.NotNull (play.Get ("TrainingManager.thePlayer.ballManager.ourBall"));
			start = Pos ("thePlayer");
			play.Run ("press DashLeft\nwait 0.05\nrelease DashLeft\nwait 0.5");
			Assert.True ((Pos ("thePlayer") - start).magnitude < 0.5f);
			Assert.Equal ("GetBall", play.Get ("TrainingManager.phase").ToString ());
		}

		void Dash (string button) {
			Until (() => (bool)play.Get ("TrainingManager.thePlayer.objectDash.canDash") && !(bool)play.Get ("TrainingManager.TextUp"), 5f);
			Assert.NotNull (play.Get ("TrainingManager.thePlayer.ballManager.ourBall"));
			play.Run ("press " + button + "\nwait 0.02\nrelease " + button);
			// canDash going false shows the press was taken as a dash.
			Until (() => !(bool)play.Get ("TrainingManager.thePlayer.objectDash.canDash"), 1f);
		}

		void Pass (string from, string to) {
			Until (() => play.Get ("TrainingManager." + from + ".ballManager.ourBall") != null && !(bool)play.Get ("TrainingManager.TextUp"), 10f);
			// A second's pause after the ball arrives, before aiming the pass.
			play.Run ("wait 1");
			Steer (Pos (to) - Pos (from));
			play.Run ("wait 0.1\npress Kick\nwait 0.1\nrelease Kick\nwait 0.05\naxis Horizontal 0\naxis Vertical 0");
		}

		// From standing, the stick barely tipped, Tackle held: the charge starts; then aimed at the ball and let go.
		// When the ring turns orange, Tackle again grabs the ball.
		void Tackle () {
			Until (() => play.Get ("TrainingManager.enemyMan.ballManager.ourBall") != null && !(bool)play.Get ("TrainingManager.TextUp"), 10f);
			// A run-up: back off to a few strides from the ball first.
			Until (() => {
				Steer (Pos ("thePlayer") - Pos ("Ball"));
				return (Pos ("thePlayer") - Pos ("Ball")).magnitude > 7f;
			}, 5f);
			play.Run ("axis Horizontal 0.01\naxis Vertical 0\nwait 0.05\npress Tackle\nwait 0.05");
			Steer (Pos ("Ball") - Pos ("thePlayer"));
			play.Run ("wait 0.6\nrelease Tackle");
			Until (() => (bool)play.Get ("TackleGrabIdentifier.isInZone"), 3f);
			play.Run ("press Tackle\nwait 0.02\nrelease Tackle\naxis Horizontal 0\naxis Vertical 0");
			Until (() => play.Get ("TrainingManager.thePlayer.ballManager.ourBall") != null, 3f);
			// Off with it, before the ball goes back to the enemy man.
			Steer (Pos ("thePlayer") - Pos ("enemyMan"));
			play.Run ("axis Sprint 1\nwait 0.8\naxis Sprint 0\naxis Horizontal 0\naxis Vertical 0");
		}

		Vector3 Pos (string who) {
			return (Vector3)play.Get (who == "Ball" ? "Ball.transform.position" : "TrainingManager." + who + ".ourTransform.position");
		}

		void BigKick () {
			Until (() => !(bool)play.Get ("TrainingManager.TextUp"), 3f);
			// Towards the centre, so that the ball flies free of the walls.
			Steer (-Pos ("thePlayer"));
			Hold ("press Kick", 0.8f, "release Kick\nwait 0.05\naxis Horizontal 0\naxis Vertical 0");
		}

		string Trace () {
			return "player " + Pos ("thePlayer") + " ball " + Pos ("Ball")
				+ " owner " + Name (play.Get ("Ball.ourOwner")) + " phase " + play.Get ("TrainingManager.phase") + " text " + Text ("TextMessage.theText.text");
		}

		// Waits for the text to be closable, checks it, and closes it with Kick.
		void Close (string part) {
			// Up to 30 s. The text is checked only once it can be closed.
			Until (() => (bool)play.Get ("TrainingManager.TextCanBeClosed"), 30f);
			string text = Text ("TextMessage.theText.text");
			Assert.Contains (part, text);
			play.Run ("press Kick\nwait 0.02\nrelease Kick\nwait 0.02");
		}

		// Steers the player at the ball until he has it.
		void RunToBall () {
			Until (() => {
				Steer (Pos ("Ball") - Pos ("thePlayer"));
				return play.Get ("TrainingManager.thePlayer.ballManager.ourBall") != null;
			}, 30f);
			play.Run ("axis Horizontal 0\naxis Vertical 0");
		}

		void Steer (Vector3 d) {
			// Height is dropped so only ground direction counts. Normalising gives a full stick,
			// and a zero vector stays zero.
			Vector3 n = new Vector3 (d.x, 0f, d.z).normalized;
			play.Run ("axis Horizontal " + F (n.x) + "\naxis Vertical " + F (n.z));
		}

		void Hold (string start, float seconds, string end) {
			play.Run (start + "\nwait " + F (seconds) + "\n" + end);
		}

		void Until (Func<bool> done, float seconds) {
			for (float t = 0f; !done (); t += 0.05f) {
				if (t > seconds) {
					// Thrown with Trace, so a timeout message shows where the player, ball and
					// phase stood.
					throw new Exception ("waited " + seconds + " s: " + Trace ());
				}
				play.Run ("wait 0.05");
			}
		}

		string Text (string path) {
			return (string)play.Get (path) ?? "";
		}

		static string Name (object o) {
			// Unity's != treats a destroyed object as null, so one is reported as "null" instead
			// of its name being read.
			return o is UnityEngine.Object u && u != null ? u.name : "null";
		}

		static string F (float f) {
			return f.ToString (CultureInfo.InvariantCulture);
		}
	}
}
