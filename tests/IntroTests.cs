/*
 * Exercises the intro screen's own dialogs before the game scene is joined. Each test starts the
 * host on a prefs string from TestGame, taps paths under UI/IntroSceneCanvas and reads currencies
 * from Defaults, texts and active flags. Shared settings (purchase completion, ad and more-apps
 * availability, internet reachability) are changed mid-test to steer which branch the intro takes.
 * The pause, quit and back-key tests read prefs and EngineHost flags to show that the intro's
 * actions reach storage or the app.
 */
using System.Collections.Generic;
using LitJson;
using TabTale.Plugins.PSDK;
using UnityEngine;
using Xunit;

/// <summary>The intro screen's own copies (jobs 2-3): gem store, box, audio toggle, more apps, quit and
/// no-internet dialogs, before the game scene is joined.</summary>
public class IntroTests
{
	const string Ui = "UI/IntroSceneCanvas/";
	const string Gems = Ui + "DIALOGS/GemStore/";

	[Fact]
	public void TheIntroStoreSellsPacksAndABoxThenPlayStartsTheGame()
	{
		Host.Start(TestGame.Fresh());
		TestGame.Tap(Ui + "Store");
		// The fourth pack's label is read before any purchase, so it comes from the store data
		// alone.
		Assert.Equal("x800", TestGame.Text(Gems + "Diamonds4/DiamondCount"));
		TestGame.Tap(Gems + "Diamonds1");
		Assert.Equal(0, Defaults.GetDiamondCount());
		// The first Diamonds1 tap completes no purchase and leaves 0 gems; with completion
		// switched on, the same tap adds the 50-gem pack.
		Unibill.Unibiller.TestCompletePurchases = true;
		TestGame.Tap(Gems + "Diamonds1");
		Assert.Equal(50, Defaults.GetDiamondCount());

		Assert.True(TestGame.Active(Gems + "SurprizeBox/PriceRV"));
		// The extra 2 seconds let the box overlay open before its children are checked; the
		// store's packs are hidden meanwhile.
		TestGame.Tap(Gems + "SurprizeBox", 2f);
		Assert.True(TestGame.Active(Ui + "OVERLAY/SurprizeBox/Box1"));
		Assert.False(TestGame.Active(Ui + "OVERLAY/SurprizeBox/Box2"));
		Assert.False(TestGame.Active(Gems + "Diamonds1"));
		TestGame.Tap(Ui + "OVERLAY/SurprizeBox/Button", 7f);
		Assert.False(TestGame.Active(Ui + "OVERLAY/SurprizeBox"));
		Assert.True(TestGame.Active(Gems + "Diamonds1"));
		// Every currency is summed, less the 50 bought gems, so the box's single reward of any
		// kind shows as one number that must be one of the listed amounts.
		int gained = Defaults.GetCoinCount() + Defaults.GetDiamondCount() - 50 + Defaults.GetCurrencyCount(CurrencyTypes.Smiles)
			+ Defaults.GetCurrencyCount(CurrencyTypes.Hats) + Defaults.GetCurrencyCount(CurrencyTypes.Hearts);
		Assert.Contains(gained, new[] { 0, 5, 150, 3 });   // 0: a collection piece
		int gems = Defaults.GetDiamondCount();

		TestGame.Tap(Gems + "Exit");
		Assert.False(TestGame.Active(Gems + "Diamonds1"));
		TestGame.Tap(Ui + "ButtonPlay", 0f);
		Assert.True(Host.RunUntil(Host.AppStarted, 60 * 30));
		// Gems from the box are kept across the switch into the game scene.
		Assert.Equal(gems, Defaults.GetDiamondCount());
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void TheIntroBoxForGemsNeedsTwenty()
	{
		Host.Start(TestGame.Saved(s => TestGame.Set(s, CurrencyTypes.Diamonds, 20)));
		// With no rewarded ad, the box is priced in gems, and opening it spends all 20.
		PsdkStandIn.RewardedAdsAvailable = false;
		TestGame.Tap(Ui + "Store");
		Assert.True(TestGame.Active(Gems + "SurprizeBox/PriceDiamonds"));
		TestGame.Tap(Gems + "SurprizeBox", 2f);
		Assert.Equal(0, Defaults.GetDiamondCount());
		Assert.True(TestGame.Active(Ui + "OVERLAY/SurprizeBox/Box1"));
		TestGame.Tap(Ui + "OVERLAY/SurprizeBox/Button", 7f);
		// The box may return gems, so the count is read back rather than assumed.
		int gems = Defaults.GetDiamondCount();    // 0, or 3 if the box held gems

		// A second box tap with fewer than 20 gems opens nothing and spends nothing.
		TestGame.Tap(Gems + "SurprizeBox");
		Assert.False(TestGame.Active(Ui + "OVERLAY/SurprizeBox"));
		Assert.Equal(gems, Defaults.GetDiamondCount());
	}

	[Fact]
	public void TheAudioToggleSwitchesMusicAndSoundsAndIsSavedOnPause()
	{
		Host.Start(TestGame.Fresh());
		TestGame.Tap(Ui + "Settings");
		// The first tap switches music and sounds off together, and the listener volume follows to
		// 0.
		Assert.False(Defaults.m_StateData.LivesAndConfig.MusicEnabled || Defaults.m_StateData.LivesAndConfig.SoundsEnabled);
		Assert.Equal(0f, AudioListener.volume);
		Assert.True(TestGame.Active(Ui + "Settings/Buttons/MusicOFF"));
		Assert.False(TestGame.Active(Ui + "Settings/Buttons/MusicON"));
		// Pausing writes the state as JSON under the "Data" prefs key, which is parsed here to
		// show the toggle was saved.
		EngineHost.ApplicationPause(true);
		Assert.False(JsonMapper.ToObject<StateData>(PlayerPrefs.GetString("Data")).LivesAndConfig.MusicEnabled);

		TestGame.Tap(Ui + "Settings");
		// A second tap switches both back on and restores volume 1.
		Assert.True(Defaults.m_StateData.LivesAndConfig.MusicEnabled && Defaults.m_StateData.LivesAndConfig.SoundsEnabled);
		Assert.Equal(1f, AudioListener.volume);
		Assert.True(TestGame.Active(Ui + "Settings/Buttons/MusicON"));
	}

	[Fact]
	public void MoreAppsShowsOnceReady()
	{
		string prefs = TestGame.Fresh();
		// Availability is set to false before Host.Start, so the button starts hidden; after it
		// turns true, 1.1 seconds let the intro show it.
		PsdkStandIn.MoreAppsAvailable = false;
		Host.Start(prefs);
		List<string> shown = new List<string>();
		// The handler records each shown location, so the tap can be checked to have shown
		// "moreApps".
		PsdkEventSystem.Instance.onShownEvent += (location, attributes) => shown.Add(location);
		Assert.False(TestGame.Active(Ui + "MoreApps"));

		PsdkStandIn.MoreAppsAvailable = true;
		EngineHost.Seconds(1.1f);
		TestGame.Tap(Ui + "MoreApps");
		Assert.Contains("moreApps", shown);
	}

	[Fact]
	public void BackOpensAndClosesTheQuitDialogWhoseButtonQuits()
	{
		Host.Start(TestGame.Fresh());
		EngineHost.Seconds(1f);    // the session-start ad is up on the first frame and takes the back key
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Seconds(1f);
		Assert.True(TestGame.Active(Ui + "DIALOGS/QuitApp"));
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Seconds(1f);
		Assert.False(TestGame.Active(Ui + "DIALOGS/QuitApp"));
		// Closing the dialog by the back key must not request a quit; only its button does.
		Assert.False(EngineHost.QuitRequested);

		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Seconds(1f);
		TestGame.Tap(Ui + "DIALOGS/QuitApp/ButtonQuitApp");
		Assert.True(EngineHost.QuitRequested);
	}

	[Fact]
	public void OfflineTheStoreOpensNoInternetWhoseButtonOnlyCloses()
	{
		Host.Start(TestGame.Fresh());
		// Reachability is set after the start, so only the Store tap sees the app as offline.
		Application.internetReachability = NetworkReachability.NotReachable;
		TestGame.Tap(Ui + "Store");
		Assert.False(TestGame.Active(Gems + "Diamonds1"));
		Assert.True(TestGame.Active(Ui + "DIALOGS/NoInternetConnection"));
		// This dialog's button shares the quit dialog's name but only closes it, as the final
		// assert shows.
		TestGame.Tap(Ui + "DIALOGS/NoInternetConnection/ButtonQuitApp");
		Assert.False(TestGame.Active(Ui + "DIALOGS/NoInternetConnection"));
		Assert.False(EngineHost.QuitRequested);
	}

	[Fact]
	public void AdsEnabledOnTheIntroShowTheBannerAndAreKept()
	{
		App.m_Instance = null;   // a first start: no App yet
		Host.Start(TestGame.Fresh());
		PSDKWrapper.Instance.SetAdvertisementsEnabled(true);
		Assert.True(PSDKWrapper.AdvertisementsEnabled);
		// The setting is kept in prefs as 1, with -1 as the default when the key is absent.
		Assert.Equal(1, PlayerPrefs.GetInt("AdvertisementsEnabled", -1));
	}
}
