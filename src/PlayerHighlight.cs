/*
 * A MonoBehaviour that declares nothing, so attaching it adds no logic.
 */
using UnityEngine;

public class PlayerHighlight : MonoBehaviour {
}
