/*
 * Checks config and text lookups and the resolution choice. Keys are found at the top level or
 * nested, and an unknown key gives null from GetItem but an empty string from GetText. A width of
 * 1800 gives SD and 1920 gives HD.
 */
using UnityEngine;
using Xunit;

public class ConfigTests : GameTest
{
	[Fact]
	public void GetItemFindsRootAndNestedKeysAndDebugIsOff()
	{
		Assert.Equal("300", Config.Instance.GetItem("moneyStart").ToString());
		Assert.Equal("0.2", Config.Instance.GetItem("Splash").ToString());
		Assert.Equal("Quartz", Config.Instance.GetItem("slot_0").ToString());
		Assert.Null(Config.Instance.GetItem("no_such_key"));
		Assert.False(Config.Instance.DebugMode);
	}

	[Fact]
	public void ResolutionIsHdOnlyAbove1900Pixels()
	{
		Screen.width = 1800;
		Screen.height = 1080;
		Assert.Equal(Config.Resolution.SD, Config.Instance.GetResolution());
		// Restart drops the Config singleton, so the next GetResolution runs on a new instance
		// that sees the new width.
		Restart();
		Screen.width = 1920;
		Assert.Equal(Config.Resolution.HD, Config.Instance.GetResolution());
	}

	[Fact]
	public void TextsAnswerAnIdAndLeaveUnknownOnesEmpty()
	{
		Assert.Equal("Sunny Beach", Texts.Instance.GetText("world_1_name"));
		Assert.Equal("", Texts.Instance.GetText("no_such_text"));
	}
}
