using Xunit;

public class HostTests : GameTest
{
	[Fact]
	public void StartsOnSplashAndEndsOnQuit()
	{
		string output = Run("scene", "quit", "scene");
		Assert.Contains("[scene] Splash", output);
		Assert.Equal(2, output.Split("scene: Splash").Length);
	}
}
