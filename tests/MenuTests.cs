/*
 * Drives the map's side dialogs through TestGame. Each test boots onto the map from a built saved
 * state, usually past level 0 with chosen currencies, then taps paths in the GUI hierarchy. It
 * then checks the shown text, the active objects and the live Defaults.m_StateData. Item,
 * Currency, CharacterInUse, Saved and TaskOf read that state back. Tests that keep the prefs path
 * call TestGame.Restart to check that a purchase, a selection or a toggle survives a quit and a
 * new boot. Most tests also assert that EngineHost.Exceptions stayed empty.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The side dialogs of the map: characters (job 7), power-ups (8), collections (9), daily tasks (10),
/// settings (14) and the badges (17).</summary>
public class MenuTests
{
	/// <summary>
	/// Path prefixes for each dialog's scroll content and for the HUD's navigation bar; tests
	/// append a row name, as in Chars + "Character1/Buy/CoinCount".
	/// </summary>
	const string Chars = "GUI/DIALOGS/Character/ScrollRect/Content/";
	const string Powers = "GUI/DIALOGS/PowerUp/ScrollRect/PowerUps/";
	const string Colls = "GUI/DIALOGS/Collection/ScrollRect/Collections/";
	const string Tasks = "GUI/DIALOGS/DailyTasks/ScrollRect/Tasks/";
	const string Nav = "GUI/HUD/Navigation/";

	/// <summary>
	/// First throws if no item has the id, so a misspelled id fails the test instead of yielding
	/// null.
	/// </summary>
	static ItemStateItems Item(string id) { return Defaults.m_StateData.Items.First(x => x.itemConfigId == id); }

	/// <summary>
	/// Looks a currency up by its key string, such as "Gold", "Diamonds" or "Smiles".
	/// </summary>
	static int Currency(string key) { return TestGame.Get<Defaults>().GetCurrencyCount(key); }

	/// <summary>
	/// Single throws unless exactly one item is in use, so every call also checks that a purchase
	/// or selection cleared the previous character's flag.
	/// </summary>
	static string CharacterInUse() { return Defaults.m_StateData.Items.Single(x => x.inUse).itemConfigId; }

	[Fact]
	public void CharactersSelectAndBuyWithTokensOrGems()
	{
		// The prefs path is kept for the Restart at the end, which checks what the purchases and
		// the selection left saved.
		string prefs = TestGame.BootOnMap(s =>
		{
			TestGame.PastLevel0(s);
			TestGame.Set(s, CurrencyTypes.Diamonds, 80);
			TestGame.Set(s, CurrencyTypes.Smiles, 30);
		});
		TestGame.Tap(Nav + "Character");
		Assert.True(TestGame.Active("GUI/DIALOGS/Character"));
		// The first row's 30 tokens cover its price; the second row shows 0 of 40 in red, so only
		// its gem price of 75 can pay.
		Assert.Equal("30 / 30", TestGame.Text(Chars + "Character1/Buy/CoinCount"));
		Assert.Equal("<color=red>0</color> / 40", TestGame.Text(Chars + "Character2/Buy/CoinCount"));
		Assert.Equal("75", TestGame.Text(Chars + "Character2/Buy/BuyPrice"));

		// Cat: the tokens pay, though the gems would too.
		TestGame.Tap(Chars + "Character1/Buy/BuyButton");
		Assert.Equal(1, Item("Character_Cat").quantity);
		Assert.Equal("Character_Cat", CharacterInUse());
		Assert.Equal(0, Currency("Smiles"));
		// The tokens went 30 to 0 while the 80 diamonds stayed untouched, so tokens are spent
		// first when both could pay.
		Assert.Equal(80, Currency("Diamonds"));
		Assert.True(TestGame.Active("GUIMap/MAP/Content/Pin/Parent/Character_Cat"));
		Assert.False(TestGame.Active("GUIMap/MAP/Content/Pin/Parent/Character_Alice"));
		Assert.True(TestGame.Active(Chars + "Character0/Select"));

		// Mad Hatter: no hats, so gems.
		TestGame.Tap(Chars + "Character2/Buy/BuyButton");
		Assert.Equal("Character_MadHatter", CharacterInUse());
		// 80 diamonds less the price of 75 leaves 5.
		Assert.Equal(5, Currency("Diamonds"));

		// Queen: short of both, the gem store opens; closing it comes back here.
		TestGame.Tap(Chars + "Character3/Buy/BuyButton");
		// The Queen is neither bought nor selected, and the gem store replaces the character
		// dialog instead of opening over it.
		Assert.Equal(0, Item("Character_Queen").quantity);
		Assert.True(TestGame.Get<DialogGemStore>().IsOpened());
		Assert.False(TestGame.Active("GUI/DIALOGS/Character"));
		TestGame.Tap("GUI/DIALOGS/GemStore/Exit");
		Assert.False(TestGame.Get<DialogGemStore>().IsOpened());
		Assert.True(TestGame.Active("GUI/DIALOGS/Character"));

		// Alice, owned from the start, is selected without paying; the checkmark and the map pin
		// follow her.
		TestGame.Tap(Chars + "Character0/Select");
		Assert.True(TestGame.Active(Chars + "Character0/Checkmark"));
		Assert.True(TestGame.Active("GUIMap/MAP/Content/Pin/Parent/Character_Alice"));
		// After the restart, Alice is still the one in use, the Mad Hatter is still owned and the
		// dialog reports her as current.
		TestGame.Restart(prefs);
		Assert.Empty(EngineHost.Exceptions);
		Assert.Equal("Character_Alice", CharacterInUse());
		Assert.Equal(1, Item("Character_MadHatter").quantity);
		Assert.Equal("Character_Alice", TestGame.Get<DialogCharacterSelection>().GetCurrentCharacterID());
	}

	[Fact]
	public void PowerUpsRiseWithGoldOrGemsAndShortOpensTheStore()
	{
		// Starts with 800 gold and 10 diamonds; each power-up level below is read for Alice.
		TestGame.BootOnMap(s =>
		{
			TestGame.PastLevel0(s);
			TestGame.Set(s, CurrencyTypes.Gold, 800);
			TestGame.Set(s, CurrencyTypes.Diamonds, 10);
		});
		TestGame.Tap(Nav + "PowerUp");
		// Level 0 of the magnet lasts 6 seconds.
		Assert.Equal(6f, TestGame.Get<Defaults>().GetCurrentLevelDuration("Character_Alice", PowerUps.Magnet));
		TestGame.Tap(Powers + "PowerMagnet/BuyGold");
		TestGame.Tap(Powers + "PowerMagnet/BuyGold");
		// Two gold upgrades take the magnet to level 2 and its duration to 8 seconds; 800 gold
		// less the 50 left means the two levels cost 750 together.
		Assert.Equal(2, Defaults.GetCurrentPowerUpLevel("Character_Alice", PowerUps.Magnet));
		Assert.Equal(8f, TestGame.Get<Defaults>().GetCurrentLevelDuration("Character_Alice", PowerUps.Magnet));
		Assert.Equal(50, Currency("Gold"));
		// The labels now show the next level's prices, 1000 gold or 20 gems.
		Assert.Equal("1000", TestGame.Text(Powers + "PowerMagnet/BuyGold/Text"));
		Assert.Equal("20", TestGame.Text(Powers + "PowerMagnet/BuyDiamonds/Text"));

		// 50 gold can't pay Fly, so its level stays 0 and the gold store opens; its Exit returns
		// to the still-open power-up dialog.
		TestGame.Tap(Powers + "PowerFly/BuyGold");
		Assert.Equal(0, Defaults.GetCurrentPowerUpLevel("Character_Alice", PowerUps.Fly));
		Assert.True(TestGame.Get<DialogGoldStore>().IsOpened());
		TestGame.Tap("GUI/DIALOGS/GoldStore/Exit");
		Assert.True(TestGame.Get<DialogPowerUp>().IsOpened());

		TestGame.Tap(Powers + "PowerFly/BuyDiamonds");
		TestGame.Tap(Powers + "PowerSize/BuyDiamonds");
		// Fly and Size each reach level 1 by gems, and together they use up all 10 diamonds.
		Assert.Equal(1, Defaults.GetCurrentPowerUpLevel("Character_Alice", PowerUps.Fly));
		Assert.Equal(1, Defaults.GetCurrentPowerUpLevel("Character_Alice", PowerUps.Size));
		Assert.Equal(0, Currency("Diamonds"));
		// A second gem upgrade of Size with no diamonds leaves it at level 1 and opens the gem
		// store.
		TestGame.Tap(Powers + "PowerSize/BuyDiamonds");
		Assert.Equal(1, Defaults.GetCurrentPowerUpLevel("Character_Alice", PowerUps.Size));
		Assert.True(TestGame.Get<DialogGemStore>().IsOpened());
		TestGame.Tap("GUI/DIALOGS/GemStore/Exit");
		Assert.True(TestGame.Get<DialogPowerUp>().IsOpened());
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void PowerUpStopsAtTheMaximumLevel()
	{
		// Frenzy is saved at level 3 so that a single purchase reaches the top level; there are
		// 5000 gold to spend.
		TestGame.BootOnMap(s =>
		{
			TestGame.PastLevel0(s);
			s.PowerUpState.Levels.First(x => x.id == "Character_Alice").CharLevels[(int)PowerUps.Frenzy] = 3;
			TestGame.Set(s, CurrencyTypes.Gold, 5000);
		});
		TestGame.Tap(Nav + "PowerUp");
		TestGame.Tap(Powers + "PowerFrenzy/BuyGold");
		Assert.Equal(4, Defaults.GetCurrentPowerUpLevel("Character_Alice", PowerUps.Frenzy));
		// 5000 less 3000 left means the last level cost 2000.
		Assert.Equal(3000, Currency("Gold"));
		Assert.True(TestGame.Active(Powers + "PowerFrenzy/MaxLevel"));
		// EngineHost.Tap is called directly because TestGame.Tap would assert that something
		// answered; here false shows both buy buttons ignore the tap at the top level, and level
		// and gold stay as they were.
		Assert.False(EngineHost.Tap(Powers + "PowerFrenzy/BuyGold"));
		Assert.False(EngineHost.Tap(Powers + "PowerFrenzy/BuyDiamonds"));
		Assert.Equal(4, Defaults.GetCurrentPowerUpLevel("Character_Alice", PowerUps.Frenzy));
		Assert.Equal(3000, Currency("Gold"));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void CollectionsBuyMissingPiecesAndSellTheFullSet()
	{
		// Starts with 1300 gold.
		TestGame.BootOnMap(s => { TestGame.PastLevel0(s); TestGame.Set(s, CurrencyTypes.Gold, 1300); });
		TestGame.Tap(Nav + "Collection");
		// The set's sell slot stays hidden until all four pieces are owned.
		Assert.False(TestGame.Active(Colls + "Collection0/MainSlot"));
		// Slot 0 is tapped twice. The first piece's count of 1 afterwards, and gold falling from
		// 1300 to 300, show that the tap on an owned piece buys nothing; the four pieces cost 1000
		// together.
		foreach (int j in new[] { 0, 1, 2, 0, 3 })
			TestGame.Tap(Colls + "Collection0/Slot" + j);
		Assert.Equal(300, Currency("Gold"));
		Assert.Equal(1, Item("Collection_0_Item_0").quantity);
		Assert.True(TestGame.Active(Colls + "Collection0/Slot3/Activated"));
		Assert.True(TestGame.Active(Colls + "Collection0/MainSlot"));

		// Selling the full set raises diamonds to 5, empties every piece and hides the slot again,
		// which then no longer answers taps.
		TestGame.Tap(Colls + "Collection0/MainSlot");
		Assert.Equal(5, Currency("Diamonds"));
		Assert.All(Enumerable.Range(0, 4), j => Assert.Equal(0, Item("Collection_0_Item_" + j).quantity));
		Assert.False(TestGame.Active(Colls + "Collection0/MainSlot"));
		Assert.False(EngineHost.Tap(Colls + "Collection0/MainSlot"));
		Assert.Equal(5, Currency("Diamonds"));

		// The 300 gold left pays the first piece of collection 1 and reaches 0, so the second
		// piece can't be paid: its count stays 0 and the gold store opens.
		TestGame.Tap(Colls + "Collection1/Slot0");
		TestGame.Tap(Colls + "Collection1/Slot1");
		Assert.Equal(0, Currency("Gold"));
		Assert.Equal(0, Item("Collection_1_Item_1").quantity);
		Assert.True(TestGame.Get<DialogGoldStore>().IsOpened());
		TestGame.Tap("GUI/DIALOGS/GoldStore/Exit");
		Assert.True(TestGame.Get<DialogCollections>().IsOpened());
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void SellingASetWithSparesKeepsTheSpares()
	{
		// Collection 4 is saved with three of piece 2 and one of each other piece.
		TestGame.BootOnMap(s =>
		{
			TestGame.PastLevel0(s);
			for (int j = 0; j < 4; j++)
				s.Items.First(x => x.itemConfigId == "Collection_4_Item_" + j).quantity = j == 2 ? 3 : 1;
		});
		TestGame.Tap(Nav + "Collection");
		Assert.Equal("3", TestGame.Text(Colls + "Collection4/Slot2/Count"));
		// Selling takes one of each piece, [1, 1, 3, 1] to [0, 0, 2, 0], for 10 diamonds. The
		// spare keeps slot 2 activated, slot 0 shows its price again, and the sell slot hides
		// because the set is incomplete.
		TestGame.Tap(Colls + "Collection4/MainSlot");
		Assert.Equal(10, Currency("Diamonds"));
		Assert.Equal(new[] { 0, 0, 2, 0 }, Enumerable.Range(0, 4).Select(j => Item("Collection_4_Item_" + j).quantity));
		Assert.True(TestGame.Active(Colls + "Collection4/Slot2/Activated"));
		Assert.True(TestGame.Active(Colls + "Collection4/Slot0/Price"));
		Assert.False(TestGame.Active(Colls + "Collection4/MainSlot"));
	}

	/// <summary>
	/// The values of daily task slot i. The asserts read index 0 as the action, 1 as the progress
	/// and 2 as the state. Tests write into this list before a Restart and read the value back
	/// after it.
	/// </summary>
	static List<int> Saved(int i) { return TestGame.Get<Defaults>().GetDailyTasksValues(i); }

	/// <summary>
	/// First throws when none of the four slots holds action a, so the test fails if that task was
	/// not rolled.
	/// </summary>
	static int TaskOf(TaskAction a) { return Enumerable.Range(0, 4).First(i => Saved(i)[0] == (int)a); }

	[Fact]
	public void CoinsCompleteATaskAndClaimPaysOnce()
	{
		string prefs = TestGame.BootOnMap(TestGame.PastLevel0);
		int t = TaskOf(TaskAction.CollectCoins);
		// Progress 299 is one coin short of the 300 the task names.
		Saved(t)[1] = 299;
		TestGame.Restart(prefs);
		Story.Play(1);
		GameObject player = TestGame.Get<Prefabs>().GetMainPlayer();
		// A coin made outside the track is entered by the main player's collider, as a trigger
		// would report it.
		GameObject coin = new GameObject("Coin");
		coin.AddComponent<CollectableCoin>();
		EngineHost.Send(coin, "OnTriggerEnter", player.GetComponent<CapsuleCollider>());
		EngineHost.Frames(Host.ReactFrames);
		Assert.Equal(1, TestGame.Get<HUD>().GetCollectedCoinCount());
		// The HUD counts the coin, but the task is still pending while the level runs.
		Assert.Equal((int)TaskCurrentState.PendingState, Saved(t)[2]);

		App.m_Instance.LoadMenu();  // the pause and fail dialogs' Menu
		EngineHost.Seconds(1);
		// Only after the return to the menu does the progress read 300 and the task become
		// claimable.
		Assert.Equal(new[] { (int)TaskAction.CollectCoins, 300, (int)TaskCurrentState.ClaimState }, Saved(t).Take(3));
		Assert.True(TestGame.Active("GUI/HUD/Navigation/DailyTasks/Notification"));
		TestGame.Tap("GUI/HUD/Navigation/DailyTasks");
		// Opening the tasks dialog hides the navigation badge.
		Assert.False(TestGame.Active("GUI/HUD/Navigation/DailyTasks/Notification"));
		Assert.Equal("Collect 300 coins", TestGame.Text(Tasks + "Task" + t + "/TaskName"));
		TestGame.Tap(Tasks + "Task" + t + "/Claim");
		// Claiming pays the diamonds, marks the task done, and the Claim button no longer answers.
		Assert.Equal(3, Currency("Diamonds"));
		Assert.True(TestGame.Active(Tasks + "Task" + t + "/Done"));
		Assert.False(EngineHost.Tap(Tasks + "Task" + t + "/Claim"));

		// After the restart, the 3 diamonds and the rewarded state show that the reward was paid
		// once and kept.
		TestGame.Restart(prefs);
		Assert.Equal(3, Currency("Diamonds"));
		Assert.Equal((int)TaskCurrentState.RewardedState, Saved(t)[2]);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void TasksAreKeptThroughTheDayAndRolledAgainOnANewOne()
	{
		string prefs = TestGame.BootOnMap(TestGame.PastLevel0);
		// Slot 0's progress is set to 2 and then read back after a same-day restart, which shows
		// the day's tasks are kept.
		Saved(0)[1] = 2;
		TestGame.Restart(prefs);
		List<int>[] day1 = Enumerable.Range(0, 4).Select(Saved).ToArray();
		Assert.Equal(2, day1[0][1]);
		Assert.Equal(4, day1.Select(v => v[0]).Distinct().Count());

		// LastPlayed is written in the "yyyy MM dd HH mm ss" format and moved back one day, so the
		// next boot rolls a new day.
		Defaults.m_StateData.DailyTask.LastPlayed = System.DateTime.Now.AddDays(-1).ToString("yyyy MM dd HH mm ss");
		TestGame.Restart(prefs);
		Assert.Equal(System.DateTime.Now.Date, TestGame.Get<Defaults>().GetRecievedDailyQuestTime().Date);
		List<int>[] day2 = Enumerable.Range(0, 4).Select(Saved).ToArray();
		Assert.Equal(4, day2.Select(v => v[0]).Distinct().Count());
		// Each new task starts with progress 0 and the pending state, and none of them uses the
		// endless levels.
		Assert.All(day2, v => Assert.Equal(new[] { 0, (int)TaskCurrentState.PendingState }, v.Skip(1).Take(2)));
		Assert.DoesNotContain(day2, v => v[0] == (int)TaskAction.PlayEndlessLevel || v[0] == (int)TaskAction.TravelInEndlessLevel);
	}

	[Fact]
	public void SettingsToggleSoundAndMusicAndKeepThem()
	{
		string prefs = TestGame.BootOnMap(TestGame.PastLevel0);
		// The first AudioSource on Sounds is taken as the music player.
		AudioSource music = TestGame.Get<Sounds>().GetComponents<AudioSource>()[0];
		Assert.True(music.isPlaying);
		Assert.False(TestGame.Active("GUI/HUD/Settings/Buttons"));
		TestGame.Tap("GUI/HUD/Settings");
		Assert.True(TestGame.Active("GUI/HUD/Settings/Buttons/SoundsON"));
		// Each toggle swaps its ON button for an OFF one; turning music off stops the music
		// source.
		TestGame.Tap("GUI/HUD/Settings/Buttons/SoundsON");
		TestGame.Tap("GUI/HUD/Settings/Buttons/MusicON");
		Assert.True(TestGame.Active("GUI/HUD/Settings/Buttons/SoundsOFF"));
		Assert.False(TestGame.Active("GUI/HUD/Settings/Buttons/MusicON"));
		Assert.False(music.isPlaying);
		TestGame.Tap("GUI/HUD/Settings");
		Assert.False(TestGame.Active("GUI/HUD/Settings/Buttons"));

		// After the restart, both flags read false in the saved config, and the music source is
		// read again and stays silent.
		TestGame.Restart(prefs);
		Assert.False(Defaults.m_StateData.LivesAndConfig.SoundsEnabled);
		Assert.False(Defaults.m_StateData.LivesAndConfig.MusicEnabled);
		music = TestGame.Get<Sounds>().GetComponents<AudioSource>()[0];
		Assert.False(music.isPlaying);
		TestGame.Tap("GUI/HUD/Settings");
		// MusicOFF turns the music back on and stores the flag as enabled.
		TestGame.Tap("GUI/HUD/Settings/Buttons/MusicOFF");
		Assert.True(music.isPlaying);
		Assert.True(Defaults.m_StateData.LivesAndConfig.MusicEnabled);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void BadgesShowWhatIsAffordableOrReadyAndHideOnOpening()
	{
		// With 300 gold and 40 hats, the Character and PowerUp navigation badges show, while
		// Collection and DailyTasks stay hidden.
		TestGame.BootOnMap(s =>
		{
			TestGame.PastLevel0(s);
			TestGame.Set(s, CurrencyTypes.Gold, 300);
			TestGame.Set(s, CurrencyTypes.Hats, 40);
		});
		Assert.True(TestGame.Active(Nav + "Character/Notification"));
		Assert.True(TestGame.Active(Nav + "PowerUp/Notification"));
		Assert.False(TestGame.Active(Nav + "Collection/Notification"));
		Assert.False(TestGame.Active(Nav + "DailyTasks/Notification"));

		TestGame.Tap(Nav + "PowerUp");
		// Inside the power-up dialog, its own tab's badge is hidden and the Character tab's badge
		// shows.
		Assert.False(TestGame.Active("GUI/DIALOGS/PowerUp/PowerUp/Notification"));
		Assert.True(TestGame.Active("GUI/DIALOGS/PowerUp/Character/Notification"));
		TestGame.Tap("GUI/DIALOGS/PowerUp/ScrollRect/PowerUps/PowerSize/BuyGold");
		Assert.False(TestGame.Active("GUI/DIALOGS/PowerUp/PowerUp/Notification"));

		// Opening the characters from the power-up dialog's tab and leaving it clears both
		// navigation badges.
		TestGame.Tap("GUI/DIALOGS/PowerUp/Character");
		Assert.True(TestGame.Get<DialogCharacterSelection>().IsOpened());
		Assert.False(TestGame.Active("GUI/DIALOGS/Character/Character/Notification"));
		TestGame.Tap("GUI/DIALOGS/Character/Exit");
		Assert.False(TestGame.Active(Nav + "Character/Notification"));
		Assert.False(TestGame.Active(Nav + "PowerUp/Notification"));

		// Gaining all four pieces of collection 1 brings back both the Collection and the
		// Character badges.
		for (int j = 0; j < 4; j++)
			TestGame.Get<DialogCollections>().CollectItem(1, j);  // as the surprise boxes do
		Assert.True(TestGame.Active(Nav + "Collection/Notification"));
		Assert.True(TestGame.Active(Nav + "Character/Notification"));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void PiecesBoughtInTheSuggesterCompleteItsPotionAgain()
	{
		// Collection 0 is saved full and every one of Alice's first four power-ups is at 4, with
		// 1000 gold to rebuy the pieces.
		TestGame.BootOnMap(s =>
		{
			TestGame.PastLevel0(s);
			PlayerPrefs.SetInt("TutorialStateInLvlId", 1);
			TestGame.Set(s, CurrencyTypes.Gold, 1000);
			for (int k = 0; k < 4; k++)
				s.PowerUpState.Levels.First(x => x.id == "Character_Alice").CharLevels[k] = 4;  // no upgrade to offer first
			for (int j = 0; j < 4; j++)
				s.Items.First(x => x.itemConfigId == "Collection_0_Item_" + j).quantity = 1;
		});
		const string Offer = "GUI/DIALOGS/SuggesterToBuy/Collections/Collection0/";
		TestGame.Get<DialogSuggesterToBuy>().ShowDialog(true);  // the overlay's Offer
		// A zero wait is passed so that the suggester's taps follow each other without running
		// time between them.
		TestGame.Tap(Offer + "MainSlot", 0f);
		// Selling through the offer gives 5 diamonds, as the collections dialog does.
		Assert.Equal(5, Currency("Diamonds"));
		for (int j = 0; j < 4; j++)
			TestGame.Tap(Offer + "Slot" + j, 0f);
		// Rebuying the four pieces spends all 1000 gold and shows the sell slot again; a second
		// sale brings diamonds to 10.
		Assert.Equal(0, Currency("Gold"));
		Assert.True(TestGame.Active(Offer + "MainSlot"));
		TestGame.Tap(Offer + "MainSlot", 0f);
		Assert.Equal(10, Currency("Diamonds"));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void ANewDayCanRollTheLastTaskOfThePool()
	{
		TestGame.BootOnMap(TestGame.PastLevel0);
		// After a plain boot past level 0, EarnStar is one of the four rolled tasks.
		Assert.Contains(Enumerable.Range(0, 4), i => Saved(i)[0] == (int)TaskAction.EarnStar);
	}

	[Fact]
	public void WithMusicOffTheSoundsAreHeardAfterAnAd()
	{
		// The session-start ad has shown and closed during the start.
		TestGame.BootOnMap(s => { TestGame.PastLevel0(s); s.LivesAndConfig.MusicEnabled = false; });
		// The boot runs with music disabled, yet the listener volume is back at 1 after the ad.
		Assert.Equal(1f, AudioListener.volume);
	}

	[Fact]
	public void RandomSoundsPickEachListedClipAndNoOther()
	{
		Story.FirstLevel();   // PlayRandomSoundAt places the sound by the runner
		List<SoundClips> clips = new List<SoundClips> { SoundClips.Fantastic, SoundClips.Wow };
		// A new list records each clip the host plays.
		EngineHost.PlayedClips = new List<AudioClip>();
		// Both methods are called 30 times each; the sorted distinct names must be exactly
		// Fantastic and Wow, so every listed clip is picked at least once and no other clip ever
		// is.
		for (int i = 0; i < 30; i++)
		{
			TestGame.Get<Sounds>().PlayRandomSound(clips);
			TestGame.Get<Sounds>().PlayRandomSoundAt(clips, Vector3.zero);
		}
		Assert.Equal(new[] { "Fantastic", "Wow" }, EngineHost.PlayedClips.Select(c => c.name).Distinct().OrderBy(n => n));
	}
}
