using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests : GameTest
{
	static ShopScrollScreenManager OpenShop()
	{
		Load("Shop_SD");
		ShopScrollScreenManager shop = Object.FindObjectOfType<ShopScrollScreenManager>();
		RunUntil(() => shop.isScreenReady);
		HostPlayer.Frames(2);
		return shop;
	}

	[Fact]
	public void ShowsTheItemsOfEachTab()
	{
		OpenShop();
	}
}
