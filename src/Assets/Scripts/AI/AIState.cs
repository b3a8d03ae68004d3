/*
 * Base class for per-player AI behaviours, plus spatial queries those behaviours share. ObjectAI
 * calls Enter, Exit and Update, which pass on to the virtual OnEnter, OnExit and OnUpdate hooks
 * that subclasses override. Update skips the hook while the player is under input control. The
 * helper queries judge a position against the player's role and the half of the pitch set by the
 * centre point's z. They also use sphere casts and overlaps restricted to physics layer 9 for
 * sight and crowding checks.
 */
using UnityEngine;

public class AIState {
    /// <summary>
    /// Static, so it switches every ObjectAI at once; ObjectAI.Update only ticks states while it is
    /// true.
    /// </summary>
    public static bool UseMikeAI = true;

    public void Enter(ObjectAI ai) {
        OnEnter(ai);
    }

    public void Exit(ObjectAI ai) {
        OnExit(ai);
    }

    /// <summary>
    /// Input-controlled players never reach OnUpdate, so a state cannot count on per-frame ticks
    /// while a human drives the player.
    /// </summary>
    public void Update(ObjectAI ai) {
        if (!ai.controller.UnderInputControl) {
            OnUpdate(ai);
        }
    }
    
    public virtual void OnEnter(ObjectAI ai) {

    }

    public virtual void OnExit(ObjectAI ai) {
        
    }

    public virtual void OnUpdate(ObjectAI ai) {

    }

    /// <summary>
    /// A position that passes VerifyPosition comes back unchanged; otherwise only z is replaced,
    /// with a random point in the role's half, and x and y are kept. With centre z 0 and the
    /// opponent goal at positive z, offset is -10, so a Striker gets z in 0..10 and a Defender gets
    /// z in -10..0. The signs flip when the opponent goal lies below the centre, and any other role
    /// keeps its z.
    /// </summary>
    protected Vector3 ClampPosition(Vector3 pos,ObjectAI ai) {


        if (VerifyPosition(pos, ai)) { return pos; }

        float offset = -10.0f;
        float center = ai.controller.mother.pitchManager.CentrePoint.position.z;
        if(ai.opponentGoal.ourTransform.position.z < center) {
            offset = 10.0f;
        }
        if (ai.controller.ourPlayerType == PlayerType.Striker) {
            pos.z = center + Random.Range(Mathf.Min(0.0f, -offset), Mathf.Max(0.0f, -offset));
        }
        if (ai.controller.ourPlayerType == PlayerType.Defender) {
            pos.z = center + Random.Range(Mathf.Min(0.0f, offset), Mathf.Max(0.0f, offset));
        }
        return pos;
    }

    public bool IsTheirGoal(GameObject obj, ObjectAI ai) {
        if (obj.GetComponent<Goal>() == null) { return false; }
        return (obj.GetComponent<Goal>().ourTeam == ai.controller.opponentGoal.GetComponent<Goal>().ourTeam);
    }

    public bool IsOurGoal(GameObject obj, ObjectAI ai) {
        if(obj.GetComponent<Goal>() == null) { return false; }
        return (obj.GetComponent<Goal>().ourTeam == ai.controller.ourGoal.GetComponent<Goal>().ourTeam);
    }

    /// <summary>
    /// forwardDir is true when the opponent goal is at or beyond the centre in z. Comparing each
    /// test's bool to forwardDir flips the test for the other attacking direction, and the 5-unit
    /// offset lets a role stray that far past halfway. With centre 0 and the opponent goal at +50,
    /// a Striker at z -3 passes (-3 &gt; -5) and a Defender at z 4 passes (4 &lt; 5). Goalies
    /// always pass and any other role fails.
    /// </summary>
    public bool VerifyPosition(Vector3 pos, ObjectAI ai) {
        bool forwardDir = true;
        float center = ai.controller.mother.pitchManager.CentrePoint.position.z;
        if(ai.opponentGoal.ourTransform.position.z < center) {
            forwardDir = false;
        }

        float offset = 5.0f;
        if(forwardDir == false) {
            offset = -5.0f;
        }

        if (ai.controller.ourPlayerType == PlayerType.Striker) {
            if (pos.z > center - offset == forwardDir) {
                return true;
            }
        }
        if (ai.controller.ourPlayerType == PlayerType.Defender) {
            if (pos.z < center + offset == forwardDir) {
                return true;
            }
        }
        if(ai.controller.ourPlayerType == PlayerType.Goalie) {
            return true;
        }
        return false;
    }

    protected bool PositionIsOnPitch(PitchManager p, Vector3 pos) {
        //Returns true if pos is on pitch
        if (Vector3.Distance(pos,p.CentrePoint.position) < p.PitchDiameter / 1.8f) {
            //We are Definetly on Pitch
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only the first layer-9 hit along the fat (radius 3) cast counts, so any body between pos and
    /// the player hides the player.
    /// </summary>
    protected bool CanSeePlayerFrom(Vector3 pos, ObjectController ai) {
        RaycastHit hit;
        Physics.SphereCast(pos, 3.0f, ai.ourTransform.position - pos, out hit, Vector3.Distance(ai.ourTransform.position, pos), 1 << 9);
        if(hit.collider != null) {
            if (hit.collider.gameObject == ai.gameObject) {
                return true;
            }
        }

        return false;
    }
    
    /// <summary>
    /// Measures the angle at the ball owner between the direction to pos and the direction to the
    /// ball; under maxAngle means pos is on the ball's side of the owner. Requires ball.ourOwner to
    /// be set.
    /// </summary>
    protected bool HasTackleAngle(Vector3 pos, Ball ball, float maxAngle = 60.0f) {
        float angle = Vector3.Angle(pos - ball.ourOwner.ourTransform.position, ball.ourTransform.position-ball.ourOwner.ourTransform.position);
        if (angle < maxAngle) {
            //Tackle angle
            return true;
        }
        return false;
    }

    /// <summary>
    /// True when the cast hits nothing or hits the ball first; any other first hit on layer 9
    /// blocks the view.
    /// </summary>
    protected bool HasLOSToBall(Vector3 pos, Ball ball) {
        RaycastHit hit;
        Physics.SphereCast(pos, 1.0f, ball.ourTransform.position - pos, out hit, Vector3.Distance(ball.ourTransform.position, pos), 1 << 9);
        if (hit.collider != null) {
            if (hit.collider.gameObject != ball.gameObject) {
                //Can't see ball
                return false;
            }
        }
        return true;
    }

    protected bool AreaIsClearOfPlayers(Vector3 pos, float size) {
        Collider[] col = Physics.OverlapSphere(pos, size, (1 << 9));
        if (col.Length == 0) {
            return true;
        }
        return false;
    }
}
