using System.IO;
using Xunit;

public class StartTests
{
	[Fact]
	public void StartLoadsTheFirstWorldWithItsRoomBoardsAndDoor()
	{
		string output = GameHarness.Boot();
		output += GameHarness.Run("wait 3");
		Assert.Contains("[Audio] MAINTHEME", output);
		Assert.Contains("[Audio] AMBIENCE", output);
		Assert.True(WorldLoader.Instance.GetCurrentRoom() != null);
		string screen = UnityEngine.Player.Screen();
		Assert.Contains("Plinth(Clone)", screen);
		Assert.Contains("Door", screen);
	}
}
