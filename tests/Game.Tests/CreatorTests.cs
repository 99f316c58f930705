using System.Linq;
using GAF.Core;
using UnityEngine;
using Xunit;

public class CreatorTests : GameTest
{
	[Fact]
	public void Smoke()
	{
		UIScreenManager.prevScene = "Map";
		Load("GemsonaCreator_SD");
		RunUntil(() => Object.FindObjectOfType<CustomizationScrollScreenManager>().isScreenReady);
		HostPlayer.Frames(5);
	}
}
