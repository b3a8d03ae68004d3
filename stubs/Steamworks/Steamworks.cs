// Stand-in for Steamworks.NET and its SteamManager: Steam is never signed in, achievements are ignored.
public static class SteamManager {
	public static bool Initialized {
		get { return false; }
	}
}

namespace Steamworks {
	public static class SteamUserStats {
		public static bool SetAchievement (string name) {
			return false;
		}
	}
}
