/*
 * Exercises the shop end to end. Each test seeds values in the current slot through Persistence,
 * opens Shop_SD with OpenShop, clicks objects by name, and reads back saved keys, labels and
 * button sequences. Items flattens a tab's visible buttons into "id price sequence" strings, so a
 * whole row compares in one assertion. The ad tests call OpenShopOnline before OpenShop to mark
 * the network reachable and load Splash first. WatchAd seeds Unity's random generator so each
 * prize roll repeats. When money is not set, the shop shows a balance of 300, which the money
 * traces start from.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ShopTests : GameTest
{
	static Persistence Save { get { return Persistence.Instance; } }

	static ShopScrollScreenManager OpenShop()
	{
		// customization_color is always set to 1 here. Tests that need other save values set them
		// before calling this.
		Save.SetStringInSlot("customization_color", "1");
		Load("Shop_SD");
		ShopScrollScreenManager shop = Object.FindObjectOfType<ShopScrollScreenManager>();
		// The wait for isScreenReady plus two frames gives the tabs time to fill before any click.
		RunUntil(() => shop.isScreenReady);
		HostPlayer.Frames(2);
		return shop;
	}

	static void Click(string name)
	{
		// The name is the failure message, so a missing object is named in the failure. Each click
		// then advances one frame so popups appear.
		Assert.True(HostPlayer.Click(name), name);
		HostPlayer.Frames(1);
	}

	/// <summary>The visible buttons of a tab as "id price state".</summary>
	static string[] Items(string tab)
	{
		// Only buttons active in the hierarchy count. First throws if a button has no precio_txt
		// child.
		return GameObject.Find(tab).GetComponent<UIButtonGroup>().GroupItemButtons.Where(b => b.gameObject.activeInHierarchy)
			.Select(b => b.Id + " " + b.GetComponentsInChildren<Text>().First(t => t.name == "precio_txt").text + " " + b.returnSequence()).ToArray();
	}

	static string Text(string name)
	{
		return GameObject.Find(name).GetComponent<Text>().text;
	}

	static void OwnAdPrizes()
	{
		// Owning these five leaves a watched ad no item to give, so the tests that call this
		// expect a coin prize instead.
		foreach(string item in new[] { "uniform_3", "hair_3", "weapon_2", "earth_2", "powerup_2" })
			Save.SetIntInSlot("levelowned_" + item, 1);
	}

	[Fact]
	public void ShowsEachTabsItemsForTheBodyTypeWithPricesAndOwnedMarks()
	{
		Save.SetIntInSlot("levelowned_uniform_4", 1);
		OpenShop();
		// Unowned powerup buttons show Default instead of init_idle. Powerup 1 appears twice, at
		// 100 and at 250.
		Assert.Equal(new[] { "3 100 init_idle", "4 150 owned_idle", "6 200 init_idle", "7 250 init_idle" }, Items("uniform_bg"));
		Assert.Equal("300", Text("money"));
		Click("button_4_clip");
		Assert.Null(GameObject.Find("uniform_bg"));
		Assert.Equal(new[] { "2 80 init_idle", "3 160 init_idle" }, Items("earth_bg"));
		Click("button_5_clip");
		Assert.Equal(new[] { "1 100 Default", "1 250 Default", "2 150 Default", "3 200 Default" }, Items("powerup_bg"));
	}

	[Fact]
	public void BuysAffordableRefusesUnaffordableAndEquipsOwnedForFree()
	{
		Save.SetFloatInSlot("money", 250);
		Save.SetIntInSlot("levelowned_uniform_4", 1);
		OpenShop();
		// buttonShop_1 is uniform 3 at 100. Buying it takes money from 250 to 150, which is below
		// 200 and 250, so items 6 and 7 turn notenoughmoney_idle.
		Click("buttonShop_1_clip");
		Assert.Equal("100", Text("precioPopUp_txt"));
		Click("accept_btn_clip");
		Assert.Equal(150f, Save.GetFloatInSlot("money"));
		Assert.Equal(1, Save.GetIntInSlot("levelowned_uniform_3"));
		Assert.Equal("3", Save.GetStringInSlot("customization_uniform"));
		Assert.Equal(new[] { "3 100 owned_idle", "4 150 owned_idle", "6 200 notenoughmoney_idle", "7 250 notenoughmoney_idle" }, Items("uniform_bg"));
		Assert.Equal("150", Text("money"));

		// Clicking an unaffordable item opens no popup and buys nothing.
		Click("buttonShop_3_clip");
		Assert.Null(GameObject.Find("accept_btn_clip"));
		Assert.Equal(0, Save.GetIntInSlot("levelowned_uniform_6"));

		// Clicking an item that is already owned equips it without charging.
		Click("buttonShop_2_clip");
		Assert.Equal("4", Save.GetStringInSlot("customization_uniform"));
		Assert.Equal(150f, Save.GetFloatInSlot("money"));
	}

	[Fact]
	public void PowerupPacksAddStockUpToTheMaxFillAnEmptySlotAndTheArrowsCycle()
	{
		Save.SetFloatInSlot("money", 1000);
		OpenShop();
		Click("button_5_clip");
		Click("buttonShop_1_clip");
		// The first pack sets powerup 1's stock to 3 and puts it in the empty slot 1. The second
		// pack raises the stock to 9.
		Click("accept_btn_clip");
		Assert.Equal(3, Save.GetIntInSlot("levelowned_powerup_1"));
		Assert.Equal(1, Save.GetIntInSlot("powerupSlot_1"));
		Click("buttonShop_2_clip");
		Click("accept_btn_clip");
		Assert.Equal(9, Save.GetIntInSlot("levelowned_powerup_1"));
		Click("buttonShop_3_clip");
		Click("accept_btn_clip");
		Assert.Equal(2, Save.GetIntInSlot("powerupSlot_2"));
		Assert.Equal(new[] { "1 100 owned_idle", "1 250 owned_idle", "2 150 init_idle" }, Items("powerup_bg").Take(3));
		Assert.Null(GameObject.Find("prev1_clip"));
		// Powerup 3 costs 200. Its button opens no popup until next_clip has been clicked.
		// Spending 100 + 250 + 150 + 200 = 700 of 1000 leaves 300, and prev1_clip appears only
		// after that purchase.
		Click("buttonShop_4_clip");
		Assert.Null(GameObject.Find("accept_btn_clip"));
		Click("next_clip");
		Click("buttonShop_4_clip");
		Click("accept_btn_clip");
		Assert.Equal(300f, Save.GetFloatInSlot("money"));
		Assert.NotNull(GameObject.Find("prev1_clip"));

		// With powerup 2 already in slot 2, next1_clip moves slot 1 from powerup 1 to powerup 3
		// and swaps its icon sequence. prev1_clip moves it back to 1.
		Click("next1_clip");
		Assert.Equal(3, Save.GetIntInSlot("powerupSlot_1"));
		Assert.Equal("powerup_3", GameObject.Find("slot_1_clip").GetComponentsInChildren<GAF.Core.GAFMovieClip>().First(c => c.name == "powerupIcon_clip").currentSequence.name);
		Click("prev1_clip");
		Assert.Equal(1, Save.GetIntInSlot("powerupSlot_1"));
	}

	[Fact]
	public void ATabOfExactlyThreeItemsOpensTheThirdsPopup()
	{
		// Setting a cost of 100 on this config entry adds a third earth item, 4 at 100, whose
		// button must open the popup.
		Config.Instance.GetItem("items", -1)[4][1][3]["cost"] = 100;
		OpenShop();
		Click("button_4_clip");
		Assert.Equal(new[] { "2 80 init_idle", "3 160 init_idle", "4 100 init_idle" }, Items("earth_bg"));
		Click("buttonShop_3_clip");
		Assert.NotNull(GameObject.Find("accept_btn_clip"));
		Assert.Equal("100", Text("precioPopUp_txt"));
	}

	[Fact]
	public void ARowSnapsToAButtonAfterItsScrollRangeIsSetAgain()
	{
		OpenShop();
		ScrollRect row = GameObject.Find("uniform_bg").GetComponent<UIButtonGroup>().ScrollRect;
		// setLimite recomputes the scroll range before a drag end is simulated at 0.7. After one
		// second the row must rest at 1, to three decimals.
		row.GetComponent<ScrollRectScript>().setLimite();
		row.horizontalNormalizedPosition = 0.7f;
		row.GetComponent<ScrollRectScript>().checkEndDrag = true;
		HostPlayer.Wait(1);
		Assert.Equal(1f, row.horizontalNormalizedPosition, 3);
	}

	static void OpenShopOnline()
	{
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Load("Splash");
	}

	/// <summary>Watches the blank ad with a seeded roll: the default seed wins an item, not the powerup.</summary>
	static void WatchAd(int seed = 1)
	{
		UnityEngine.Random.InitState(seed);
		Click("showAds_btn");
		// The wait of 3.1 seconds lets the ad finish and its reward popup appear before the caller
		// asserts.
		HostPlayer.Wait(3.1f);
	}

	/// <summary>The tutorial up to its purchase: continue, close the coins popup (which shows the earth tab), continue, buy.</summary>
	static void TutorialUpToPurchase(string button)
	{
		Click("botoncontinuar_clip");
		// The first continue raises money from 300 to 400 before any purchase.
		Assert.Equal(400f, Save.GetFloatInSlot("money"));
		Click("acceptReward_btn_clip");
		Click("botoncontinuar_clip");
		Assert.NotNull(GameObject.Find("manoTutor"));
		Click(button);
		Click("accept_btn_clip");
	}

	[Fact]
	public void AnAdGivesOneFreeItem()
	{
		OpenShopOnline();
		OpenShop();
		WatchAd();
		// Exactly one of the four items must be owned. Splitting its name at the underscore gives
		// the type and number, which must also be the equipped customization.
		string[] won = new[] { "uniform_3", "hair_3", "weapon_2", "earth_2" }.Where(i => Save.GetIntInSlot("levelowned_" + i) == 1).ToArray();
		Assert.Single(won);
		string[] item = won[0].Split('_');
		Assert.Equal(item[1], Save.GetStringInSlot("customization_" + item[0]));
		Assert.Equal(Texts.Instance.GetText("item_" + won[0] + "_generic_name"), Text("itemWonAds_txt"));
		// An item prize leaves money at 300.
		Assert.Equal("300", Text("money"));
		Click("acceptReward_btn_clip");
		Assert.Null(GameObject.Find("itemWonAds_txt"));
	}

	[Fact]
	public void AnAdThatRollsThePowerupGivesItsFirstPackAndFillsASlot()
	{
		OpenShopOnline();
		OpenShop();
		WatchAd(10);
		// Seed 10 rolls powerup 2, labelled Shield. It sets stock to 3, fills slot 1 with 2 and
		// leaves money unchanged.
		Assert.Equal("Shield", Text("itemWonAds_txt"));
		Assert.Equal(3, Save.GetIntInSlot("levelowned_powerup_2"));
		Assert.Equal(2, Save.GetIntInSlot("powerupSlot_1"));
		Assert.Equal(300f, Save.GetFloatInSlot("money"));
	}

	[Fact]
	public void AnAdAfterBuyingTheItemItRollsGivesTheNextPrize()
	{
		OpenShopOnline();
		OpenShop();
		Click("buttonShop_1_clip");
		Click("accept_btn_clip");
		Assert.Equal(1, Save.GetIntInSlot("levelowned_uniform_3"));
		// With uniform_3 already bought, the same default seed yields hair_3.
		WatchAd();
		Assert.Equal(1, Save.GetIntInSlot("levelowned_hair_3"));
		Assert.Equal(Texts.Instance.GetText("item_hair_3_generic_name"), Text("itemWonAds_txt"));
	}

	[Fact]
	public void AdCoinsMakeAPowerupAffordableAgain()
	{
		OwnAdPrizes();
		Save.SetFloatInSlot("money", 120);
		OpenShopOnline();
		OpenShop();
		Click("button_5_clip");
		// At 120 coins, the 150 powerup is unaffordable. The ad pays 50, giving 170, which turns
		// powerup 2 to init_idle while 250 and 200 stay out of reach.
		Assert.Equal("2 150 notenoughmoney_idle", Items("powerup_bg")[2]);
		WatchAd();
		Assert.Equal(170f, Save.GetFloatInSlot("money"));
		Assert.Equal(new[] { "1 100 Default", "1 250 notenoughmoney_idle", "2 150 init_idle", "3 200 notenoughmoney_idle" }, Items("powerup_bg"));
	}

	[Fact]
	public void AnAdAfterBuyingThePowerupItRollsToTheMaxGivesCoins()
	{
		Save.SetFloatInSlot("money", 1000);
		OpenShopOnline();
		OpenShop();
		Click("button_5_clip");
		// Three packs of powerup 2 at 150 bring its stock to 9 and money to 550. The rolled
		// powerup is then maxed, so the ad pays 50 coins, giving 600.
		for(int i = 0; i < 3; i++)
		{
			Click("buttonShop_3_clip");
			Click("accept_btn_clip");
		}
		Assert.Equal(9, Save.GetIntInSlot("levelowned_powerup_2"));
		WatchAd(10);
		Assert.Equal("50 Crystal Coins!", Text("itemWonAds_txt"));
		Assert.Equal(600f, Save.GetFloatInSlot("money"));
	}

	[Fact]
	public void TheTutorialRunsOnceGivesItsCoinsAndContinueOrEscapeGoBackToMap()
	{
		StandIns("Map");
		Save.SetInt("tutorial_shop", 1);
		OpenShop();
		// The tutorial path gives 300 + 100 = 400, then buys earth_2 at 80. That leaves the 320
		// checked on the second visit.
		TutorialUpToPurchase("buttonShop_1_clip");
		Assert.Equal(1, Save.GetIntInSlot("levelowned_earth_2"));
		Click("botoncontinuar_clip");
		RunUntil(() => GameObject.Find("tutorShop") == null);
		Click("continue_btn");
		RunUntil(() => ActiveScene == "Map");

		// With tutorial_edit also set, the reopened shop shows no tutorShop. Escape held across
		// one engine step returns to Map.
		Save.SetInt("tutorial_edit", 1);
		OpenShop();
		Assert.Null(GameObject.Find("tutorShop"));
		Assert.Equal(320f, Save.GetFloatInSlot("money"));
		Input.PressKey(KeyCode.Escape);
		Engine.Step();
		Input.ReleaseKey(KeyCode.Escape);
		RunUntil(() => ActiveScene == "Map");
	}

	[Fact]
	public void AnAdWithEveryPrizeOwnedGivesTheCoinsAndLeavesTheBuyPopupsColliderAlone()
	{
		OwnAdPrizes();
		OpenShopOnline();
		ShopScrollScreenManager shop = OpenShop();
		WatchAd();
		// Every prize is owned, so the ad pays coins: 300 + 50 = 350.
		Assert.Equal(350f, Save.GetFloatInSlot("money"));
		Assert.Equal("50 Crystal Coins!", Text("itemWonAds_txt"));
		Click("acceptReward_btn_clip");
		// After the reward is accepted, the buy popup's collider is back on and the post-ad
		// popup's collider is off.
		Assert.True(shop.shopPopUp.GetComponent<BoxCollider>().enabled);
		Assert.False(shop.postAdsPopup.GetComponent<BoxCollider>().enabled);
	}

	[Fact]
	public void AdCoinsAfterTheTutorialKeepItsTabShown()
	{
		OwnAdPrizes();
		OpenShopOnline();
		Save.SetInt("tutorial_shop", 1);
		OpenShop();
		// Buying earth 3 at 160 leaves 400 - 160 = 240. Ad coins raise this to 290, and the
		// uniform tab stays shown.
		TutorialUpToPurchase("buttonShop_2_clip");
		WatchAd();
		Assert.Equal(290f, Save.GetFloatInSlot("money"));
		Assert.NotNull(GameObject.Find("uniform_bg"));
	}

	[Fact]
	public void ClickingBesideTheBuyPopupClosesItAndItsPanel()
	{
		ShopScrollScreenManager shop = OpenShop();
		Click("buttonShop_1_clip");
		// A click on panelPopUp closes the buy popup and deactivates the panel.
		Click("panelPopUp");
		Assert.Null(GameObject.Find("accept_btn_clip"));
		Assert.False(shop.panelPopUp.activeSelf);
	}

	[Fact]
	public void PowerupButtonsShowOwnedByTheirPowerupsStock()
	{
		// A stock of 9 shows powerup 2 as owned_idle, while the others stay Default.
		Save.SetIntInSlot("levelowned_powerup_2", 9);
		OpenShop();
		Click("button_5_clip");
		Assert.Equal(new[] { "1 100 Default", "1 250 Default", "2 150 owned_idle", "3 200 Default" }, Items("powerup_bg"));
	}
}
