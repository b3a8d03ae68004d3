// Starts the game through the host, as the README's start command does, and runs a command script.
using System;
using System.IO;
using Host;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

namespace Kickmen.Tests {

	public class Play {
		public readonly string SaveDir;
		public readonly string Mode;

		public Play (string mode, string saveDir = null, int seed = 1) {
			Mode = mode;
			SaveDir = saveDir ?? NewSaveDir ();
			Game.Start (new[] { "--mode", mode, "--save-dir", SaveDir, "--seed", seed.ToString () });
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

		public T Find<T> () where T : UnityEngine.Component {
			return (T)Commands.FindComponent (typeof (T));
		}
	}
}
