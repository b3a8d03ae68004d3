/*
 * Keeps one public flag telling whether the object is in a jump.
 */
using UnityEngine;

public class ObjectJumpController : MonoBehaviour {

	public bool inJump;
}
