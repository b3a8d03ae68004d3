/*
 * Component with an empty body, adding no data or behaviour itself.
 */
using UnityEngine;

public class PassingData : MonoBehaviour {
}
