using System;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Kickmen.Tests {
	public class ControlsScratchTests {
		readonly ITestOutputHelper o;
		public ControlsScratchTests (ITestOutputHelper o) { this.o = o; }

		[Fact]
		public void Scratch () {
			Play play = new Play ("QuickPlay");
			play.Run ("call QuickPlayMenu.GoQuickPlay\nwait 12");
			TeamManager tm = play.Find<TeamManager> ();
			GameStateManager gsm = play.Find<GameStateManager> ();
			Ball ball = play.Find<Ball> ();
			ObjectController victim = tm.teams[1].players[1];
			for (int k = 0; k < 2; k++) {
			if (ball.ourOwner != null) ball.ourOwner.ballManager.DisownBall ();
			ball.SetToPosition (new Vector3 (-30, 0.5f, 0), false);
			ObjectController me = tm.currentControlledPlayer;
			victim.ourTransform.position = new Vector3 (30, 0.5f, -30);
			me.ourTransform.position = new Vector3 (30, 0.5f, -33.5f);
			o.WriteLine ("me " + me + " " + me.objectState + " " + me.ourHealth.healthState + me.confusion.confusionState + " vict " + victim.hadBallTimerStr());
			play.Run ("press Tackle\naxis Vertical 0.01\nwait 0.05\naxis Vertical 1\nwait 0.5\nrelease Tackle\nwait 0.02\naxis Vertical 0");
			for (int i = 0; i < 20; i++) {
				play.Run ("wait 0.05");
				o.WriteLine (i + " " + gsm.currentGameState + " cur " + tm.currentControlledPlayer + " me " + me.objectState + me.ourTransform.position + me.ourRigidbody.velocity + " vic " + victim.objectState + victim.ourTransform.position + " ball " + ball.ourTransform.position + " " + ball.ourOwner);
			}
			for (int i = 0; i < 300 && victim.ballManager.hadBallTimer <= 0; i++) play.Run ("wait 0.1");
			play.Run ("wait 1");
			}
		}
	}
	static class X { public static string hadBallTimerStr (this ObjectController c) { return c.ballManager.hadBallTimer + " " + c.objectState + " " + c.ballManager.ourBall; } }
}
