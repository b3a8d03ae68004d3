// Stand-in for the audio toolkit's AudioController: each played sound's name goes to stderr as "sound: NAME".
using System;

public static class AudioController {
	static float globalVolume = 1f;

	public static void Play (string audioID) {
		Console.Error.WriteLine("sound: " + audioID);
	}

	public static void Play (string audioID, float volume) {
		Play(audioID);
	}

	public static void Stop (string audioID) { }

	public static void PauseCategory (string categoryName, float fadeOut) { }

	public static void UnpauseCategory (string categoryName, float fadeIn) { }

	public static void SetGlobalVolume (float volume) {
		globalVolume = volume;
	}

	public static float GetGlobalVolume () {
		return globalVolume;
	}
}
