using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SmokeTest
{
	[Fact]
	public void BootsToTheMainMenu()
	{
		Player player = new Player();
		Assert.StartsWith("== Touch", player.Screen());
	}
}
