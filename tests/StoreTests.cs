using System;
using System.IO;
using System.Linq;
using LitJson;
using TabTale.Plugins.PSDK;
using UnityEngine;
using Xunit;

/// <summary>Starts for the store, lives, box and between-level tests (the lead may fold this into a shared helper).</summary>
static class ShopGame
{
	/// <summary>Fresh stand-ins and a prefs file holding a saved state: the new player's with the first level's
	/// intro seen, changed by change, saved as the game saves it. Returns the prefs path.</summary>
	public static string Saved(Action<StateData> change)
	{
		string prefs = TestGame.Fresh();
		EngineHost.PlayerPrefsPath = prefs;
		StateData state = JsonMapper.ToObject<StateData>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "StateData.json")));
		state.TutorialNavigationCompleted.Add(5);
		if (change != null)
			change(state);
		PlayerPrefs.SetString("Data", JsonMapper.ToJson(state));
		return prefs;
	}

	/// <summary>A returning player's start onto the map (see Saved), tapping Play.</summary>
	public static void BootOnMap(Action<StateData> change = null)
	{
		Host.Boot(Saved(change));
	}

	public static void Set(StateData state, CurrencyTypes type, int value)
	{
		state.Currencies.First(c => c.key == type.ToString()).value = value;
	}

	/// <summary>Levels 1..last open (Ready), as finishing the level before each would leave them.</summary>
	public static void Unlock(StateData state, int last)
	{
		for (int i = 1; i <= last; i++)
			state.Levels.Add(new LevelsStateData { id = i, status = (int)MatchStatus.Ready, currenciesEarned = new Currency("Gold", 0) });
	}

	/// <summary>Taps level n on the map and runs until it plays.</summary>
	public static void PlayLevel(int n)
	{
		Assert.True(EngineHost.Tap("GUIMap/MAP/Content/Level" + n));
		Assert.True(Host.RunUntil(() => App.m_Instance.m_LoadedLevel && App.m_Instance.Get<Levels>().IsPlaying(), 30 * 30));
		Assert.Equal(n, App.m_Instance.Get<LevelGeneration>().GetLevelIndex());
	}

	/// <summary>What the finish trigger does once the runner has stopped (no physics brings the runner there).</summary>
	public static void Finish()
	{
		App.m_Instance.Get<DialogFinish>().ShowDialog(true);
		App.m_Instance.Get<LevelGeneration>().Reset();
	}

	/// <summary>Taps path (asserting something answered) and runs frames for s seconds.</summary>
	public static void Tap(string path, float s = 1f)
	{
		Assert.True(EngineHost.Tap(path), "nothing to tap at " + path);
		EngineHost.Seconds(s);
	}
}

/// <summary>Gem store (job 11) and gold store (job 12) from the HUD of the map.</summary>
public class StoreTests
{
	const string Gems = "GUI/DIALOGS/GemStore/";
	const string Gold = "GUI/DIALOGS/GoldStore/";

	[Fact]
	public void GemPacksAreBilledUnpaidUntilATestPaysThenAddTheirGems()
	{
		ShopGame.BootOnMap();
		ShopGame.Tap("GUI/HUD/Diamonds");
		Assert.True(TestGame.Active(Gems + "Diamonds2"));
		Assert.Equal("x120", EngineHost.FindNoCreate(Gems + "Diamonds2/DiamondCount").GetComponent<UnityEngine.UI.Text>().text);

		ShopGame.Tap(Gems + "Diamonds2");
		ShopGame.Tap(Gems + "Diamonds4");
		Assert.Equal(0, Defaults.GetDiamondCount());
		Assert.Equal(0, PlayerPrefs.GetInt("sumOfPurchases", 0));

		Unibill.Unibiller.TestCompletePurchases = true;
		ShopGame.Tap(Gems + "Diamonds3");
		Assert.Equal(350, Defaults.GetDiamondCount());
		Assert.Equal("350", EngineHost.FindNoCreate("GUI/HUD/Diamonds/Text").GetComponent<UnityEngine.UI.Text>().text);
		Assert.Equal(1, PlayerPrefs.GetInt("sumOfPurchases", 0));
		Assert.True(TestGame.Active(Gems + "Diamonds3"));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void RemoveAdsTakesEffectOnlyWhenPaid()
	{
		ShopGame.BootOnMap();
		ShopGame.Tap("GUI/HUD/Diamonds");
		ShopGame.Tap(Gems + "RemoveAds");
		Assert.True(PSDKWrapper.AdvertisementsEnabled);
		Assert.True(TestGame.Active(Gems + "RemoveAds"));

		Unibill.Unibiller.TestCompletePurchases = true;
		ShopGame.Tap(Gems + "RemoveAds");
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
		ShopGame.BootOnMap(s => ShopGame.Set(s, CurrencyTypes.Diamonds, gems));
		PsdkStandIn.RewardedAdsAvailable = video;
		ShopGame.Tap("GUI/HUD/Diamonds");
		Assert.Equal(video, TestGame.Active(Gems + "SurprizeBox/PriceRV"));
		ShopGame.Tap(Gems + "SurprizeBox");
		Assert.True(TestGame.Active("GUI/OVERLAY/SurprizeBox/Box1"));
		Assert.False(TestGame.Active("GUI/OVERLAY/SurprizeBox/Box2"));
		Assert.False(TestGame.Active(Gems + "Diamonds1"));
		Assert.Equal(gemsLeft, Defaults.GetDiamondCount());

		ShopGame.Tap("GUI/OVERLAY/SurprizeBox/Box1/Button", 6f);
		Assert.False(TestGame.Active("GUI/OVERLAY/SurprizeBox"));
		Assert.True(TestGame.Active(Gems + "Diamonds1"));
		Assert.Equal(1f, Time.timeScale);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void SurpriseBoxShortOfGemsGivesNothing()
	{
		ShopGame.BootOnMap(s => ShopGame.Set(s, CurrencyTypes.Diamonds, 19));
		PsdkStandIn.RewardedAdsAvailable = false;
		ShopGame.Tap("GUI/HUD/Diamonds");
		ShopGame.Tap(Gems + "SurprizeBox");
		Assert.Equal(19, Defaults.GetDiamondCount());
		Assert.False(TestGame.Active("GUI/OVERLAY/SurprizeBox"));
		Assert.True(TestGame.Active(Gems + "SurprizeBox"));
	}

	[Fact]
	public void OfflineTheStoreOpensNoInternetInstead()
	{
		ShopGame.BootOnMap();
		Application.internetReachability = NetworkReachability.NotReachable;
		ShopGame.Tap("GUI/HUD/Diamonds");
		Assert.False(TestGame.Active(Gems + "Diamonds1"));
		Assert.True(TestGame.Active("GUI/DIALOGS/NoInternetConnection"));
	}

	[Fact]
	public void GoldStoreSellsCoinsForGems()
	{
		ShopGame.BootOnMap(s => ShopGame.Set(s, CurrencyTypes.Diamonds, 12));
		ShopGame.Tap("GUI/HUD/Coins");
		Assert.Equal("1200", EngineHost.FindNoCreate(Gold + "Gold1/GoldCount").GetComponent<UnityEngine.UI.Text>().text);
		ShopGame.Tap(Gold + "Gold1");
		Assert.Equal(2, Defaults.GetDiamondCount());
		Assert.Equal(1200, Defaults.GetCoinCount());
		Assert.Equal(1, PlayerPrefs.GetInt("sumOfCoinsPurchases", 0));
		Assert.True(TestGame.Active(Gold + "Gold1"));
	}

	[Fact]
	public void GoldStoreShortOfGemsOpensTheGemStoreAndComesBack()
	{
		ShopGame.BootOnMap(s => ShopGame.Set(s, CurrencyTypes.Diamonds, 4));
		ShopGame.Tap("GUI/HUD/Coins");
		ShopGame.Tap(Gold + "Gold0");
		Assert.Equal(4, Defaults.GetDiamondCount());
		Assert.Equal(0, Defaults.GetCoinCount());
		Assert.True(TestGame.Active(Gems + "Diamonds1"));

		ShopGame.Tap(Gems + "Exit");
		Assert.False(TestGame.Active(Gems + "Diamonds1"));
		Assert.True(TestGame.Active(Gold + "Gold0"));
	}
}
