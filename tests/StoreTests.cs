using TabTale.Plugins.PSDK;
using UnityEngine;
using Xunit;

/// <summary>Gem store (job 11) and gold store (job 12) from the HUD of the map.</summary>
public class StoreTests
{
	const string Gems = "GUI/DIALOGS/GemStore/";
	const string Gold = "GUI/DIALOGS/GoldStore/";

	[Fact]
	public void GemPacksAreBilledUnpaidUntilATestPaysThenAddTheirGems()
	{
		TestGame.BootOnMap();
		TestGame.Tap("GUI/HUD/Diamonds");
		Assert.True(TestGame.Active(Gems + "Diamonds2"));
		Assert.Equal("x120", TestGame.Text(Gems + "Diamonds2/DiamondCount"));

		// These two taps before the purchase flag is set leave both the diamonds and the purchase
		// counter at 0.
		TestGame.Tap(Gems + "Diamonds2");
		TestGame.Tap(Gems + "Diamonds4");
		Assert.Equal(0, Defaults.GetDiamondCount());
		Assert.Equal(0, PlayerPrefs.GetInt("sumOfPurchases", 0));

		Unibill.Unibiller.TestCompletePurchases = true;
		TestGame.Tap(Gems + "Diamonds3");
		// Once paid, Diamonds3 adds 350 and counts one purchase; its row stays for buying again.
		Assert.Equal(350, Defaults.GetDiamondCount());
		Assert.Equal("350", TestGame.Text("GUI/HUD/Diamonds/Text"));
		Assert.Equal(1, PlayerPrefs.GetInt("sumOfPurchases", 0));
		Assert.True(TestGame.Active(Gems + "Diamonds3"));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void RemoveAdsTakesEffectOnlyWhenPaid()
	{
		TestGame.BootOnMap();
		TestGame.Tap("GUI/HUD/Diamonds");
		// Unpaid, RemoveAds leaves ads enabled and its button shown.
		TestGame.Tap(Gems + "RemoveAds");
		Assert.True(PSDKWrapper.AdvertisementsEnabled);
		Assert.True(TestGame.Active(Gems + "RemoveAds"));

		Unibill.Unibiller.TestCompletePurchases = true;
		TestGame.Tap(Gems + "RemoveAds");
		// Paid, RemoveAds disables ads, stores 0 under AdvertisementsEnabled, hides its button and
		// gives no gems.
		Assert.False(PSDKWrapper.AdvertisementsEnabled);
		Assert.Equal(0, PlayerPrefs.GetInt("AdvertisementsEnabled", 1));
		Assert.False(TestGame.Active(Gems + "RemoveAds"));
		Assert.Equal(0, Defaults.GetDiamondCount());
	}

	[Theory]
	[InlineData(true, 0, 0)]     // a rewarded video pays
	[InlineData(false, 25, 5)]   // no video: 20 gems
	public void SurpriseBoxOpensTheBoxDialogThenTheStoreAgain(bool video, int gems, int gemsLeft)
	{
		// With a video, 0 gems stay 0; without one, the box takes 20 of the 25 gems.
		TestGame.BootOnMap(s => TestGame.Set(s, CurrencyTypes.Diamonds, gems));
		PsdkStandIn.RewardedAdsAvailable = video;
		TestGame.Tap("GUI/HUD/Diamonds");
		Assert.Equal(video, TestGame.Active(Gems + "SurprizeBox/PriceRV"));
		TestGame.Tap(Gems + "SurprizeBox");
		Assert.True(TestGame.Active("GUI/OVERLAY/SurprizeBox/Box1"));
		Assert.False(TestGame.Active("GUI/OVERLAY/SurprizeBox/Box2"));
		Assert.False(TestGame.Active(Gems + "Diamonds1"));
		Assert.Equal(gemsLeft, Defaults.GetDiamondCount());

		// The six-second wait lets the box open and close; the store rows come back and the time
		// scale is 1 again.
		TestGame.Tap("GUI/OVERLAY/SurprizeBox/Box1/Button", 6f);
		Assert.False(TestGame.Active("GUI/OVERLAY/SurprizeBox"));
		Assert.True(TestGame.Active(Gems + "Diamonds1"));
		Assert.Equal(1f, Time.timeScale);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void SurpriseBoxShortOfGemsGivesNothing()
	{
		// 19 gems is one short of the box's 20.
		TestGame.BootOnMap(s => TestGame.Set(s, CurrencyTypes.Diamonds, 19));
		PsdkStandIn.RewardedAdsAvailable = false;
		TestGame.Tap("GUI/HUD/Diamonds");
		TestGame.Tap(Gems + "SurprizeBox");
		Assert.Equal(19, Defaults.GetDiamondCount());
		Assert.False(TestGame.Active("GUI/OVERLAY/SurprizeBox"));
		Assert.True(TestGame.Active(Gems + "SurprizeBox"));
	}

	[Fact]
	public void GoldStoreSellsCoinsForGems()
	{
		TestGame.BootOnMap(s => TestGame.Set(s, CurrencyTypes.Diamonds, 12));
		TestGame.Tap("GUI/HUD/Coins");
		Assert.Equal("1200", TestGame.Text(Gold + "Gold1/GoldCount"));
		TestGame.Tap(Gold + "Gold1");
		// 12 gems less the 2 left means 1200 coins cost 10 gems.
		Assert.Equal(2, Defaults.GetDiamondCount());
		Assert.Equal(1200, Defaults.GetCoinCount());
		Assert.Equal(1, PlayerPrefs.GetInt("sumOfCoinsPurchases", 0));
		Assert.True(TestGame.Active(Gold + "Gold1"));
	}

	[Fact]
	public void GoldStoreShortOfGemsOpensTheGemStoreAndComesBack()
	{
		TestGame.BootOnMap(s => TestGame.Set(s, CurrencyTypes.Diamonds, 4));
		TestGame.Tap("GUI/HUD/Coins");
		TestGame.Tap(Gold + "Gold0");
		// 4 gems can't pay, so nothing changes and the gem store opens over the gold store; its
		// Exit returns there.
		Assert.Equal(4, Defaults.GetDiamondCount());
		Assert.Equal(0, Defaults.GetCoinCount());
		Assert.True(TestGame.Active(Gems + "Diamonds1"));

		TestGame.Tap(Gems + "Exit");
		Assert.False(TestGame.Active(Gems + "Diamonds1"));
		Assert.True(TestGame.Active(Gold + "Gold0"));
	}
}
