using UnityEngine;

// Plays the body animation for the player's state and facing ("Running_UpLeft", ...) on every body part.
public class ObjectAnimationController : MonoBehaviour {

	public ObjectController controller;

	ObjectDir shownDir;
	ObjectState shownState;
	bool shown;

	void LateUpdate () {
		// Restarts the clip only when facing or state changes; setting it every frame would keep
		// restarting the looping animation.
		if (!shown || controller.ourDir != shownDir || controller.GetObjectState () != shownState) {
			UpdateBodyManagers ();
		}
	}

	public void UpdateBodyManagers () {
		shownDir = controller.ourDir;
		shownState = controller.GetObjectState ();
		shown = true;
		foreach (SkeletonAnimation a in controller.bodyHolder.allAnims) {
			// The clip name joins state and direction, e.g. Running and UpLeft give
			// "Running_UpLeft".
			a.state.SetAnimation (0, shownState + "_" + shownDir, true);
		}
	}
}
