/*
 * Team-level planner that every half second recomputes candidate positions from the ball and pitch
 * and pushes them to ObjectAI subscribers. A coroutine started by Setup regenerates attack routes,
 * pass openings, forward and back formation spots and attack angles, in that order. AIs subscribe
 * to a formation or an attack route and get their spot through SubscribedPositionUpdate, at once
 * and on each regeneration. Setup must run first, since it creates the subscriber lists and finds
 * the Ball and Pitch objects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TeamCoach : MonoBehaviour {

	Ball ball;
	PitchManager pitch;
	
	public Goal ourGoal;
	public Goal enemyGoal;
	public int ourTeam;

	// Formation variables
	public float FormationLooseness = 20f;
	/// <summary>
	/// Seconds between regenerations, counted by summing frame deltas.
	/// </summary>
	private float timeBetweenUpdates = 0.5f;
	public float SweepDiameter = 20f;
	/// <summary>
	/// Grid step across the pitch for formation and pass-opening points; pass openings also use it
	/// as the depth step.
	/// </summary>
	public float OpeningSpacing = 20f;
	private float sweepForPassGoodness = 15f;
	private float minimumDistanceToBallOwner = 25f;
	/// <summary>
	/// Added to half the goal width to give the sideways offset of the two outer attack routes.
	/// </summary>
	private float defensiveNetWidth = 5f;
	private float defensiveNetTightness = 5f;

	// Attack Variables
	private int numAttackRoutes = 3;

	/* ========== FORMATION ==========
	 * Formation involves breaking the area between (and just
	 * ahead of) the pitch centre point and the opponent's goal into small
	 * points at equal intervals, extending to the sides as necessary. 
	 */

	// Points that a forward position can target
	public List<Vector3> attackAngles;
	private List<Vector3> ForwardFormationSpots;
	/// <summary>
	/// Spots are sorted by distance to the ball, and subscriber i receives spot i.
	/// </summary>
	private List<ObjectAI> ForwardFormationSubscribers;

	// Points that a defensive position can target
	private List<Vector3> BackFormationSpots;
	private List<ObjectAI> BackFormationSubscribers;

	// Points that a player can loft the ball with minimal chance of interception ("openings")
	private List<Vector3> PassOpenings;
	/// <summary>
	/// Safe openings clear the sweep away from the ball; pass openings are safe ones no farther
	/// from the enemy goal than the ball; shotless ones also hit a player on the sweep away from
	/// the enemy goal.
	/// </summary>
	private List<Vector3> SafePassOpenings;
	private List<Vector3> ShotlessPassOpenings;

	// Defensive passing points for attacking runs
	private List<Vector3> AttackRoutes;
	/// <summary>
	/// One slot per attack route, null when free; Setup fills it with numAttackRoutes nulls.
	/// </summary>
	private List<ObjectAI> AttackRouteSubscribers;

	void OnDrawGizmosSelected() {
		if (attackAngles != null) {
			Gizmos.color = Color.red;
			foreach (var a in attackAngles) {
				Gizmos.DrawSphere(a, 1f);
			}
		}
	}

	public void Setup() {
		AttackRoutes = new List<Vector3>();

		ForwardFormationSubscribers = new List<ObjectAI>();
		BackFormationSubscribers = new List<ObjectAI>();
		AttackRouteSubscribers = new List<ObjectAI>();
		for (int i = 0; i < numAttackRoutes; i++) {
			AttackRouteSubscribers.Add(null);
		}
		ball = GameObject.Find("Ball").GetComponent<Ball>();
		pitch = GameObject.Find("Pitch").GetComponent<PitchManager>();

		// Regeneration starts only here, so the formation spot, opening and angle lists stay null
		// until its first pass.
		StartCoroutine("UpdateGameAnalysis");
	}

	void Update() {

	}

	private IEnumerator UpdateGameAnalysis() {
		// Wait for setup to finish
		yield return new WaitForSeconds(1f);

		while (true) {
			GenerateAttackRoutes();
			GeneratePassOpenings();
			GenerateForwardFormationPoints();
			GenerateBackFormationPoints();
			GenerateAttackAngles();
			// Yields frame by frame until at least timeBetweenUpdates seconds of deltaTime have
			// passed.
			for (float t = 0f; t < timeBetweenUpdates; t += Time.deltaTime) {
				yield return 0;
			}
		}
	}

	/// <summary>
	/// Returns the nearest attack angle that the state's VerifyPosition accepts and removes it, so
	/// the next caller gets another point. The first accepted candidate is always taken, and each
	/// nearer one replaces it only with 80% chance. If none is accepted, the first point is
	/// returned and removed.
	/// </summary>
	public Vector3 GetNearestAttackAngle(Vector3 pos, ObjectAI ai, AIState state) {
		if (attackAngles == null) {
			GenerateAttackAngles();
		}
		if (attackAngles.Count == 0) {
			GenerateAttackAngles();
		}
		float minDist = 100000f;
		Vector3 bestPoint = attackAngles[0];
		int counter = 0;
		int chosenCounter = 0;
		foreach (var p in attackAngles) {
			float dist = Vector3.Distance(p, pos);
			if (dist < minDist && state.VerifyPosition(p, ai)) {
				if ((minDist == 100000f)||(Random.Range(0f, 1f) < 0.8f)) { // Make the AI a bit less predictable

					minDist = dist;
					bestPoint = p;
					chosenCounter = counter;

				}
			}
			counter++;
		}
		attackAngles.RemoveAt(chosenCounter);
		return bestPoint;
	}

	/// <summary>
	/// Builds a fan of points ahead of the ball carrier, or of the ball when nobody owns it.
	/// Example: a width of 150 and 4 steps give angles −75°, −37.5°, 0° and 37.5°, with depths 30
	/// and 45, so 8 points.
	/// </summary>
	public void GenerateAttackAngles() {
		attackAngles = new List<Vector3>();
		float AngleIncrement = 4f;
		float AngularWidth = 150f;
		float NearDistance = 30f;
		float FarDistance = 60f;
		float Looseness = 2f;
			
		Vector3 origin = ball.ourTransform.position;
		Vector3 direction = ball.ourRigidbody.velocity.normalized;
		if (ball.ourOwner != null) {
			origin = ball.ourOwner.ourTransform.position;
			direction = ball.ourOwner.ourRigidbody.velocity.normalized;
		}

		// A still owner gets a direction toward the ball scaled by 0.1, so the fan lies 3 to 4.5
		// units out. A still, unowned ball leaves every point at the origin.
		if ((direction.magnitude == 0f) && (ball.ourOwner != null)) { // Opponent is still; make it look forward
			direction = (ball.ourTransform.position - origin).normalized * 0.1f;
		}
			
		for (float angle = -AngularWidth/2f; angle < AngularWidth/2f; angle += AngularWidth/AngleIncrement) {
			Vector3 angleDirection = Quaternion.AngleAxis(angle, Vector3.up) * direction;

			for (float depth = NearDistance; depth < FarDistance; depth += ((FarDistance - NearDistance)/Looseness)) {
				Vector3 point = origin + (angleDirection*depth);
				point.y = origin.y;
				attackAngles.Add(point);
			}
		}
	}

	/// <summary>
	/// Grid of on-pitch points between the centre and the enemy goal, sorted by distance to the
	/// ball and reassigned by index, so the first subscriber gets the nearest spot.
	/// </summary>
	public void GenerateForwardFormationPoints() {
		ForwardFormationSpots = new List<Vector3>();
		Vector3 sweepCentre;
		float looseness = FormationLooseness;
		for (float side = -pitch.PitchDiameter / 2f; side < pitch.PitchDiameter / 2; side += OpeningSpacing) {
			for (float depth = Mathf.Min(enemyGoal.ourTransform.position.z, pitch.CentrePoint.position.z); depth < Mathf.Max(enemyGoal.ourTransform.position.z, pitch.CentrePoint.position.z); depth += looseness) {
				sweepCentre = new Vector3(side, 0f, depth);
				if (!PositionIsOnPitch(pitch, sweepCentre)) {
					continue;
				}
				ForwardFormationSpots.Add(sweepCentre);
			}
		}

		Vector3 ballPos = ball.ourTransform.position;

		ForwardFormationSpots.Sort(
			delegate(Vector3 p1, Vector3 p2) {
				float p1Length = Vector3.Distance(ballPos, p1);
				float p2Length = Vector3.Distance(ballPos, p2);
				// Distances are capped at 150, so all spots beyond that compare equal to each
				// other.
				return Mathf.Min(150, p1Length).CompareTo(Mathf.Min(150, p2Length));
			}
			);

		for (int i = 0; i < ForwardFormationSubscribers.Count; i++) {

			ForwardFormationSubscribers[i].SubscribedPositionUpdate(ForwardFormationSpots[i]);

		}
	
	}

	/// <summary>
	/// Fails before the first regeneration, for an AI that is already subscribed, or when every
	/// spot is taken. Otherwise it appends the AI and gives it the spot matching its place in the
	/// list.
	/// </summary>
	public bool SubscribeToForwardFormation(ObjectAI ai) {

		if (ForwardFormationSpots == null) {
			
			return false;
			
		}

		if (ForwardFormationSubscribers.Contains(ai)) {

			return false;

		}

		if (ForwardFormationSubscribers.Count < ForwardFormationSpots.Count) {

			ForwardFormationSubscribers.Add(ai);
			ai.SubscribedPositionUpdate(ForwardFormationSpots[ForwardFormationSubscribers.Count - 1]);

			return true;

		} else {

			return false;

		}

	}

	/// <summary>
	/// Removing an AI shifts later subscribers down one place, so at the next regeneration each
	/// gets the spot one nearer the ball.
	/// </summary>
	public void UnsubscribeToForwardFormation(ObjectAI ai) {

		if (ForwardFormationSubscribers.Contains(ai)) {

			ForwardFormationSubscribers.Remove(ai);

		}

	}

	/// <summary>
	/// Same grid, sort and reassignment as the forward formation, spanning from our goal to the
	/// centre.
	/// </summary>
	public void GenerateBackFormationPoints() {
		BackFormationSpots = new List<Vector3>();
		Vector3 sweepCentre;
		float looseness = FormationLooseness;
		for (float side = -pitch.PitchDiameter / 2f; side < pitch.PitchDiameter / 2f; side += OpeningSpacing) {
			for (float depth = Mathf.Min(ourGoal.ourTransform.position.z, pitch.CentrePoint.position.z); depth < Mathf.Max(ourGoal.ourTransform.position.z, pitch.CentrePoint.position.z); depth += looseness) {
				sweepCentre = new Vector3(side, 0f, depth);
				if (!PositionIsOnPitch(pitch, sweepCentre)) {
					continue;
				}
				BackFormationSpots.Add(sweepCentre);
			}
		}

		Vector3 ballPos = ball.ourTransform.position;

		BackFormationSpots.Sort(
			delegate(Vector3 p1, Vector3 p2) {
				float p1Length = Vector3.Distance(ballPos, p1);
				float p2Length = Vector3.Distance(ballPos, p2);
				return Mathf.Min(150, p1Length).CompareTo(Mathf.Min(150, p2Length));
			}
			);

		for (int i = 0; i < BackFormationSubscribers.Count; i++) {

			BackFormationSubscribers[i].SubscribedPositionUpdate(BackFormationSpots[i]);

		}
	}

	public bool SubscribeToBackFormation(ObjectAI ai) {

		if (BackFormationSpots == null) {
			
			return false;
			
		}

		if (BackFormationSubscribers.Contains(ai)) {

			return false;

		}

		if (BackFormationSubscribers.Count < BackFormationSpots.Count) {

			BackFormationSubscribers.Add(ai);
			ai.SubscribedPositionUpdate(BackFormationSpots[BackFormationSubscribers.Count - 1]);

			return true;

		} else {

			return false;

		}
	}

	public void UnsubscribeToBackFormation(ObjectAI ai) {

		if (BackFormationSubscribers.Contains(ai)) {

			BackFormationSubscribers.Remove(ai);

		}

	}

	/// <summary>
	/// Treats the pitch as a circle of PitchDiameter around the centre point; a point exactly on
	/// the boundary counts as off the pitch.
	/// </summary>
	bool PositionIsOnPitch(PitchManager p, Vector3 pos) {
		return (Vector3.Distance(pos, p.CentrePoint.position) < p.PitchDiameter / 2f);
	}

	/// <summary>
	/// Scans the grid on the enemy half and sorts each on-pitch point into the opening lists.
	/// Points whose sweep away from the ball meets a player of the enemy goal's team are dropped.
	/// </summary>
	public void GeneratePassOpenings() {
		PassOpenings = new List<Vector3>();
		SafePassOpenings = new List<Vector3>();
		ShotlessPassOpenings = new List<Vector3>();
		int oppLayer = 1 << 9; // Bitmask for opposing objects only
		Vector3 sweepCentre;
		float looseness = OpeningSpacing;
		for (float side = -pitch.PitchDiameter / 2f; side < pitch.PitchDiameter / 2; side += OpeningSpacing) {
			for (float depth = Mathf.Min(enemyGoal.ourTransform.position.z, pitch.CentrePoint.position.z); depth < Mathf.Max(enemyGoal.ourTransform.position.z, pitch.CentrePoint.position.z); depth += looseness) {
				sweepCentre = new Vector3(side, 0f, depth);
				bool safety = true;

				// Check whether the pitch is within the boundary of the spheres
				if (!PositionIsOnPitch(pitch, sweepCentre)) {
					continue;
				}

				// Check whether there is an enemy within the sphere which implies that the center line is unsafe
				var hit = Physics.SphereCastAll(sweepCentre, SweepDiameter, sweepCentre - ball.ourTransform.position, Mathf.Infinity, oppLayer);
				foreach (var p in hit) {
					Collider hitCollider = p.collider;
					if (hitCollider == null) {
						continue;
					}
					if (hitCollider.gameObject.GetComponent<ObjectController>() == null) {
						continue;
					}
					if (hitCollider.gameObject.GetComponent<ObjectController>().ourTeam != enemyGoal.ourTeam) {
						continue;
					}
					safety = false;
				}
				if (!safety) {
					continue;
				}

				// Check whether a ball passed this point would exclusively be in the possession of the opposing team
				var hit2 = Physics.SphereCastAll(sweepCentre, SweepDiameter, sweepCentre - enemyGoal.ourTransform.position, Mathf.Infinity, oppLayer);
				bool goodness = true;
				foreach (var p in hit2) {
					Collider hitCollider = p.collider;
					if (hitCollider == null) {
						continue;
					}
					if (hitCollider.gameObject.GetComponent<ObjectController>() == null) {
						continue;
					}
					if (hitCollider.gameObject.GetComponent<ObjectController>().ourTeam != enemyGoal.ourTeam) {
						continue;
					}
					goodness = false;
				}

				if (!goodness) { // Opposing team will shoot
					ShotlessPassOpenings.Add(sweepCentre);
				} else if ((Vector3.Distance(ball.ourTransform.position, enemyGoal.ourTransform.position) < Vector3.Distance(sweepCentre, enemyGoal.ourTransform.position))) { // Closer to goal, no pass
					SafePassOpenings.Add(sweepCentre);
				} else { // Designate as valid pass
					SafePassOpenings.Add(sweepCentre);
					PassOpenings.Add(sweepCentre);
				}
			}
		}
	}

	/// <summary>
	/// Returns the nearest opening that is at least minimumDistanceToBallOwner from pos and has no
	/// other team's layer-9 object within sweepForPassGoodness. It searches the safe or pass list,
	/// then the shotless list, and returns pos if none qualifies. The lists are sorted in place.
	/// </summary>
	public Vector3 GetNearestPassOpening(Vector3 pos, bool safe = false) {
		
		int allLayers = 1 << 9; // Bitmask for players
		if (safe) { // Prioritise points which don't allow shooting
			SafePassOpenings.Sort(
				delegate(Vector3 p1, Vector3 p2) {
					return Vector3.Distance(p1, pos).CompareTo(Vector3.Distance(p2, pos));
				}
			);
			foreach (Vector3 p in SafePassOpenings) {
				if (Vector3.Distance(p, pos) < minimumDistanceToBallOwner) {
					continue;
				}
				bool openingIsClear = true;
				// Check whether the enemy still has a chance at stealing the pass
				foreach (var c in Physics.OverlapSphere(p, sweepForPassGoodness, allLayers)) {
					if (c.gameObject.GetComponent<ObjectController>().ourTeam != ourTeam) {
						openingIsClear = false;
						break;
					}
				}
				
				if (openingIsClear) {
					return p;
				}
			}
		} else { // Prioritise points marked as valid passes first
			PassOpenings.Sort(
				delegate(Vector3 p1, Vector3 p2) {
					return Vector3.Distance(p1, pos).CompareTo(Vector3.Distance(p2, pos));
				}
			);
			foreach (Vector3 p in PassOpenings) {
				if (Vector3.Distance(p, pos) < minimumDistanceToBallOwner) {
					continue;
				}
				bool openingIsClear = true;
				// Check whether the enemy still has a chance at stealing the pass
				foreach (var c in Physics.OverlapSphere(p, sweepForPassGoodness, allLayers)) {
					if (c.gameObject.GetComponent<ObjectController>().ourTeam != ourTeam) {
						openingIsClear = false;
						break;
					}
				}
				
				if (openingIsClear) {
					return p;
				}
			}
		}

		// Failsafe mode. Use any point that doesn't have goal opportunity
		ShotlessPassOpenings.Sort(
				delegate(Vector3 p1, Vector3 p2) {
					return Vector3.Distance(p1, pos).CompareTo(Vector3.Distance(p2, pos));
			}
			);
		foreach (Vector3 p in ShotlessPassOpenings) {
			if (Vector3.Distance(p, pos) < minimumDistanceToBallOwner) {
				continue;
			}
			bool openingIsClear = true;
			// Check whether the enemy still has a chance at stealing the pass
			foreach (var c in Physics.OverlapSphere(p, sweepForPassGoodness, allLayers)) {
				if (c.gameObject.GetComponent<ObjectController>().ourTeam != ourTeam) {
					openingIsClear = false;
					break;
				}
			}
			
			if (openingIsClear) {
				return p;
			}
		}
		
		// Last resort: There's just no way we're making this pass
		
		return pos;
	}

	/// <summary>
	/// Places three defensive points: one straight out from our goal and two shifted sideways by
	/// half the goal width plus defensiveNetWidth. Each is slid toward the target by its distance
	/// divided by PitchDiameter.
	/// </summary>
	public void GenerateAttackRoutes() {
		AttackRoutes = new List<Vector3>();

		float tightness = defensiveNetTightness;
		// Flipping the sign keeps the tightness offset pointing from our goal toward the pitch
		// centre.
		if (ourGoal.ourTransform.position.z > pitch.CentrePoint.position.z) {
			tightness *= -1f;
		}

		// Screen line if ball is heading towards our goal
		bool attacking = false;
		float halfwayLine;
		halfwayLine = pitch.CentrePoint.position.z;
		if (ourGoal.ourTransform.position.z < halfwayLine) {
			attacking = true;
		}

		Vector3 target = ball.ourTransform.position;
		// The target is the ball while it is in our half, and the centre point otherwise.
		if ((ball.ourTransform.position.z < halfwayLine) != attacking) {
			target = pitch.CentrePoint.position;
		}


		
		// Example: a base point 40 units from the target on a 100-unit pitch moves 40% of the way;
		// Vector3.Lerp clamps the fraction at 1.
		float parametric = Vector3.Distance(ourGoal.ourTransform.position + new Vector3(0f, 0f, tightness), target)/pitch.PitchDiameter;
		AttackRoutes.Add(Vector3.Lerp(ourGoal.ourTransform.position + new Vector3(0f, 0f, tightness), target, parametric));
		
		parametric = Vector3.Distance(ourGoal.ourTransform.position + new Vector3(defensiveNetWidth + pitch.GoalWidth/2f, 0f, tightness), target)/pitch.PitchDiameter;
		AttackRoutes.Add(Vector3.Lerp(ourGoal.ourTransform.position + new Vector3(defensiveNetWidth + pitch.GoalWidth/2f, 0f, tightness), target, parametric));
		
		parametric = Vector3.Distance(ourGoal.ourTransform.position - new Vector3(defensiveNetWidth + pitch.GoalWidth/2f, 0f, -tightness), target)/pitch.PitchDiameter;
		AttackRoutes.Add(Vector3.Lerp(ourGoal.ourTransform.position - new Vector3(defensiveNetWidth + pitch.GoalWidth/2f, 0f, -tightness), target, parametric));

		for (int i = 0; i < AttackRoutes.Count; i++) {
			if (AttackRouteSubscribers[i]!=null) {
				AttackRouteSubscribers[i].SubscribedPositionUpdate(AttackRoutes[i]);
			}
		}
	}

	/// <summary>
	/// Claims the first free slot and sends its route at once. Returns false when every slot is
	/// taken or before any routes have been generated.
	/// </summary>
	public bool SubscribeToAttackRoute(ObjectAI ai) {
		for (int i = 0; i < AttackRoutes.Count; i++) {
			if (AttackRouteSubscribers[i] == null) {
				AttackRouteSubscribers[i] = ai;
				if (AttackRoutes.Count > i) {
					ai.SubscribedPositionUpdate(AttackRoutes[i]);
				}
				return true;
			}
		}
		return false;
	}

	public void UnsubscribeToAttackRoute(ObjectAI ai) {
		for (int i = 0; i < AttackRoutes.Count; i++) {
			if (AttackRouteSubscribers[i] == ai) {
				AttackRouteSubscribers[i] = null;
			}
		}
	}
}
