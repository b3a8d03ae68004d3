// Stand-in for Rewired (input device): one player whose buttons and axes the host sets through SetButton / SetAxis.
using System.Collections.Generic;

namespace Rewired {
	public static class ReInput {
		public static readonly PlayerHelper players = new PlayerHelper();
	}

	public class PlayerHelper {
		readonly Dictionary<int, Player> list = new Dictionary<int, Player>();

		public Player GetPlayer (int playerId) {
			if (!list.TryGetValue(playerId, out Player p)) {
				p = new Player();
				list[playerId] = p;
			}
			return p;
		}
	}

	// Down/Up hold for the one frame after the change: a change made between frames N-1 and N shows in frame N.
	public class Player {
		readonly Dictionary<string, bool> buttons = new Dictionary<string, bool>();
		readonly Dictionary<string, int> changeFrames = new Dictionary<string, int>();
		readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		public void SetButton (string name, bool down) {
			if (GetButton(name) == down) return;
			buttons[name] = down;
			changeFrames[name] = UnityEngine.Time.frameCount + 1;
		}

		public void SetAxis (string name, float value) {
			axes[name] = value;
		}

		public bool GetButton (string name) {
			return buttons.TryGetValue(name, out bool down) && down;
		}

		public bool GetButtonDown (string name) {
			return GetButton(name) && ChangedThisFrame(name);
		}

		public bool GetButtonUp (string name) {
			return buttons.ContainsKey(name) && !GetButton(name) && ChangedThisFrame(name);
		}

		public float GetAxis (string name) {
			return axes.TryGetValue(name, out float v) ? v : 0f;
		}

		public float GetAxisRaw (string name) {
			return GetAxis(name);
		}

		bool ChangedThisFrame (string name) {
			return changeFrames.TryGetValue(name, out int frame) && frame == UnityEngine.Time.frameCount;
		}
	}
}
