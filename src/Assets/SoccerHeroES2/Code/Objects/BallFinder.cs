using UnityEngine;

// A player's ball-collecting trigger. A free, collectible ball inside it becomes the player's while the finder is
// enabled and the player CanOwnBall. CanOwnBall (turned off by a kick or a lost tackle) comes back here after a
// short while. Trigger messages reach a disabled finder too, so it checks itself: the referee's never owns.
public class BallFinder : MonoBehaviour {

	public ObjectController controller;
	public CapsuleCollider ourCollider;
	public ParticleSystem snagBallFX;
	public float canOwnAgainAfter = 0.5f;

	Ball ballInside;
	float cannotOwnTime;

	void Update () {
		if (!controller.ballManager.CanOwnBall) {
			// Scaled time, so the 0.5 s lockout lasts longer in slow motion.
			cannotOwnTime += Time.deltaTime;
			if (cannotOwnTime >= canOwnAgainAfter) {
				controller.ballManager.CanOwnBall = true;
				cannotOwnTime = 0f;
			}
		}
		// Retrying each frame lets a ball that stays inside be taken once it turns collectible or
		// CanOwnBall returns.
		if (ballInside != null) {
			TryOwn (ballInside);
		}
	}

	void OnTriggerEnter (Collider other) {
		Ball b = other.GetComponent<Ball> ();
		if (b == null) {
			return;
		}
		ballInside = b;
		TryOwn (b);
	}

	void OnTriggerExit (Collider other) {
		// Only the remembered ball clears it; other balls leaving are ignored.
		if (ballInside != null && other.GetComponent<Ball> () == ballInside) {
			ballInside = null;
		}
	}

	void TryOwn (Ball b) {
		if (enabled && controller.ballManager.CanOwnBall && b.IsCollectible && !b.GetIsOwned ()) {
			OwnBall (b);
		}
	}

	public void OwnBall (Ball b) {
		// Ownership is set on both sides; nothing here turns CanOwnBall off.
		controller.ballManager.ourBall = b;
		b.SetAsOwned (controller);
	}
}
