// Stand-in for the audio toolkit's AudioController: each played sound goes to stderr as "sound: NAME VOLUME",
// its volume the global volume times the call's own.
using System;
using System.Globalization;

public static class AudioController {
	static float globalVolume = 1f;

	public static void Play (string audioID) {
		Play(audioID, 1f);
	}

	public static void Play (string audioID, float volume) {
		Console.Error.WriteLine("sound: " + audioID + " " + (globalVolume * volume).ToString(CultureInfo.InvariantCulture));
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
