// The start: plays Unity's part. Fills the project settings, writes what the title screen would save,
// builds the game scene in code and runs the frame loop from typed commands.
using System;
using System.IO;
using UnityEngine;

namespace Host {

	public static class Game {
		public static readonly string[] Modes = { "QuickPlay", "Tutorial", "LeaguePlay", "DailyChallenge" };

		public static string SaveDir = "save";
		public static string Mode = "QuickPlay";
		public static int Seed = 1;
		public static SkinMode Skin = SkinMode.Normal;

		// Parses the arguments, prepares the save folder and builds the scene; the frame loop is Commands.Run.
		public static void Start (string[] args) {
			SaveDir = "save";
			Mode = "QuickPlay";
			Seed = 1;
			Skin = SkinMode.Normal;
			for (int i = 0; i < args.Length; i++) {
				string value = i + 1 < args.Length ? args[i + 1] : null;
				switch (args[i]) {
				case "--save-dir": SaveDir = value; i++; break;
				case "--mode": Mode = value; i++; break;
				case "--seed": Seed = int.Parse (value); i++; break;
				case "--skin": Skin = ParseSkin (value); i++; break;
				default: throw new ArgumentException ("unknown argument: " + args[i]);
				}
			}
			if (Array.IndexOf (Modes, Mode) < 0) {
				throw new ArgumentException ("--mode must be one of " + string.Join ("|", Modes));
			}

			Engine.Reset ();
			AIState.UseMikeAI = true;
			LayerMask.SetLayerName (0, "Default");
			LayerMask.SetLayerName (2, "Ignore Raycast");
			LayerMask.SetLayerName (8, "Ball");
			LayerMask.SetLayerName (9, "Player");
			LayerMask.SetLayerName (SceneBuilder.OutOfPlayLayer, "OutOfPlay");
			LayerMask.SetLayerName (SceneBuilder.WallLayer, "Wall");
			// The collision matrix: the ball passes through players' bodies (they take it with their ball finders).
			Physics.IgnoreLayerCollision (SceneBuilder.BallLayer, SceneBuilder.PlayerLayer);

			Directory.CreateDirectory (SaveDir);
			Application.persistentDataPath = Path.GetFullPath (SaveDir);
			WriteTitleScreenSave ();

			UnityEngine.Random.InitState (Seed);

			Engine.BeginLoad ();
			SceneBuilder.Build ();
			Engine.EndLoad ();
			// The loaded scene's first frame: Start and a first Update have run before anything is typed.
			Engine.Step (Commands.FrameTime);
		}

		static SkinMode ParseSkin (string value) {
			if (value != "Normal" && value != "DeathBall") {
				throw new ArgumentException ("--skin must be Normal|DeathBall");
			}
			return (SkinMode)Enum.Parse (typeof (SkinMode), value);
		}

		// What the title screen saves before it loads the game scene.
		static void WriteTitleScreenSave () {
			ES2.Save<string> (Mode, "SaveData.txt?tag=NextGameMode");
			SaveIfAbsent ("PlayerTeamName", "PlayerTeam United");
			SaveIfAbsent ("PlayerTeamColour", new Color (0.85f, 0.1f, 0.1f, 1f));
			SaveIfAbsent ("TeamsPerLeague", 5);
			SaveIfAbsent ("TimerSpeed", 15f);
			SaveIfAbsent ("Difficulty", 0f);
			int teamsPerLeague = ES2.Load<int> ("SaveData.txt?tag=TeamsPerLeague");
			SaveIfAbsent ("BestPosInLeague", teamsPerLeague * Enum.GetValues (typeof (Leagues)).Length - 1);
			SaveIfAbsent ("NextCutscene", 0);
			SaveIfAbsent ("NeverDoPlot", false);
		}

		static void SaveIfAbsent<T> (string tag, T value) {
			string path = "SaveData.txt?tag=" + tag;
			if (!ES2.Exists (path)) {
				ES2.Save<T> (value, path);
			}
		}
	}

	public static class Program {
		public static int Main (string[] args) {
			try {
				Game.Start (args);
			} catch (Exception e) when (e is ArgumentException || e is FormatException) {
				Console.Error.WriteLine (e.Message);
				Console.Error.WriteLine ("usage: Kickmen.Host [--mode QuickPlay|Tutorial|LeaguePlay|DailyChallenge] [--save-dir DIR] [--seed N] [--skin Normal|DeathBall] < commands");
				return 2;
			}
			return Commands.Run (Console.In, Console.Out);
		}
	}
}
