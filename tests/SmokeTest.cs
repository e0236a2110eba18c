using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SmokeTest
{
	[Fact]
	public void BootsToTheMainMenu()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-smoke-" + Guid.NewGuid());
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
		Player player = new Player();
		Assert.StartsWith("== Touch > First\n", player.Screen());
		player.Send("{Enter}");
		player.Send("{Enter}");
		Assert.StartsWith("== Touch\nm_Text[0]: ", player.Send("{Enter}"));
		Directory.Delete(dir, true);
	}
}
