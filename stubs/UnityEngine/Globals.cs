// Stand-in for Unity's static services (UnityEngine): Time, Random, Debug, LayerMask, Application, Resources, Cursor, Input, Gizmos.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public static class Time {
		internal static double timeD, unscaledTimeD;

		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get { return (float)timeD; } }
		public static float unscaledTime { get { return (float)unscaledTimeD; } }
		/// <summary>
		/// Follows the stepped unscaled time rather than the wall clock as in Unity, so it advances
		/// only when Engine.Step runs.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)unscaledTimeD; } }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get; private set; }

		internal static void Advance (float dt) {
			frameCount++;
			unscaledDeltaTime = dt;
			deltaTime = dt * timeScale;
			unscaledTimeD += dt;
			timeD += deltaTime;
		}

		internal static void Reset () {
			timeD = unscaledTimeD = 0;
			frameCount = 0;
			deltaTime = unscaledDeltaTime = 0f;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}

	public static class Random {
		static System.Random rng = new System.Random();

		public static void InitState (int seed) {
			rng = new System.Random(seed);
		}

		public static float value {
			get { return (float)rng.NextDouble(); }
		}

		public static int Range (int min, int max) {
			return max <= min ? min : rng.Next(min, max);
		}

		/// <summary>
		/// value stays below 1, so max is never returned; Unity's float Range can return max.
		/// </summary>
		public static float Range (float min, float max) {
			return min + (max - min) * value;
		}
	}

	public static class Debug {
		public static void Log (object message) {
			Console.Error.WriteLine(message);
		}

		public static void LogError (object message) {
			Console.Error.WriteLine("Error: " + message);
		}

		public static void LogException (Exception exception) {
			Console.Error.WriteLine("Exception: " + exception);
		}

		public static void DrawLine (Vector3 start, Vector3 end, Color color, float duration = 0f) {
		}
	}

	public struct LayerMask {
		static Dictionary<int, string> names = new Dictionary<int, string>();

		public static void SetLayerName (int layer, string name) {
			names[layer] = name;
		}

		public static int NameToLayer (string layerName) {
			foreach (var pair in names)
				if (pair.Value == layerName) return pair.Key;
			return -1;
		}

		public static string LayerToName (int layer) {
			return names.TryGetValue(layer, out string name) ? name : "";
		}
	}

	public static class Application {
		public static string persistentDataPath { get; set; } = "save";
		public static string loadedLevelName { get; set; } = "Game";

		/// <summary>
		/// Only records the name, where Unity loads the scene.
		/// </summary>
		public static void LoadLevel (string name) {
			Engine.RequestedScene = name;
		}
	}

	public static class Resources {
		// The scripts load only music: a blank clip named after its path.
		public static Object Load (string path) {
			return new AudioClip { name = path };
		}
	}

	public static class Cursor {
		public static bool visible { get; set; } = true;
	}

	public static class Input {
		public static Vector3 mousePosition { get; set; }
	}

	public static class Gizmos {
		public static Color color { get; set; }

		public static void DrawSphere (Vector3 center, float radius) {
		}
	}
}

namespace UnityEngine.SceneManagement {
	public static class SceneManager {
		public static void LoadScene (string sceneName) {
			Engine.RequestedScene = sceneName;
		}
	}
}
