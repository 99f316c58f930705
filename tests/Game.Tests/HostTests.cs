/*
 * Drives the text host: it starts on Splash, stops at quit (one scene reply, so two split parts),
 * and reports each of five malformed commands while still running the next.
 */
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

	[Fact]
	public void ABadCommandIsReportedAndTheNextOneRuns()
	{
		string output = Run("key NoKey", "frames x", "wait", "touch 1", "click", "scene", "quit");
		Assert.Equal(6, output.Split("bad command: ").Length);
		Assert.Contains("scene: Splash", output);
	}
}
