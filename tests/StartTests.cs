using Xunit;

namespace Kickmen.Tests {

	public class StartTests {

		[Fact]
		public void QuickPlayKicksOffWithThreePlayersASide () {
			Play play = new Play ("QuickPlay");
			string screen = play.Run ("call QuickPlayMenu.GoQuickPlay\nwait 12\nshow");
			Assert.Contains ("KICK OFF!", screen);
			Assert.Contains ("state: Gameplay", screen);
			Assert.Contains ("players: 3 - 3", screen);
			Assert.DoesNotContain ("timer: 00:00", screen);
		}
	}
}
