using UnityEngine;

// The strongest slowing of the patches a player stands in: 1 = no slowing.
public class SlowPatchManager : MonoBehaviour {

	/// <summary>
	/// Multiplies run speed in CalculateSpeed; 0.5 halves it.
	/// </summary>
	public float SlowestAmount = 1f;
}
