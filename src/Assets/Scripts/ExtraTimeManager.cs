/*
 * Drops a random number of collectible icons on the pitch once the match clock reaches a random
 * minute, only during Gameplay and never in Training. Start rolls the odds and targets. Update
 * places at most one icon per frame until the list holds iconsToSpawn, then opens openClose once.
 * Icons report back through DeclareCollected, which removes them from the list.
 */
using UnityEngine; using System.Collections; using System.Collections.Generic; public class ExtraTimeManager: MonoBehaviour {

    public Mother mother;
    public TheTimer theTimer;
    public ExtraTimeIcon extraTimePrefab;
    public List<ExtraTimeIcon> ouricons;
    int iconsToSpawn;
    bool spawnedIcons;
    int spawnAtTime;
    bool DoExtraTime;
    // Use this for initialization
    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start() {
        // Random.value lies in [0,1], so roughly 70% of matches get icons; the int Range calls
        // exclude their upper bound, giving 1 to 6 icons and a minute from 40 to 52.
        if (Random.value > 0.3f) {
            DoExtraTime = true;
        }
        iconsToSpawn = Random.Range(1, 7);
        spawnAtTime = Random.Range(40, 53);
    }

    // Update is called once per frame
    /// <summary>
    /// Update this instance.
    /// </summary>
    void Update() {
        if (mother.gameStateMgr.currentGameState != GameState.Gameplay) return;
        if (mother.GetGameMode() == GameMode.Training) { return; }

        if (theTimer.minutes >= spawnAtTime && !spawnedIcons && DoExtraTime && ouricons.Count < iconsToSpawn) {
            //spawn them now
            float distIntoPitch = (mother.pitchManager.PitchDiameter / 2) - 10;
            Vector3 spawnHere = mother.pitchManager.CentrePoint.position + new Vector3(Random.Range(-distIntoPitch, distIntoPitch), 0f, Random.Range(-distIntoPitch, distIntoPitch));
            // Points are drawn in a square but kept only inside the circle of radius d =
            // diameter/2 - 10. With diameter 100, d is 40, and (35, 35) lies about 49.5 away, so
            // it is rejected and retried next frame.
            if (Vector3.Distance(mother.pitchManager.CentrePoint.position, spawnHere) < (mother.pitchManager.PitchDiameter / 2 - 10)) {
                ExtraTimeIcon icon = Object.Instantiate(extraTimePrefab, spawnHere, Quaternion.identity);
                icon.Setup(this);
                ouricons.Add(icon);
            }
        }
        if (ouricons.Count >= iconsToSpawn && !spawnedIcons) {
            openClose.Open(false);
            spawnedIcons = true;
        }
    }

    public EMOpenCloseMotion openClose;

    public void DeclareCollected(ExtraTimeIcon icon) {
        if (ouricons.Contains(icon)) { ouricons.Remove(icon); }
    }

}
