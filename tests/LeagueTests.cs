/*
 * Drives the league scene through script commands sent to a Play (set, call, wait, press, show)
 * and checks the drawn table, the saved team profiles and the scene each finished match asks for.
 * Table starts the scene and waits for the table to be drawn. Moved starts once, rewrites the
 * saved places and starts again on the same save directory. Result plays a quick-started match to
 * a chosen score. Rows and LeagueNames parse the text that show returns, while SavedTeams and ES2
 * loads read back what the game wrote. Several tests pass a save directory from one Play to the
 * next so a later start loads the earlier one's files.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Kickmen.Tests.Play;

namespace Kickmen.Tests {

	/// <summary>
	/// Profile 24 is the player's team in these tests: it starts at place 24, so the team at place
	/// 23 is its default opponent. Places are zero-based and shown one-based, so place 24 is row
	/// "25.".
	/// </summary>
	public class LeagueTests {

		// A league start whose table has been drawn (it takes a few frames).
		static Play Table (string saveDir = null, string skin = null) {
			Play play = new Play ("LeaguePlay", saveDir);
			// The skin mode is set before the one-second wait so the table is drawn in that skin;
			// with no skin only the wait runs.
			play.Run ((skin != null ? "set SkinManager.ourSkinMode " + skin + "\n" : "") + "wait 1");
			return play;
		}

		// A first start, then the player's saved place set to cur (last match's place prev), then a second start.
		static Play Moved (int cur, int prev) {
			Play first = Table ();
			// The two profiles swap places so that every place is still held by exactly one team.
			// For example, Moved (19, 20) puts profile 19 at place 24 and the player's team at 19,
			// with a previous place of 20, which reads as a climb.
			first.Run ("set TeamGenerator.allTeamProfiles." + cur + ".currentPosInLeague 24\n"
				+ "set TeamGenerator.allTeamProfiles.24.currentPosInLeague " + cur + "\n"
				+ "set TeamGenerator.allTeamProfiles.24.prevPosInLeague " + prev + "\n"
				+ "call TeamGenerator.SaveTeams");
			// The second start uses the first one's directory, so it loads the teams that
			// SaveTeams has just written.
			return Table (first.SaveDir);
		}

		// The table's rows as "N. NAME P.. | W.. D.. L..", top first.
		static List<string> Rows (string screen) {
			List<string> rows = new List<string> ();
			// Each row is dumped as several lines. A Position line starts a new row and each later
			// line is appended to it, so within each row the Position line must come first.
			foreach (string line in screen.Split ('\n').Where (l => l.StartsWith ("TeamInfo(Clone)/"))) {
				// The value is whatever follows the first ": ", so the separate fields end up
				// joined by single spaces, as in "1. BRAZIL UNITED P0 | W0 D0 L0".
				string text = line.Substring (line.IndexOf (": ") + 2).Trim ();
				if (line.StartsWith ("TeamInfo(Clone)/Position")) {
					rows.Add (text);
				} else {
					rows[rows.Count - 1] += " " + text;
				}
			}
			return rows;
		}

		static List<string> LeagueNames (string screen) {
			// The names come in dump order, which is top league first like the table. The tests
			// treat places 0 to 4 as the top league and 20 to 24 as the bottom one.
			return screen.Split ('\n').Where (l => l.StartsWith ("LeagueSeparator(Clone)/theText")).Select (l => l.Substring (l.IndexOf ("> ") + 2).Trim ()).ToList ();
		}

		static string S (Play play, string path) {
			// The invariant culture keeps a "." decimal separator in any locale, so float values
			// compare the same on every machine.
			return Convert.ToString (play.Get (path), CultureInfo.InvariantCulture);
		}

		static List<TeamProfile> SavedTeams () {
			// The saved list is indexed like TeamGenerator.allTeamProfiles, not by place. After
			// the win, saved[24] is still the player's team even though it now sits at place 23.
			using (ES2Reader reader = ES2Reader.Create ("TeamProfiles.txt")) {
				return reader.ReadList<TeamProfile> ("TeamProfileList");
			}
		}

		[Fact]
		public void EmptySaveGeneratesTheTableAndSavesIt () {
			string dir = Play.NewSaveDir ();
			Directory.CreateDirectory (dir);
			// The data path is pointed at the new directory before the save, so the player's team
			// name is written where the Play will look. With no profiles there, the scene must
			// generate them.
			Application.persistentDataPath = dir;
			ES2.Save<string> ("Kickers Athletic", "SaveData.txt?tag=PlayerTeamName");
			Play play = Table (dir);
			string screen = play.Run ("show");

			Assert.Equal (new[] { "CHAMPION LEAGUE", "LEAGUE THREE", "LEAGUE TWO", "LEAGUE ONE", "PREMIERE LEAGUE" }, LeagueNames (screen));
			List<string> rows = Rows (screen);
			Assert.Equal (25, rows.Count);
			Assert.Equal ("1. BRAZIL UNITED P0 | W0 D0 L0", rows[0]);
			Assert.Equal ("25. KICKERS ATHLETIC P0 | W0 D0 L0", rows[24]);
			// With no GoalsToSpend saved, the funds show as £0.00.
			Assert.Contains ("TheLeagues/clubFundsDisplay: £0.00", screen);

			List<TeamProfile> saved = SavedTeams ();
			Assert.Equal (25, saved.Count);
			TeamProfile ours = saved.Single (t => t.isPlayerTeam);
			Assert.Equal ("Kickers Athletic", ours.TeamName);
			Assert.Equal (24, ours.currentPosInLeague);
			// The generated player team gets three names, each containing a space, and Speed 0,
			// while the top profile's Speed is 1.
			Assert.Equal (3, ours.AllPlayerNames.Count);
			Assert.All (ours.AllPlayerNames, n => Assert.Contains (" ", n));
			Assert.Equal (1f, saved[0].Speed);
			Assert.Equal (0f, ours.Speed);
		}

		[Fact]
		public void DeathBallSkinNamesTheLeaguesAndTheBall () {
			Play play = Table (null, "DeathBall");
			Assert.Equal (new[] { "INFINITY LEAGUE", "ULTRA LEAGUE", "MIDDLE LEAGUE", "DEATH LEAGUE", "BRUTAL LEAGUE" }, LeagueNames (play.Run ("show")));
			play.Run ("call TheLeagues.PlayNextMatch");
			// Track 2 of the ball's animation holds the ball type. The DeathBall skin gives type
			// 6, where the default skin gives type 0.
			Assert.Equal ("BallType_6", play.Find<Ball> ().ourAnim.state.Tracks[2]);
		}

		[Fact]
		public void SecondStartLoadsTheSavedTeamsAndShowsTheFunds () {
			Play first = Table ();
			List<string> rows = Rows (first.Run ("show"));
			// GoalsToSpend is written between the two starts, so the second start must read it
			// from the file. 1234567 is shown with thousands separators and no pence.
			ES2.Save<int> (1234567, "TeamProfiles.txt?tag=GoalsToSpend");

			Play second = Table (first.SaveDir);
			string screen = second.Run ("show");
			Assert.Equal (rows, Rows (screen));
			Assert.Contains ("TheLeagues/clubFundsDisplay: £1,234,567", screen);
		}

		[Fact]
		public void LoadingTheSavedTeamsRenamesAndZeroesThePlayerTeam () {
			Play first = Table ();
			// Speed is raised and saved before the name changes. The second start must therefore
			// take the name from SaveData and reset Speed to 0, rather than keep the saved profile
			// as it was.
			first.Run ("set TeamGenerator.allTeamProfiles.24.Speed 0.5\ncall TeamGenerator.SaveTeams");
			ES2.Save<string> ("Kickers Athletic", "SaveData.txt?tag=PlayerTeamName");

			Play second = Table (first.SaveDir);
			Assert.Equal ("25. KICKERS ATHLETIC P0 | W0 D0 L0", Rows (second.Run ("show"))[24]);
			TeamProfile ours = SavedTeams ().Single (t => t.isPlayerTeam);
			Assert.Equal ("Kickers Athletic", ours.TeamName);
			Assert.Equal (0f, ours.Speed);
		}

		[Fact]
		public void TopOfTheTablePlaysTheTeamBelow () {
			// At place 0 no team is above, so the opponent is the team at place 1. Profile 1 was
			// not swapped, so it still holds place 1.
			Play play = Moved (0, 1);
			string below = S (play, "TeamGenerator.allTeamProfiles.1.TeamName");
			Assert.Equal ("NEXT FIXTURE:\nPLAYERTEAM UNITED vs. " + below.ToUpper (), S (play, "TheLeagues.nextMatchText.text"));
			play.Run ("call TheLeagues.PlayNextMatch");
			// teams.1 is the opponent side that PlayNextMatch sets up.
			Assert.Equal (below, S (play, "TeamManager.teams.1.ourTeamProfile.TeamName"));
		}

		[Fact]
		public void NextFixtureProfilesHoverAndDrillDown () {
			Play play = Table ();
			string enemy = S (play, "TeamGenerator.allTeamProfiles.23.TeamName");
			Assert.Equal ("NEXT FIXTURE:\nPLAYERTEAM UNITED vs. " + enemy.ToUpper (), S (play, "TheLeagues.nextMatchText.text"));
			Assert.Equal ("> PLAYERTEAM UNITED", S (play, "TheLeagues.TeamProfileDisplays.0.teamName.text"));
			Assert.Equal ("> " + enemy.ToUpper (), S (play, "TheLeagues.TeamProfileDisplays.1.teamName.text"));
			Assert.Equal (5, ((System.Collections.IList)play.Get ("TheLeagues.TeamProfileDisplays.1.sliders")).Count);

			// The enemy's display follows its profile: Stamina is its Speed, TeamSkill the mean of six skills.
			play.Run ("set TeamGenerator.allTeamProfiles.23.Speed 0.75\nset TeamGenerator.allTeamProfiles.23.Cool 0.6\nwait 0.1");
			Assert.Equal ("Stamina", S (play, "TheLeagues.TeamProfileDisplays.1.sliders.1.ourAttribute"));
			Assert.Equal (0.75f, F (play, "TheLeagues.TeamProfileDisplays.1.sliders.1.value"));
			// Worked number: with Cool at 0.6 the mean is 0.6 / 6 = 0.1, so the other five skills
			// of this profile add nothing.
			Assert.Equal (0.1f, F (play, "TheLeagues.TeamProfileDisplays.1.sliders.0.value"), 4);
			// The player's own display shows the Speed of 0 that the start resets it to.
			Assert.Equal (0f, F (play, "TheLeagues.TeamProfileDisplays.0.sliders.1.value"));

			play.Run ("call TheLeagues.TeamProfileDisplays.1.sliders.1.PointerOver\nwait 0.5");
			// The drill-down shows the value on a scale of 100, so 0.75 becomes 75. Half a second
			// is enough to fade past 0.9 alpha in, and below 0.1 out.
			Assert.Equal ("<b>Speed:</b> [75/ 100]", S (play, "DrillDownInfo.ourText.text"));
			Assert.True (F (play, "DrillDownInfo.ourCanvasGroup.alpha") > 0.9f);
			play.Run ("call TheLeagues.TeamProfileDisplays.1.sliders.1.PointerOff\nwait 0.5");
			Assert.True (F (play, "DrillDownInfo.ourCanvasGroup.alpha") < 0.1f);

			// Banner 0 is the top row, Brazil United, and the hover panel shows its profile.
			play.Run ("call TheLeagues.allTeamBanners.0.PointerOver\nwait 0.5");
			Assert.Equal ("> BRAZIL UNITED", S (play, "TheLeagues.hoverTeamProfile.teamName.text"));
			Assert.True (F (play, "TheLeagues.hoverTeamProfile.ourCanvasGroup.alpha") > 0.9f);
			play.Run ("call TheLeagues.allTeamBanners.0.PointerOff\nwait 0.5");
			Assert.True (F (play, "TheLeagues.hoverTeamProfile.ourCanvasGroup.alpha") < 0.1f);
		}

		[Fact]
		public void WindowsOpenWhenThePlaceMovedThatWayAndKickClosesThem () {
			string[] windows = { "TransferWindow", "WorldCupPreamble", "DemotedWindow" };
			// Up from the bottom league into the next; up to second place; down a place.
			int[][] moves = { new[] { 19, 20 }, new[] { 1, 2 }, new[] { 21, 20 } };
			for (int w = 0; w < windows.Length; w++) {
				Play play = Moved (moves[w][0], moves[w][1]);
				for (int other = 0; other < windows.Length; other++) {
					// For each move, exactly one of the three windows is fully shown and the other
					// two are hidden.
					Assert.Equal (other == w ? 1f : 0f, F (play, windows[other] + ".group.alpha"));
				}
				if (w == 0) {
					// Place 19 is the lowest place of League One, the league just above the bottom
					// one.
					Assert.Equal ("LEAGUE ONE", S (play, "TransferWindow.leagueTitle.text"));
				}
				// Pressing and releasing Kick closes whichever window is open.
				play.Run ("press Kick\nwait 0.1\nrelease Kick\nwait 0.1");
				Assert.Equal (0f, F (play, windows[w] + ".group.alpha"));
			}
		}

		[Fact]
		public void TransferWindowOnlyOnCrossingIntoALeague () {
			Play top = Moved (4, 5);
			Assert.Equal (1f, F (top, "TransferWindow.group.alpha"));
			// Moving from place 5 to 4 crosses into the top league. The title keeps its leading "
			// the ".
			Assert.Equal (" the CHAMPION LEAGUE", S (top, "TransferWindow.leagueTitle.text"));
			// Up a place inside the bottom league: no window at all.
			Play inside = Moved (22, 23);
			foreach (string w in new[] { "TransferWindow", "WorldCupPreamble", "DemotedWindow" }) {
				Assert.Equal (0f, F (inside, w + ".group.alpha"));
			}
		}

		[Fact]
		public void PlayNextMatchPlaysRegistersAndSavesTheWin () {
			Play play = Table ();
			string enemy = S (play, "TeamGenerator.allTeamProfiles.23.TeamName");
			ES2.Save<int> (5, "TeamProfiles.txt?tag=GoalsToSpend");
			play.Run ("call TheLeagues.PlayNextMatch");
			// From place 24 the match is on pitch 0 with ball type 0.
			Assert.Equal (0, play.Get ("PitchManager.pitchValue"));
			Assert.Equal ("BallType_0", play.Find<Ball> ().ourAnim.state.Tracks[2]);
			Assert.Equal (enemy, S (play, "TheLeagues.nextMatchTopTeam.text"));

			// Twelve seconds after the call the match is in Gameplay with three players a side.
			string screen = play.Run ("wait 12\nshow");
			Assert.Contains ("state: Gameplay", screen);
			Assert.Contains ("players: 3 - 3", screen);
			Assert.Equal (enemy, S (play, "TeamManager.teams.1.ourTeamProfile.TeamName"));

			// A 2-0 win swaps places 23 and 24 at once, before anything is saved.
			play.Run ("set TeamManager.teams.0.score 2\nset XPManager.BankedFever 7\ncall TheTimer.EndMatch\nwait 0.1");
			Assert.Equal ("EndHalf", S (play, "GameStateManager.halfState"));
			Assert.Equal (23, play.Get ("TeamGenerator.allTeamProfiles.24.currentPosInLeague"));
			Assert.Equal (24, play.Get ("TeamGenerator.allTeamProfiles.23.currentPosInLeague"));

			play.Run ("wait 4");
			// Four seconds after the end, the funds, the lifetime goals for and against, and the
			// profiles' records are on disk.
			Assert.Equal (12, ES2.Load<int> ("TeamProfiles.txt?tag=GoalsToSpend"));
			Assert.Equal (2, ES2.Load<int> ("TeamProfiles.txt?tag=LifetimeGoals"));
			Assert.Equal (0, ES2.Load<int> ("TeamProfiles.txt?tag=LifetimeGoalsAgainst"));
			List<TeamProfile> saved = SavedTeams ();
			Assert.Equal (1, saved[24].Won);
			Assert.Equal (1, saved[23].Lost);
			// The other fixtures: 11 of them, every second team of the rest; Brazil always wins.
			Assert.Equal (24, saved.Count (t => t.Won + t.Drawn + t.Lost == 1));
			Assert.Equal (1, saved[0].Won);

			// This win asks for the Cutscenes scene and records place 23 as the best so far.
			Assert.Contains ("scene requested: Cutscenes", play.Run ("call FinalScorecard.EndThisMatch"));
			Assert.Equal ("StoryCutscene", ES2.Load<string> ("SaveData.txt?tag=NextCutsceneTypeToPlay"));
			Assert.Equal (23, ES2.Load<int> ("SaveData.txt?tag=BestPosInLeague"));

			// A fresh start on the same directory shows the saved table, with the player one row
			// up after one game played.
			List<string> rows = Rows (Table (play.SaveDir).Run ("show"));
			Assert.Equal ("24. PLAYERTEAM UNITED P1 | W1 D0 L0", rows[23]);
			Assert.Equal ("25. " + enemy.ToUpper () + " P1 | W0 D0 L1", rows[24]);
		}

		// A quick-started match ended at once with that score; returns the play at the final scorecard.
		static Play Result (int ours, int theirs, Play play = null) {
			play = play ?? Table ();
			// The 0.1 s wait lets the match begin before the scores are set. The 4.1 s wait after
			// EndMatch covers the four seconds the results need to reach the disk.
			play.Run ("set GameStateManager.QuickStart true\ncall TheLeagues.PlayNextMatch\nwait 0.1\n"
				+ "set TeamManager.teams.0.score " + ours + "\nset TeamManager.teams.1.score " + theirs + "\ncall TheTimer.EndMatch\nwait 4.1");
			return play;
		}

		[Fact]
		public void DrawAndLossAreRegisteredAndGoHome () {
			Play draw = Result (1, 1);
			List<TeamProfile> saved = SavedTeams ();
			Assert.Equal (new[] { 1, 1 }, new[] { saved[24].Drawn, saved[23].Drawn });
			// A draw changes no places: the teams stay at 24 and 23.
			Assert.Equal (new[] { 24, 23 }, new[] { saved[24].currentPosInLeague, saved[23].currentPosInLeague });
			Assert.Contains ("scene requested: Scene_01", draw.Run ("call FinalScorecard.EndThisMatch"));
			// A draw asks for the home scene and saves no cutscene.
			Assert.Equal ("NO_CUTSCENE", ES2.Load<string> ("SaveData.txt?tag=NextCutsceneTypeToPlay"));

			// The loss runs on a fresh Table with its own save. Losing 0-3 sets the goals against
			// to 3.
			Play loss = Result (0, 3);
			saved = SavedTeams ();
			Assert.Equal (new[] { 1, 1 }, new[] { saved[24].Lost, saved[23].Won });
			Assert.Equal (3, ES2.Load<int> ("TeamProfiles.txt?tag=LifetimeGoalsAgainst"));
			Assert.Contains ("scene requested: Scene_01", loss.Run ("call FinalScorecard.EndThisMatch"));
		}

		[Fact]
		public void AWinMidTableLeavesTheBeatenTeamOutOfTheOtherFixtures () {
			// At place 10 the opponent is the team at place 9. It appears in the records only for
			// its loss, and again 24 of the 25 teams have exactly one result.
			Result (1, 0, Moved (10, 10));
			List<TeamProfile> saved = SavedTeams ();
			Assert.Equal (24, saved.Count (t => t.Won + t.Drawn + t.Lost == 1));
			Assert.Equal (new[] { 1, 0 }, new[] { saved[9].Lost, saved[9].Won });
		}

		[Fact]
		public void PitchFollowsThePlaceAndTheWorldCupIsOnPitchNine () {
			Play mid = Moved (10, 10);
			mid.Run ("call TheLeagues.PlayNextMatch");
			// Place 10 is played on pitch 2.
			Assert.Equal (2, mid.Get ("PitchManager.pitchValue"));
			Play final = Moved (1, 1);
			final.Run ("call TheLeagues.PlayNextMatch");
			// At place 1 the opponent is Brazil United at place 0.
			Assert.Equal ("Brazil United", S (final, "TeamManager.teams.1.ourTeamProfile.TeamName"));
			Assert.Equal (9, final.Get ("PitchManager.pitchValue"));
		}

		// EndThisMatch after a won match with the player's team at that place; returns the scene asked for.
		static string Won (string saveDir, int place, string setup = "") {
			Play play = Table (saveDir);
			string said = play.Run (setup + "set FinalScorecard.Score1 1\nset FinalScorecard.Score2 0\n"
				+ "set TeamManager.teams.0.ourTeamProfile.currentPosInLeague " + place + "\ncall FinalScorecard.EndThisMatch");
			// 17 is the length of "scene requested: ". The result joins the requested scene and
			// the saved cutscene type, for example "Cutscenes SkillUpgradeScene_withStory".
			return said.Substring (said.IndexOf ("scene requested: ") + 17).Trim () + " " + ES2.Load<string> ("SaveData.txt?tag=NextCutsceneTypeToPlay");
		}

		[Fact]
		public void EndThisMatchChoosesTheCutsceneByItsRules () {
			// Every Won call starts a fresh Play on this one directory, so BestPosInLeague and
			// NextCutscene carry over from call to call.
			string dir = Table ().SaveDir;
			// locked turns the Dash skill off. db selects the DeathBall skin, whose cutscene scene
			// is CutscenesDB.
			string locked = "set SkillsManager.Dash false\n", db = "set SkinManager.ourSkinMode DeathBall\n";
			Assert.Equal ("Cutscenes SkillUpgradeScene_withStory", Won (dir, 22, locked));
			// Not better than the best place so far (22): no story.
			Assert.Equal ("Cutscenes SkillUpgradeScene_noStory", Won (dir, 23, locked));
			// Without the locked setup and with no new best place, the home scene is asked for.
			Assert.Equal ("Scene_01 NO_CUTSCENE", Won (dir, 23));
			Assert.Equal ("CutscenesDB StoryCutscene", Won (dir, 21, db));
			Assert.Equal (21, ES2.Load<int> ("SaveData.txt?tag=BestPosInLeague"));
			// Later cutscenes need a higher place: at NextCutscene 18 only places 0..2 tell the story.
			ES2.Save<int> (18, "SaveData.txt?tag=NextCutscene");
			// At NextCutscene 18, place 10 is too low to tell the story.
			Assert.Equal ("Scene_01 NO_CUTSCENE", Won (dir, 10));
			Assert.Equal ("CutscenesDB StoryCutscene", Won (dir, 2, db));
			ES2.Save<bool> (true, "SaveData.txt?tag=NeverDoPlot");
			// NeverDoPlot stops the story even at place 1.
			Assert.Equal ("Scene_01 NO_CUTSCENE", Won (dir, 1));
			// Place 0 with Dash locked still gives EndingSequence while NeverDoPlot is set.
			Assert.Equal ("Cutscenes EndingSequence", Won (dir, 0, locked));
		}
	}
}
