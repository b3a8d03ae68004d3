/*
 * Keeps a list of the colliders currently overlapping this object's trigger, added on enter and
 * removed on exit, and lets other scripts query it or drop an entry by hand.
 */
using System.Collections.Generic;
using UnityEngine;

public class Sensor : MonoBehaviour
{
	public List<Collider> collidersInTrigger;

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void OnTriggerEnter(Collider other)
	{
		// The Contains check keeps each collider in the list at most once, even if Unity reports a
		// second enter.
		if (!this.collidersInTrigger.Contains(other))
		{
			this.collidersInTrigger.Add(other);
		}
	}

	public void OnTriggerExit(Collider other)
	{
		if (this.collidersInTrigger.Contains(other))
		{
			this.collidersInTrigger.Remove(other);
		}
	}

	public bool ListContains(Collider c)
	{
		if (this.collidersInTrigger.Contains(c))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Removes a collider without waiting for OnTriggerExit; a missing collider is ignored.
	/// </summary>
	public void RemoveFromList(Collider c)
	{
		if (this.collidersInTrigger.Contains(c))
		{
			this.collidersInTrigger.Remove(c);
		}
	}
}
