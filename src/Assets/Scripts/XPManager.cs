using UnityEngine;

// Fever points: what a team earns for play (Team.XP) until a goal banks it or a blunder drops it.
public class XPManager : MonoBehaviour {

	public Mother mother;
	public float feverMultiplier = 1f;
	public int BankedFever;

	public void AddXP (ObjectController player, int amount, Vector3 pos) {
		if (player == null || player.ourTeam < 0 || player.ourTeam >= mother.teamManager.teams.Count) {
			return;
		}
		Team team = mother.teamManager.teams [player.ourTeam];
		team.XP += (int)(amount * feverMultiplier);
		if (team.XP < 0) {
			team.XP = 0;
		}
	}

	public void ResetFeverPoints (int team) {
		mother.teamManager.teams [team].XP = 0;
	}

	// goalTeam is the team whose goal was hit; the other team scored.
	public void Bank (int goalTeam, int score) {
		int scorers = goalTeam == 0 ? 1 : 0;
		if (scorers == mother.teamManager.playerTeam) {
			BankedFever += mother.teamManager.teams [scorers].XP;
		}
		mother.teamManager.teams [scorers].XP = 0;
	}
}
