/*
 * Checks lives and surprise boxes by driving the game headless through TestGame, Story and
 * EngineHost. Each test boots onto the map, often after editing the saved StateData, then taps UI
 * objects by their hierarchy paths and asserts on saved counts, shown text and which objects are
 * active. The lives tests write health and a last-failed time before boot, so the boot itself has
 * to restore lives from that time. The box tests feed DialogSurprizeBox through CollectBox, open
 * it and count the rewards through the Collection and Tokens helpers.
 */
using System;
using System.Linq;
using TabTale.Plugins.PSDK;
using UnityEngine;
using Xunit;

/// <summary>Lives (job 13) and opening surprise boxes (job 27).</summary>
public class LivesAndBoxTests
{
	const string Lives = "GUI/DIALOGS/Lives/";
	const string Box = "GUI/OVERLAY/SurprizeBox/";

	/// <summary>
	/// Writes the given health and a failed time minutesAgo before now into the state handed to
	/// BootOnMap, so it has to run before boot. The time goes in as a space-separated string built
	/// with this format, not as a DateTime.
	/// </summary>
	static void NoLives(StateData s, double minutesAgo, int health = 0)
	{
		s.LivesAndConfig.CurrentHealth = health;
		s.LivesAndConfig.LastLevelFailedTime = DateTime.Now.AddMinutes(-minutesAgo).ToString("yyyy MM dd HH mm ss");
	}

	[Fact]
	public void AtNoLivesTheHudOpensLivesAndAVideoGivesOneToPlayWith()
	{
		// Five minutes after the fail, no life has come back yet, so the dialog shows 0. The first
		// row of the lives theory expects the same.
		TestGame.BootOnMap(s => NoLives(s, 5));
		TestGame.Tap("GUI/HUD/Health/AddHealth");
		Assert.True(TestGame.Active(Lives + "ButtonRestoreFree"));
		Assert.Equal("0", TestGame.Text(Lives + "CurrentHealthCount"));

		// The free restore gives exactly one life and then hides both the free button and the HUD
		// button. Story.Play(0) shows that one life is enough to start a level.
		TestGame.Tap(Lives + "ButtonRestoreFree");
		Assert.Equal(1, Defaults.m_StateData.LivesAndConfig.CurrentHealth);
		Assert.False(TestGame.Active(Lives + "ButtonRestoreFree"));
		Assert.False(TestGame.Active("GUI/HUD/Health/AddHealth"));

		Story.Play(0);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void RestoreAllShortOfGemsGoesToTheGemStoreAndBack()
	{
		TestGame.BootOnMap(s => { NoLives(s, 5); TestGame.Set(s, CurrencyTypes.Diamonds, 14); });
		// With rewarded ads unavailable the free restore stays hidden, so restore-all is the only
		// choice.
		PsdkStandIn.RewardedAdsAvailable = false;
		TestGame.Tap("GUI/HUD/Health/AddHealth");
		Assert.True(TestGame.Active(Lives + "ButtonRestoreAll"));
		Assert.False(TestGame.Active(Lives + "ButtonRestoreFree"));

		// With 14 gems restore-all changes nothing. Health and gems stay as they were, and the gem
		// store opens over the dialog.
		TestGame.Tap(Lives + "ButtonRestoreAll");
		Assert.False(TestGame.Active(Lives + "ButtonRestoreAll"));
		Assert.Equal(0, Defaults.m_StateData.LivesAndConfig.CurrentHealth);
		Assert.Equal(14, Defaults.GetDiamondCount());
		// Purchases complete at once, so Diamonds1 raises the balance. The expected 64 - 15 reads
		// as 14 + 50 = 64 after the purchase, then 64 - 15 = 49 once restore-all is paid.
		Unibill.Unibiller.TestCompletePurchases = true;
		TestGame.Tap("GUI/DIALOGS/GemStore/Diamonds1");
		TestGame.Tap("GUI/DIALOGS/GemStore/Exit");

		TestGame.Tap(Lives + "ButtonRestoreAll");
		Assert.Equal(5, Defaults.m_StateData.LivesAndConfig.CurrentHealth);
		Assert.Equal(64 - 15, Defaults.GetDiamondCount());
		Assert.False(TestGame.Active(Lives + "ButtonRestoreAll"));
		Assert.Equal("full", TestGame.Text("GUI/HUD/Health/Text"));
	}

	/// <summary>One life back per 20 minutes since the saved time, at most 5; the part of a period already
	/// run carries over to the next life.</summary>
	[Theory]
	[InlineData(0, 5, 0, 15)]
	[InlineData(0, 45, 2, 15)]
	[InlineData(3, 300, 5, -1)]
	public void LivesComeBackFromTheSavedTime(int health, int minutesAgo, int expected, int nextLifeInMinutes)
	{
		// Example: with 0 health and 45 minutes, two full periods give 2 lives. The 5 minutes
		// already run of the third period leave 15 minutes to the next life. At 300 minutes the
		// count caps at 5 and the timer shows "full".
		TestGame.BootOnMap(s => NoLives(s, minutesAgo, health));
		Assert.Equal(expected, Defaults.m_StateData.LivesAndConfig.CurrentHealth);
		string timer = TestGame.Text("GUI/HUD/Health/Text");
		// The timer is read as mm:ss. The lower bound allows up to 30 seconds to pass between
		// writing the state and reading the text.
		if (nextLifeInMinutes < 0)
			Assert.Equal("full", timer);
		else
			Assert.InRange(TimeSpan.ParseExact(timer, "mm\\:ss", null).TotalSeconds, nextLifeInMinutes * 60 - 30, nextLifeInMinutes * 60);
	}

	/// <summary>
	/// Counts collection pieces as the summed quantity of items whose config id starts with
	/// "Collection_".
	/// </summary>
	static int Collection() { return Defaults.m_StateData.Items.Where(i => i.itemConfigId.StartsWith("Collection_")).Sum(i => i.quantity); }
	static int Tokens() { return Defaults.GetCurrencyCount(CurrencyTypes.Smiles) + Defaults.GetCurrencyCount(CurrencyTypes.Hats) + Defaults.GetCurrencyCount(CurrencyTypes.Hearts); }

	[Fact]
	public void BoxesFromALevelOpenOnBackThenTheFinishShows()
	{
		TestGame.BootOnMap();
		Story.Play(2);
		DialogSurprizeBox boxes = App.m_Instance.Get<DialogSurprizeBox>();
		for (int i = 0; i < 3; i++)
			boxes.CollectBox();        // as three box pickups on the track do
		// With boxes pending, finishing shows the box overlay first: three boxes, no fourth and no
		// finish dialog yet.
		Story.Finish();
		EngineHost.Frames(Host.ReactFrames);
		Assert.True(TestGame.Active(Box + "Box3"));
		Assert.False(TestGame.Active(Box + "Box4"));
		Assert.False(TestGame.Active("GUI/DIALOGS/Finish"));

		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Seconds(2f);    // the dialog runs at double speed: a box each half second
		Assert.True(TestGame.Active(Box + "Box3"));
		// Each box gave one content with its count: a collection piece, 5 tokens, 150 gold or 3 gems.
		int gold = Defaults.GetCoinCount(), gems = Defaults.GetDiamondCount(), tokens = Tokens(), pieces = Collection();
		// Example: 150 gold, 6 gems, 0 tokens and 0 pieces leave no remainders, and 1 + 2 = 3
		// boxes.
		Assert.Equal(0, gold % 150 + gems % 3 + tokens % 5);
		Assert.Equal(3, gold / 150 + gems / 3 + tokens / 5 + pieces);

		// Once all boxes are open the overlay closes, the finish dialog appears and the collected
		// count goes back to 0.
		EngineHost.Seconds(3f);
		Assert.False(TestGame.Active("GUI/OVERLAY/SurprizeBox"));
		Assert.True(TestGame.Active("GUI/DIALOGS/Finish/Next"));
		Assert.Equal(0, boxes.GetCollectedBoxCount());
		Assert.Empty(EngineHost.Exceptions);
	}

	/// <summary>The roll walks the config's probabilities in content order; a content at 100 always comes, and
	/// with all at 0 the box falls back to gold.</summary>
	[Theory]
	[InlineData("CollectionItem", 1, 0, 0, 0)]
	[InlineData("CharacterCurrency", 0, 5, 0, 0)]
	[InlineData("Gold", 0, 0, 150, 0)]
	[InlineData("Diamonds", 0, 0, 0, 3)]
	[InlineData("", 0, 0, 150, 0)]
	public void ABoxGivesTheContentTheConfigRolls(string sure, int pieces, int tokens, int gold, int gems)
	{
		TestGame.BootOnMap();
		// An empty sure matches no id, so every probability is 0 and the last row expects the gold
		// fallback.
		foreach (SurprizeBoxConfigItems item in Defaults.m_ConfigData.SurprizeBox.SurprizeBoxItems)
			item.Probability = item.id == sure ? 100 : 0;
		DialogSurprizeBox boxes = App.m_Instance.Get<DialogSurprizeBox>();
		// Collects one box and shows the dialog directly, with no level finished first.
		boxes.CollectBox();
		boxes.ShowDialog(true);
		TestGame.Tap(Box + "Box1/Button");
		TestGame.Tap(Box + "Box1/Button");    // a second tap on an opened box gives nothing more
		Assert.Equal(new[] { pieces, tokens, gold, gems }, new[] { Collection(), Tokens(), Defaults.GetCoinCount(), Defaults.GetDiamondCount() });
		EngineHost.Seconds(6f);
		Assert.False(TestGame.Active("GUI/OVERLAY/SurprizeBox"));
		Assert.True(TestGame.Active("GUIMap/MAP"));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void BackAfterABoxOpenedByHandOpensTheRestAndCloses()
	{
		// Opening one box by hand and then pressing Escape still opens the other two, closes the
		// overlay and clears the count.
		TestGame.BootOnMap();
		DialogSurprizeBox boxes = App.m_Instance.Get<DialogSurprizeBox>();
		for (int i = 0; i < 3; i++)
			boxes.CollectBox();
		boxes.ShowDialog(true);
		TestGame.Tap(Box + "Box1/Button");
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Seconds(8f);
		Assert.Equal(0, boxes.GetCollectedBoxCount());
		Assert.False(TestGame.Active("GUI/OVERLAY/SurprizeBox"));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void AStateWithoutLivesHasThreeAndAFailTakesOne()
	{
		// With no lives data in the state, the boot starts at 3 lives.
		TestGame.BootOnMap(s => s.LivesAndConfig = null);
		Assert.Equal(3, TestGame.Get<DialogLives>().GetCurrentHealth());
		Story.Play(2);
		// Exiting the fail dialog takes one life, from 3 to 2, and leaves the failed dialog open.
		Story.FallIntoTheHole();
		Assert.True(EngineHost.Tap("GUI/DIALOGS/Fail/Exit"));
		EngineHost.Frames(5);
		Assert.True(TestGame.Get<DialogFailed>().IsOpened());
		Assert.Equal(2, TestGame.Get<DialogLives>().GetCurrentHealth());
		Assert.Empty(EngineHost.Exceptions);
	}
}
