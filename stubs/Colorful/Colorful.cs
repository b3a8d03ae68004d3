// Stand-in for Colorful (camera image effects): each effect holds its settings and does no drawing.
using UnityEngine;

namespace Colorful {
	public class Blend : MonoBehaviour {
		public float Amount = 1f;
	}

	public class LoFiPalette : MonoBehaviour {
		public enum Preset { None, GameBoy, RiscOS16 }

		public Preset Palette = Preset.None;
		public float Amount = 1f;
	}

	public class Pixelate : MonoBehaviour { }

	public class AnalogTV : MonoBehaviour { }

	public class HueSaturationValue : MonoBehaviour {
		public float MasterSaturation;
	}
}
