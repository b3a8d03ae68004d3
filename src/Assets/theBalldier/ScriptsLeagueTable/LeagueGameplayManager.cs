using UnityEngine;

// The league the player's team plays in, from its place in the table (the top league holds places 0..teamsPerLeague-1).
public class LeagueGameplayManager : MonoBehaviour {

	public Mother mother;
	public Leagues theLeague;
	public Leagues prevLeague;

	void Update () {
		prevLeague = theLeague;
		if (mother.GetGameMode () != GameMode.LeaguePlay || mother.teamManager.teams.Count == 0) {
			return;
		}
		int leagues = System.Enum.GetValues (typeof(Leagues)).Length;
		int pos = mother.teamManager.teams [mother.teamManager.playerTeam].ourTeamProfile.currentPosInLeague;
		int fromTop = System.Math.Min (System.Math.Max (pos / mother.theLeagues.teamsPerLeague, 0), leagues - 1);
		theLeague = (Leagues)(leagues - 1 - fromTop);
	}
}
