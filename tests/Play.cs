// Starts the game through the host, as the README's start command does, and runs a command script.
using System;
using System.Globalization;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

namespace Kickmen.Tests {

	/// <summary>
	/// Game and Commands are static, so only one game can run at a time. This is why test
	/// parallelization is turned off.
	/// </summary>
	public class Play {
		public readonly string SaveDir;
		public readonly string Mode;

		public Play (string mode, string saveDir = null, int seed = 1, string skin = "Normal") {
			Mode = mode;
			// A fresh temp dir for each game unless one is passed in, so saves from one test never
			// reach another.
			SaveDir = saveDir ?? NewSaveDir ();
			Game.Start (new[] { "--mode", mode, "--save-dir", SaveDir, "--seed", seed.ToString (), "--skin", skin });
		}

		public static string NewSaveDir () {
			return Path.Combine (Path.GetTempPath (), "kickmen-test-" + Guid.NewGuid ().ToString ("N"));
		}

		// Runs the script and returns what it printed.
		public string Run (string script) {
			StringWriter output = new StringWriter ();
			Commands.Run (script, output);
			return output.ToString ();
		}

		public object Get (string path) {
			return Commands.Get (path);
		}

		// A quick-play match past its kick-off, in Gameplay; `before` runs first (menu settings).
		public static Play KickedOff (string before = "") {
			Play play = new Play ("QuickPlay");
			play.Run (before + "call QuickPlayMenu.GoQuickPlay\nwait 12");
			Assert.Equal (GameState.Gameplay, play.Get ("GameStateManager.currentGameState"));
			return play;
		}

		public static float F (Play play, string path) {
			// Convert takes an int or a float value alike.
			return Convert.ToSingle (play.Get (path), CultureInfo.InvariantCulture);
		}

		// A position as a command argument.
		public static string V (Vector3 v) {
			// Invariant culture keeps '.' as the decimal mark, since ',' separates the parts.
			return string.Format (CultureInfo.InvariantCulture, "{0},{1},{2}", v.x, v.y, v.z);
		}

		// Runs the game a step at a time until done; fails after maxSeconds.
		public void WaitUntil (Func<bool> done, float maxSeconds, float step = 0.25f) {
			// Time is counted in game waits, not wall-clock time. done is checked before each
			// step, so a condition that is already true costs no wait.
			for (float t = 0; !done (); t += step) {
				Assert.True (t < maxSeconds, "timed out");
				Run ("wait " + step.ToString (CultureInfo.InvariantCulture));
			}
		}

		public T Find<T> () where T : UnityEngine.Component {
			return (T)Commands.FindComponent (typeof (T));
		}
	}
}
