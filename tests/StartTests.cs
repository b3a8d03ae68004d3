/*
 * Starts QuickPlay games through Play and checks the quick-play menu. A kick-off reaches Gameplay
 * with three players a side. Seeded randomising of the time-of-day cycler lands on item 2 for at
 * least one seed from 1 to 10. The weather cycler still cycles after its cover is set to null.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Kickmen.Tests {

	public class StartTests {

		[Fact]
		public void QuickPlayKicksOffWithThreePlayersASide () {
			Play play = new Play ("QuickPlay");
			string screen = play.Run ("call QuickPlayMenu.GoQuickPlay\nwait 12\nshow");
			// The menu and the kick-off count are faded out: off the screen.
			Assert.DoesNotContain ("QuickPlayMenu/", screen);
			Assert.DoesNotContain ("KICK OFF!", screen);
			Assert.Contains ("state: Gameplay", screen);
			Assert.Contains ("players: 3 - 3", screen);
			Assert.DoesNotContain ("timer: 00:00", screen);
		}

		[Fact]
		public void RandomisedCyclersCanLandOnTheirLastOption () {
			List<int> times = new List<int> ();
			for (int seed = 1; seed <= 10; seed++) {
				// Each seed starts its own game in a new save directory, so no choice carries over
				// between runs.
				Play play = new Play ("QuickPlay", null, seed);
				play.Run ("wait 0.1");
				times.Add ((int)play.Get ("QuickPlayMenu.TODCycler.currentItem"));
			}
			// Passes if any one of the ten seeds gave item 2.
			Assert.Contains (2, times);
		}

		[Fact]
		public void ACyclerWithoutACoverStillCycles () {
			Play play = new Play ("QuickPlay");
			string said = play.Run ("set QuickPlayMenu.weatherCycler.cover null\nwait 0.1\ncall QuickPlayMenu.weatherCycler.CycleDown\n"
				+ "call QuickPlayMenu.weatherCycler.CycleDown\ncall QuickPlayMenu.weatherCycler.CycleUp");
			Assert.DoesNotContain ("error", said);
			Assert.Equal (3, play.Get ("QuickPlayMenu.weatherCycler.currentItem"));
			// The current item, 3, is the one read back at a scale of 1.5 on each axis.
			Assert.Equal (new Vector3 (1.5f, 1.5f, 1.5f), play.Get ("QuickPlayMenu.weatherCycler.itemsToCycle.3.transform.localScale"));
		}
	}
}
