/*
 * Moves a player once, on its first update, to a random spot on the side of the centre given by
 * the negated constructor argument, keeping roughly its current z. The moving flag keeps later
 * updates from picking a new spot.
 */
using UnityEngine;

public class OffsideResponse : AIState
{
	private int safeSide;

	private bool moving;

	private float xRange = 25f;

	private float yDrift = 12f;

	public OffsideResponse(int side)
	{
		// The sign is flipped, so side 1 gives a safe side below centre x and -1 above.
		this.safeSide = -side;
	}

	public override void OnEnter(ObjectAI ai)
	{
		if (ai.ReportStateChange)
		{
			Debug.Log("Responding to offside rule!");
		}
		// A random 0.2–1.2 delay before the first movement staggers players responding at once.
		ai.nextPositionUpdate = UnityEngine.Random.Range(0.2f, 1.2f);
	}

	public override void OnExit(ObjectAI ai)
	{
		if (ai.ReportStateChange)
		{
			Debug.Log("Responding to offside rule!");
		}
	}

	public override void OnUpdate(ObjectAI ai)
	{
		if (!this.moving)
		{
			Vector3 centre = ai.controller.mother.pitchManager.CentrePoint.position;
			// z drifts up to 12 either way from the player's current z, and y is fixed at 0. For
			// example, safeSide -1 with centre x 0 gives x in -25 to -1.
			Vector3 desiredPosition = new Vector3(0f, 0f, ai.controller.ourTransform.position.z + UnityEngine.Random.Range(-this.yDrift, this.yDrift));
			if (this.safeSide < 0)
			{
				desiredPosition.x = centre.x - UnityEngine.Random.Range(1f, this.xRange);
			}
			else
			{
				desiredPosition.x = centre.x + UnityEngine.Random.Range(1f, this.xRange);
			}
			ai.desiredPosition = desiredPosition;
			this.moving = true;
		}
	}
}
