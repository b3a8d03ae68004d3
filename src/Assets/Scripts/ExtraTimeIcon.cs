using UnityEngine; using System.Collections; using System;

public class ExtraTimeIcon: MonoBehaviour {

    public MeshRenderer ourRenderer;
    public ParticleSystem CollectFX;
    public GameObject ourRays;
    public SkeletonAnimation ourAnim;

    ExtraTimeManager ourMgr;
    bool isActive = true;

    // Use this for initialization
    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start() {
    }

    /// <summary>
    /// Setup the specified mgr.
    /// </summary>
    /// <param name="mgr">Mgr.</param>
    public void Setup(ExtraTimeManager mgr) {
        ourMgr = mgr;
    }

    // Update is called once per frame
    /// <summary>
    /// Update this instance.
    /// </summary>
    void Update() {

    }

    public void OnTriggerEnter(Collider other) {

        // Stops a second trigger contact from collecting the same icon twice while the collect
        // animation plays.
        if (!isActive) return;

        if (other.gameObject.layer == LayerMask.NameToLayer("Player")) {
            // are we playing?
            ObjectController player = other.GetComponent<ObjectController>();
            if (player != null && player.UnderInputControl) {
                // Cleared before anything else runs, so a re-entry during this same call is
                // ignored.
                isActive = false;
                ourMgr.DeclareCollected(this);
                //play the spine collect
                ourAnim.state.SetAnimation(0, "collected", false);
                Instantiate(CollectFX, this.transform.position, Quaternion.Euler(new Vector3(-90f, 0f, 0f)));
                //play a noise
                AudioController.Play("ExtraTimeCollect");
                //declare some extra time.
                Destroy(ourRays);
                // The int overload of Random.Range excludes 8, so this adds 60 × 4..7, i.e. 240 to
                // 420.
                FindObjectOfType<Mother>().theTimer.AddTime(60 * (UnityEngine.Random.Range(4, 8)));
            }
        }

    }

}
