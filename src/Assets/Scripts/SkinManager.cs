/*
 * Holds a SkinMode value set in the scene for other scripts.
 */
using UnityEngine;

public class SkinManager : MonoBehaviour {

	public SkinMode ourSkinMode;
}
