// Stand-in for Pigeon Coop Toolkit's trail renderer (PigeonCoopToolkit.Effects.Trails): holds emit state and trail data.
using UnityEngine;

namespace PigeonCoopToolkit.Effects.Trails {
	public class PCTrailRendererData {
		public float Lifetime = 1f;
		public Material TrailMaterial;
	}

	public class SmoothTrail : MonoBehaviour {
		public bool Emit = true;
		public PCTrailRendererData TrailData = new PCTrailRendererData();
	}
}
