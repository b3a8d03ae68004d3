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
	}
}
