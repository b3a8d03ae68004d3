// Stand-in for Sonic Ether's Natural Bloom & Dirty Lens (camera effect): holds its lens dirt setting.
using UnityEngine;

public class SENaturalBloomAndDirtyLens : MonoBehaviour {
	public float lensDirtIntensity = 1f;
}
