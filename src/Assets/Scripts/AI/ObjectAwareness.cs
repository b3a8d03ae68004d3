/*
 * An empty component with no fields or methods; it only marks a GameObject.
 */
using UnityEngine;

public class ObjectAwareness : MonoBehaviour {
}
