/*
 * Each frame, records in ContainsBall whether the ball's collider is currently inside this zone's
 * Sensor trigger.
 */
using UnityEngine;

public class PitchZone : MonoBehaviour
{
	public Sensor ourSensor;

	public Mother mother;

	public bool ContainsBall;

	public Transform OurPenaltySpot;

	public int GoalValueFromHere = 1;

	private void Start()
	{
	}

	private void Update()
	{
		// Reads the Sensor's list rather than handling trigger events itself, so ContainsBall lags
		// the Sensor by at most one Update.
		this.ContainsBall = this.ourSensor.ListContains(this.mother.ball.ourCollider);
	}
}
