using System;
using System.IO;
using Xunit;

public class HostTests : GameTest
{
	protected static string Run(params string[] commands)
	{
		string script = Path.GetTempFileName();
		File.WriteAllLines(script, commands);
		StringWriter output = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(output);
		try
		{
			Program.Main(new[] { script });
		}
		finally
		{
			Console.SetOut(console);
			File.Delete(script);
		}
		return output.ToString();
	}

	[Fact]
	public void StartsOnSplashAndEndsOnQuit()
	{
		string output = Run("scene", "quit", "scene");
		Assert.Contains("[scene] Splash", output);
		Assert.Equal(2, output.Split("scene: Splash").Length);
	}
}
