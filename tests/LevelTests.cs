/*
 * Plays story levels through the host as the engine would: map and HUD taps, trigger and collision
 * messages sent to track objects, and runner positions set by hand where physics would move it.
 * Story loads a level and finds its generated pickups; Defaults, PlayerPrefs and the dialogs' own
 * getters give the saved results. The tests cover the level load and intro, pickups and their
 * timers, the growing word and flight, fail, continue and give-up paths with gems, ads and lives,
 * finish stars and records, the two-level tutorial, and track building (path snapping, ground
 * mesh, editor parts, kingdom variants, turns). Most tests end by checking EngineHost.Exceptions
 * is empty.
 */
using System.Linq;
using TabTale.Plugins.PSDK;
using UnityEngine;
using Xunit;

/// <summary>Story levels: the load and its intro, the run's pickups, fail and continue, the failed and finish
/// screens, the tutorial and the rabbit, driven as the engine would (taps, trigger and collision messages).</summary>
public class LevelTests
{
	[Fact]
	public void ALevelTappedOnTheMapLoadsWithItsHudTrackAndIntro()
	{
		TestGame.BootOnMap();
		Assert.True(EngineHost.Tap("GUIMap/MAP/Content/Level0"));
		// Budgets are host frames; 30 * 3 frames give the map's load time to finish.
		Assert.True(Host.RunUntil(() => App.m_Instance.m_LoadedLevel, 30 * 3));

		// Loading a level saves its index as LastPlayed.
		Assert.Equal(0, PlayerPrefs.GetInt("LastPlayed", -1));
		Assert.Equal(0, TestGame.Get<LevelGeneration>().GetLevelIndex());
		Assert.True(TestGame.Get<Levels>().IsPlaying());
		Assert.False(TestGame.Active("GUIMap/MAP"));
		foreach (string on in new[] { "Jump", "Pause", "LevelProgress", "CoinProgress", "SkipIntro" })
			Assert.True(TestGame.Active("GUI/HUD/" + on), on);
		Assert.False(TestGame.Active("GUI/HUD/Navigation"));
		// The HUD's coin target is the number of coins generated on the track.
		Assert.Equal(4, Story.Track<CollectableCoin>().Length);
		Assert.Equal(4, TestGame.Get<HUD>().m_LevelCoins);
		// The runner stays held while the intro plays.
		Assert.False(Story.Motor.IsReady());

		// Skipping the intro releases the runner at once; the jump button makes it jump.
		Assert.True(EngineHost.Tap("GUI/HUD/SkipIntro"));
		Assert.True(Host.RunUntil(() => Story.Motor.IsReady(), 90));
		Assert.False(TestGame.Active("GUI/HUD/SkipIntro"));
		Assert.True(EngineHost.Tap("GUI/HUD/Jump"));
		EngineHost.Frame();
		// One frame after the Jump tap, the motor has recorded the first jump.
		Assert.True(Story.Motor.m_FirstJump);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void PauseStopsTimeResumeRestoresItAndMenuLeavesTheLevel()
	{
		TestGame.BootOnMap();
		Story.Play(2);
		Assert.True(EngineHost.Tap("GUI/HUD/Pause"));
		EngineHost.Frames(5);
		Assert.True(TestGame.Active("GUI/DIALOGS/Pause/Menu"));
		// The pause dialog stops time entirely.
		Assert.Equal(0f, Time.timeScale);

		Assert.True(EngineHost.Tap("GUI/DIALOGS/Pause/ContinuePlaying"));
		// Resume restores the level's own time scale from LevelGeneration, which need not be 1.
		Assert.True(Host.RunUntil(() => Time.timeScale == TestGame.Get<LevelGeneration>().GetTimeScale(), 30 * 5));
		Assert.False(TestGame.Get<DialogPause>().IsOpened());

		Assert.True(EngineHost.Tap("GUI/HUD/Pause"));
		EngineHost.Frames(5);
		Assert.True(EngineHost.Tap("GUI/DIALOGS/Pause/Menu"));
		Assert.True(Host.RunUntil(() => !App.m_Instance.m_LoadedLevel, 30 * 3));
		// Leaving through Menu sets time back to 1 and releases the runner's ready state.
		EngineHost.Frames(30);
		Assert.False(TestGame.Get<Levels>().IsPlaying());
		Assert.False(Story.Motor.IsReady());
		Assert.True(TestGame.Active("GUIMap/MAP"));
		Assert.Equal(1f, Time.timeScale);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void CoinsCountOnceFillTheHudBarAndFlyToIt()
	{
		Story.FirstLevel();
		CollectableCoin[] coins = Story.Track<CollectableCoin>();
		// Touching coin 0 twice counts it once; with coin 1 that makes 2.
		Story.Touch(coins[0]);
		Story.Touch(coins[0]);
		Story.Touch(coins[1]);

		Assert.Equal(2, Story.Motor.GetCoinCount());
		Assert.Equal("2", TestGame.Text("GUI/HUD/CoinsInEndless/Text"));
		// Two of the level's four coins fill half of the 100-wide bar.
		Assert.Equal(50f, EngineHost.FindNoCreate("GUI/HUD/CoinProgress/Fill").GetComponent<RectTransform>().sizeDelta.x);
		// The coins fly to the HUD and go back to the pool; the wallet gets them only at the finish.
		Assert.True(Host.RunUntil(() => !coins[0].gameObject.activeInHierarchy && !coins[1].gameObject.activeInHierarchy, 30 * 3));
		// An untouched coin stays on the track.
		Assert.True(coins[2].gameObject.activeInHierarchy);
		Assert.Equal(0, Defaults.GetCoinCount());
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void PowerUpPickupsGiveTheirEffectAndIconForTheirTime()
	{
		Story.FirstLevel();
		CustomCharacterMotor motor = Story.Motor;
		Story.Touch(Story.Track<CollectableMagnet>()[0]);
		Story.Touch(Story.Track<CollectableFrenzy>()[0]);
		Story.Touch(Story.Track<CollectableSize>()[0]);
		Story.Touch(Story.Track<CollectableMultiplier>()[0]);

		// The magnet enlarges its sphere collider to radius 9 on the runner's Magnet child.
		Assert.Equal(9f, motor.transform.Find("Magnet").GetComponent<SphereCollider>().radius);
		Assert.True(motor.IsFrenzy());
		Assert.True(motor.IsBoostedSize());
		Assert.True(motor.GetSpeedMultiplier() > 1);
		foreach (string icon in new[] { "Magnet", "Frenzy", "Size", "Multiplier" })
			Assert.True(TestGame.Active("GUI/HUD/PowerUpIcons/" + icon), icon);
		// The multiplier doubles every coin.
		Story.Touch(Story.Track<CollectableCoin>()[0]);
		// With the multiplier active, one coin adds 2.
		Assert.Equal(2, motor.GetCoinCount());

		// Thirty seconds outlast every one of these power-ups, so all effects and icons must be
		// gone.
		EngineHost.Seconds(30);
		Assert.False(motor.transform.Find("Magnet").GetComponent<SphereCollider>().enabled);
		Assert.False(motor.IsFrenzy());
		Assert.Equal(1, motor.m_CoinMultiplier);
		foreach (string icon in new[] { "Magnet", "Frenzy", "Size", "Multiplier" })
			Assert.False(TestGame.Active("GUI/HUD/PowerUpIcons/" + icon), icon);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void TheWordsLettersLightTheHudAndTheLastOneGivesFlight()
	{
		Story.FirstLevel();
		LetterCollecting letters = TestGame.Get<LetterCollecting>();
		string word = letters.m_CollectingWord;
		CollectableLetter[] onTrack = Story.Track<CollectableLetter>();
		// The track holds every letter of the word but the last; the flying pickup stands for the
		// final one.
		Assert.Equal(word.Length - 1, onTrack.Length);

		foreach (CollectableLetter letter in onTrack)
			Story.Touch(letter);
		// Letters are collected in track order, giving the word's prefix.
		Assert.Equal(word.Substring(0, word.Length - 1), new string(letters.m_CollectedLetters.ToArray()));
		for (int i = 0; i < word.Length - 1; i++)
			Assert.True(TestGame.Active("GUI/HUD/Letters/" + i + "/Glow"), "slot " + i);

		// The flying pickup completes the word and lets the runner fly within 30 * 2 frames.
		Story.Touch(Story.Track<CollectablesFlying>()[0]);
		Assert.True(Host.RunUntil(() => Story.Motor.IsFlying(), 30 * 2));
		Assert.True(TestGame.Active("GUI/HUD/PowerUpIcons/Fly"));
		// A new word is drawn for the rest of the run.
		Assert.Empty(letters.m_CollectedLetters);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Theory]
	[InlineData(9, 3)]
	[InlineData(10, 4)]
	[InlineData(49, 4)]
	[InlineData(50, 5)]
	[InlineData(100, 5)]   // the id endless and races use
	public void TheWordGrowsWithTheLevel(int level, int letters)
	{
		Host.Boot(TestGame.Fresh());
		// Word length rises with the level: 3 letters up to level 9, 4 from 10, 5 from 50.
		Assert.Equal(letters, TestGame.Get<Defaults>().GetRandomWord(level).Length);
	}

	[Fact]
	public void AHedgehogKnocksTheRunnerOffAndGemsBuyAContinueAtTheRestartPoint()
	{
		Story.FirstLevel();
		Defaults.ChangeDiamonds(20);
		CustomCharacterMotor motor = Story.Motor;
		TriggerRestartPosition restart = Story.Track<TriggerRestartPosition>()[0];
		Story.Touch(restart);
		// The collision is sent to the hedgehog's model, where its collision handler is, and names
		// the runner as the other body.
		EngineHost.Send(Story.Track<EnemyHedgehog>()[0].GetModel().gameObject, "OnCollisionEnter", new Collision(motor.gameObject));
		EngineHost.Frame();
		Assert.True(motor.IsFailing());
		// Physics would carry the knocked-off runner down past the edge.
		motor.transform.position = new Vector3(0, -3, 0);
		// With 20 gems against a price of 5, the gem continue is offered and the ad offer stays
		// hidden.
		Assert.True(Host.RunUntil(() => TestGame.Active("GUI/DIALOGS/Fail/ContinuePlayingDiamond"), 30 * 4));
		Assert.False(TestGame.Active("GUI/DIALOGS/Fail/ContinuePlayingRV"));
		Assert.Equal("5", TestGame.Text("GUI/DIALOGS/Fail/ContinuePlayingDiamond/Price"));

		Assert.True(EngineHost.Tap("GUI/DIALOGS/Fail/ContinuePlayingDiamond"));
		EngineHost.Frame();
		// 20 - 5 = 15.
		Assert.Equal(15, Defaults.GetDiamondCount());
		// The runner comes back one unit above the restart trigger it touched before the hit.
		Assert.Equal(restart.transform.position + Vector3.up, motor.transform.position);
		// The revive is counted in prefs, and no life is taken.
		Assert.Equal(1, PlayerPrefs.GetInt("NumbOfRevivesInLevel"));
		Assert.Equal(5, TestGame.Get<DialogLives>().GetCurrentHealth());
		// After the continue, the runner is briefly immortal and then plays on normally.
		Assert.True(Host.RunUntil(() => motor.IsReady() && !motor.IsImmortal(), 30 * 3));
		Assert.False(TestGame.Get<DialogFail>().IsOpened());
		Assert.Empty(EngineHost.Exceptions);
	}

	[Theory]
	[InlineData(30, true, 1, "ContinuePlayingDiamond", 15)]   // each paid continue raises the price by the base price
	[InlineData(30, true, 2, "ContinuePlayingDiamond", 0)]
	[InlineData(4, true, 0, "ContinuePlayingRV", 4)]          // short of gems with an ad ready: the ad
	[InlineData(4, false, 0, "ContinuePlayingDiamond", 4)]    // nothing else: the gem price, and the gem store
	public void TheContinueCostsTheBasePriceTimesItsMultiplierOrAnAd(int gems, bool adReady, int paidBefore, string offer, int gemsAfter)
	{
		Story.FirstLevel();
		Defaults.ChangeDiamonds(gems);
		PsdkStandIn.RewardedAdsAvailable = adReady;
		// Each pass falls into the hole once, and every pass after the first pays a gem continue
		// first, so paidBefore continues are bought before the offer is checked.
		for (int i = 0; i <= paidBefore; i++)
		{
			if (i > 0)
			{
				Assert.True(EngineHost.Tap("GUI/DIALOGS/Fail/ContinuePlayingDiamond"));
				Assert.True(Host.RunUntil(() => !Story.Motor.IsImmortal(), 30 * 3));
			}
			Story.FallIntoTheHole();
		}
		Assert.True(TestGame.Active("GUI/DIALOGS/Fail/" + offer));
		Assert.True(EngineHost.Tap("GUI/DIALOGS/Fail/" + offer));
		EngineHost.Frames(5);
		// Prices go 5, 10, 15: 30 - 5 - 10 = 15 after one paid continue and 30 - 5 - 10 - 15 = 0
		// after two; with 4 gems nothing is spent.
		Assert.Equal(gemsAfter, Defaults.GetDiamondCount());
		// The runner plays on when gems were paid or the ad was shown; 4 gems with no ad leave it
		// stopped.
		Assert.Equal(gemsAfter != gems || adReady, Story.Motor.IsReady());
		// That last case opens the gem store instead.
		Assert.Equal(gemsAfter == gems && !adReady, TestGame.Get<DialogGemStore>().IsOpened());
	}

	[Fact]
	public void GivingUpShowsTheFailedScreenTakesALifeAndReplayReloadsTheLevelWithoutTheRunsBox()
	{
		TestGame.BootOnMap();
		Story.Play(2);
		Story.Touch(Story.Track<CollectableCoin>()[0]);
		Story.Touch(Story.Track<CollectableUnlocker>()[0]);
		// The run's box is counted on the HUD before the fall.
		Assert.Equal(1, TestGame.Get<DialogSurprizeBox>().GetCollectedBoxCount());
		Assert.Equal("x1", TestGame.Text("GUI/HUD/SurprizeBoxProgress/Fill"));
		Story.FallIntoTheHole();
		// The fail offer warns of the box.
		Assert.Equal("if you fail, you lose \n1 surprise box...", TestGame.Text("GUI/DIALOGS/Fail/SurprizeBox/Text"));
		Assert.True(EngineHost.Tap("GUI/DIALOGS/Fail/Exit"));
		EngineHost.Frames(5);

		Assert.True(TestGame.Get<DialogFailed>().IsOpened());
		// Level index 2 is titled as level 3.
		Assert.Equal("Level 3", TestGame.Text("GUI/DIALOGS/Failed/Title"));
		Assert.Equal("5", TestGame.Text("GUI/DIALOGS/Failed/Heart/BeforeCount"));
		// The heart shows 5 before and 4 after, since giving up costs a life.
		Assert.Equal("4", TestGame.Text("GUI/DIALOGS/Failed/Heart/CurrentCount"));
		Assert.True(TestGame.Active("GUI/DIALOGS/Failed/Characters/Character_Alice"));
		Assert.False(TestGame.Active("GUI/DIALOGS/Failed/Characters/Character_Cat"));
		Assert.Equal(4, TestGame.Get<DialogLives>().GetCurrentHealth());
		// The coin collected in the run is not added to the wallet.
		Assert.Equal(0, Defaults.GetCoinCount());   // the run's coin is lost

		Assert.True(EngineHost.Tap("GUI/DIALOGS/Failed/Replay"));
		Assert.True(Host.RunUntil(() => Story.Motor.IsReady(), 30 * 10));
		Assert.Equal(2, TestGame.Get<LevelGeneration>().GetLevelIndex());
		Assert.Equal(0, Story.Motor.GetCoinCount());
		// Replay reloads the same level with its coin count and the run's box reset.
		Assert.Equal(0, TestGame.Get<DialogSurprizeBox>().GetCollectedBoxCount());
		Assert.Equal("x0", TestGame.Text("GUI/HUD/SurprizeBoxProgress/Fill"));
		Assert.False(TestGame.Get<DialogFailed>().IsOpened());
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void WithTheLastLifeLostReplayOffersLivesAndMenuLeaves()
	{
		TestGame.BootOnMap();
		Story.Play(0);
		// The timestamp is set before the four lives are taken, so the refill timer sees the loss
		// as just now.
		TestGame.Get<DialogLives>().UpdateTimeStamp();   // four lives lost a moment ago
		TestGame.Get<DialogLives>().AddHealth(-4);
		Story.FallIntoTheHole();
		Assert.True(EngineHost.Tap("GUI/DIALOGS/Fail/Exit"));
		EngineHost.Frames(5);
		// The fall and Exit take the last life, leaving 0.
		Assert.Equal(0, TestGame.Get<DialogLives>().GetCurrentHealth());
		Assert.True((System.DateTime.Now - Defaults.GetLastLevelFailedTime()).TotalMinutes < 1);   // the refill clock starts

		Assert.True(EngineHost.Tap("GUI/DIALOGS/Failed/Replay"));
		EngineHost.Frames(5);
		// With no lives left, Replay opens the lives dialog instead of restarting, with the failed
		// screen dimmed behind.
		Assert.True(TestGame.Get<DialogLives>().IsOpened());
		Assert.False(Story.Motor.IsReady());
		Assert.True(TestGame.Active("GUI/DIALOGS/Failed/HalfFader"));

		Assert.True(EngineHost.Tap("GUI/DIALOGS/Lives/Exit"));
		EngineHost.Frames(5);
		// Closing the lives dialog removes the dimmer, so Menu can be tapped.
		Assert.False(TestGame.Active("GUI/DIALOGS/Failed/HalfFader"));
		Assert.True(EngineHost.Tap("GUI/DIALOGS/Failed/Menu"));
		Assert.True(Host.RunUntil(() => !App.m_Instance.m_LoadedLevel, 30 * 3));
		Assert.Empty(EngineHost.Exceptions);
	}

	/// <summary>
	/// A star counts as shown when its Active image is fully white.
	/// </summary>
	static int StarsShown() => Enumerable.Range(1, 3).Count(i =>
		EngineHost.FindNoCreate("GUI/DIALOGS/Finish/Star" + i + "/Active").GetComponent<UnityEngine.UI.Image>().color == Color.white);

	[Fact]
	public void TheFinishAddsTheCoinsStoresOnlyARecordRunOpensTheNextLevelForGoodAndAnAdDoublesTheCoins()
	{
		TestGame.BootOnMap();
		Story.Play(2);
		Story.FinishWithCoins(3);
		// The finish screen counts up its coin score, so the test waits for the final 3.
		Assert.True(Host.RunUntil(() => TestGame.Text("GUI/DIALOGS/Finish/Progress/CoinScore") == "3", 30 * 3));
		Assert.Equal(3, Defaults.GetCoinCount());
		// Three of the level's four coins, 75%, earn 2 stars, which are saved with the 3 coins and
		// a Won status.
		Assert.Equal(2, Defaults.GetLevelData(2).stars);
		Assert.Equal(3, Defaults.GetLevelData(2).currenciesEarned.value);
		Assert.Equal((int)MatchStatus.Won, Defaults.GetLevelData(2).status);
		// Winning makes the next level Ready.
		Assert.Equal((int)MatchStatus.Ready, Defaults.GetLevelData(3).status);
		Assert.Equal(2, StarsShown());
		Assert.Equal(Color.white, EngineHost.FindNoCreate("GUI/DIALOGS/Finish/Star2/Active").GetComponent<UnityEngine.UI.Image>().color);
		Assert.NotEqual(Color.white, EngineHost.FindNoCreate("GUI/DIALOGS/Finish/Star3/Active").GetComponent<UnityEngine.UI.Image>().color);
		Assert.True(Host.RunUntil(() => TestGame.Active("GUI/DIALOGS/Finish/Record"), 30 * 5));

		// A rewarded ad doubles the run's coins once.
		Assert.True(EngineHost.Tap("GUI/DIALOGS/Finish/Progress/DoubleScore"));
		EngineHost.Frames(5);
		// The ad adds the run's 3 coins again, 3 + 3 = 6, and its button hides so it can't repeat.
		Assert.Equal(6, Defaults.GetCoinCount());
		Assert.False(TestGame.Active("GUI/DIALOGS/Finish/Progress/DoubleScore"));
		Defaults.GetLevelData(3).status = (int)MatchStatus.Won;   // the next level played meanwhile
		Defaults.GetLevelData(3).stars = 3;

		// A replay with fewer coins shows no record and keeps the best run.
		Assert.True(EngineHost.Tap("GUI/DIALOGS/Finish/Replay"));
		// Replay closes the finish dialog and restarts the same level.
		Assert.True(Host.RunUntil(() => !TestGame.Get<DialogFinish>().IsOpened() && Story.Motor.IsReady(), 30 * 10));
		Story.Touch(Story.Track<CollectableCoin>()[0]);
		Story.Finish();
		EngineHost.Seconds(5);
		// One coin of four earns no star.
		Assert.Equal(0, StarsShown());
		Assert.Equal("1", TestGame.Text("GUI/DIALOGS/Finish/Score"));
		Assert.Equal("1", TestGame.Text("GUI/DIALOGS/Finish/Progress/CoinScore"));
		Assert.False(TestGame.Active("GUI/DIALOGS/Finish/Record"));
		// The saved stars and coins keep the better run's 2 and 3.
		Assert.Equal(2, Defaults.GetLevelData(2).stars);
		Assert.Equal(3, Defaults.GetLevelData(2).currenciesEarned.value);
		// The replay does not reset the next level played meanwhile.
		Assert.Equal((int)MatchStatus.Won, Defaults.GetLevelData(3).status);
		Assert.Equal(3, Defaults.GetLevelData(3).stars);
		// The run's coin is still added to the wallet: 6 + 1 = 7.
		Assert.Equal(7, Defaults.GetCoinCount());

		// A later record run in the session shows its own coins and the record ribbon again.
		Assert.True(EngineHost.Tap("GUI/DIALOGS/Finish/Replay"));
		Assert.True(Host.RunUntil(() => !TestGame.Get<DialogFinish>().IsOpened() && Story.Motor.IsReady(), 30 * 10));
		Story.FinishWithCoins(4);
		EngineHost.Seconds(5);
		Assert.Equal("4", TestGame.Text("GUI/DIALOGS/Finish/Score"));
		// Four coins beat the stored 3, so the record ribbon shows again and 4 is saved.
		Assert.True(TestGame.Active("GUI/DIALOGS/Finish/Record"));
		Assert.Equal(4, Defaults.GetLevelData(2).currenciesEarned.value);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Theory]
	[InlineData(0, 0)]
	[InlineData(1, 0)]   // 25% of the coins, under the 30% of one star
	[InlineData(2, 1)]
	[InlineData(4, 3)]
	public void TheStarsComeFromTheShareOfTheLevelsCoins(int coins, int stars)
	{
		Story.FirstLevel();
		Story.FinishWithCoins(coins);
		Assert.Equal(stars, StarsShown());
		// The shown stars match the saved ones; 2 coins, 50%, give 1 star and all 4 give 3.
		Assert.Equal(stars, Defaults.GetLevelData(0).stars);
	}

	[Fact]
	public void TheTutorialGuidesTheFirstTwoLevelsAndEndsAfterTheSecond()
	{
		Story.FirstLevel();
		// Level 0 shows only the jump hint; the double-jump hint belongs to level 1.
		Assert.True(TestGame.Active("AllScene/App/LevelTutorial/Lvl0_Jump"));
		Assert.False(TestGame.Active("AllScene/App/LevelTutorial/Lvl1_DoubleJump"));
		// A jump inside the hint's zone (once the released runner has control) earns praise on leaving it.
		EngineHost.Seconds(1.5f);
		GameObject zone = EngineHost.FindNoCreate("AllScene/App/LevelTutorial/Lvl0_Jump/Trigger");
		CapsuleCollider runner = Story.Motor.GetComponent<CapsuleCollider>();
		EngineHost.Send(zone, "OnTriggerEnter", runner);
		Assert.True(EngineHost.Tap("GUI/HUD/Jump"));
		EngineHost.Frames(3);
		EngineHost.Send(zone, "OnTriggerExit", runner);
		// Jumping between the zone's enter and exit messages earns one of the praise replies.
		Assert.Contains(TestGame.Text("AllScene/App/LevelTutorial/Lvl0_Jump/Reply"), new[] { "Wow!", "Fantastic!" });

		Assert.True(EngineHost.Tap("GUI/HUD/Pause"));
		EngineHost.Frames(5);
		// During the tutorial, the pause dialog hides Menu.
		Assert.False(TestGame.Active("GUI/DIALOGS/Pause/Menu"));
		Assert.True(EngineHost.Tap("GUI/DIALOGS/Pause/ContinuePlaying"));

		Story.Finish();
		// The finish dialog hides Menu as well, and the tutorial state still reads level 0.
		Assert.False(TestGame.Active("GUI/DIALOGS/Finish/Menu"));
		Assert.Equal(0, PlayerPrefs.GetInt("TutorialStateInLvlId"));
		Assert.True(EngineHost.Tap("GUI/DIALOGS/Finish/Next"));
		Assert.True(Host.RunUntil(() => TestGame.Get<LevelGeneration>().GetLevelIndex() == 1 && Story.Motor.IsReady(), 30 * 15));
		Assert.True(TestGame.Active("AllScene/App/LevelTutorial/Lvl1_DoubleJump"));
		Assert.False(TestGame.Active("AllScene/App/LevelTutorial/Lvl0_Jump"));

		Story.Finish();
		// Finishing level 1 stores 1 and turns the tutorial off, so the hint hides and the finish
		// dialog shows Menu again.
		Assert.Equal(1, PlayerPrefs.GetInt("TutorialStateInLvlId"));
		Assert.False(LevelTutorial.IsTutorialEnabled());
		Assert.False(TestGame.Active("AllScene/App/LevelTutorial/Lvl1_DoubleJump"));
		Assert.True(TestGame.Active("GUI/DIALOGS/Finish/Menu"));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void TheRabbitRunsOffWhenReachedAndHidesOnceOutOfView()
	{
		Story.FirstLevel();
		TriggerRabbit trigger = Story.Track<TriggerRabbit>()[0];
		RabbitRunner rabbit = trigger.GetComponentInChildren<RabbitRunner>();
		Assert.False(rabbit.m_Ready);
		Story.Touch(trigger);
		// Reaching the trigger readies the rabbit, which runs off and is deactivated within 30 * 3
		// frames, its ready flag cleared.
		Assert.True(rabbit.m_Ready);
		Assert.True(Host.RunUntil(() => !rabbit.gameObject.activeSelf, 30 * 3));
		Assert.False(rabbit.m_Ready);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void AnObjectBesideTheTrackSnapsToItsNearestPathSegment()
	{
		TestGame.BootOnMap();
		// The finish table stands 2 to the side of the finish platform's third path point (z 20).
		ObjectDrawing finishPart = (ObjectDrawing)TestGame.Get<Prefabs>().m_Levels[1].m_Levels[0].m_LevelPlatforms[1].m_PartObjects[1];
		// The finish part's only point is placed 2 units off the path at z 20 before the level is
		// built.
		finishPart.m_Points[0].localPosition = new Vector3(2, 0, 20);
		Story.Play(1);
		// The second platform starts at main path point 5, so that point is 7.
		Vector3 path = TestGame.Get<LevelGeneration>().m_Generator.m_MainPath.m_Points[7].position;
		Vector3 finish = Story.Track<TriggerFinish>()[0].transform.position;
		// Only x and z are compared: the object is pulled onto the path's line, and its height is
		// left out.
		Assert.Equal(path.x, finish.x, 3);
		Assert.Equal(path.z, finish.z, 3);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void TheTracksPathMeshLeavesNoObjectsBehind()
	{
		TestGame.BootOnMap();
		MeshDrawing road = TestGame.AddGroundMesh(4);
		Story.Play(1);
		// The ground mesh covers the path with a fixed vertex count.
		Assert.Equal(24, road.GetComponent<MeshFilter>().sharedMesh.vertices.Length);
		// Building the mesh leaves no temporary "1_0" object in the scene.
		Assert.Null(EngineHost.FindNoCreate("1_0"));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void TheEditorsFirstObjectPartAndAShorterPointListKeepTheirPropsInStep()
	{
		TestGame.Fresh();
		// A platform's first part added with its default type, an object part, has no path to take yet.
		LineHolder holder = new GameObject("Platform").AddComponent<LineHolder>();
		// A new part gets the default object type, which has no path until one is assigned.
		holder.AddPart();
		ObjectDrawing part = (ObjectDrawing)holder.m_PartObjects[0];
		Assert.Null(part.m_Path);
		part.m_SourceObject = new GameObject("Coin");
		for (int i = 0; i < 3; i++)
			part.AddPoint();
		// Cutting the three points down to two trims the instances to match.
		part.SetPoints(part.m_Points.GetRange(0, 2));
		Assert.Equal(2, part.m_Instances.Count);
	}

	/// <summary>A kingdom's background part whose variant for the kingdom has another name is placed as that variant.</summary>
	[Fact]
	public void ABackgroundPartIsPlacedAsTheKingdomsVariant()
	{
		TestGame.BootOnMap();
		Prefabs prefabs = TestGame.Get<Prefabs>();
		GameObject tree = new GameObject("Tree");
		ObjectDrawingOffset trees = new GameObject("Trees").AddComponent<ObjectDrawingOffset>();
		trees.m_SourceObject = tree;
		trees.m_Points.Add(new GameObject("0").transform);
		LineHolder background = new GameObject("Background").AddComponent<LineHolder>();
		background.m_PartObjects.AddRange(new BaseDrawing[] { prefabs.m_Levels[1].m_Levels[0].m_LevelPlatforms[0].m_PartObjects[0], trees });
		background.m_PartTypes.AddRange(new[] { LineTypes.PATH, LineTypes.OBJECT_OFFSET });
		// The background is added to the first backgrounds entry, which level 1 uses.
		prefabs.m_Backgrounds[0].m_Backgrounds.Add(background);   // level 1 plays kingdom 1
		// The analog maps the tree source to its Kingdom1 variant.
		TestGame.Get<LevelGeneration>().m_Generator.m_Analogs.m_Analogs = new[]
			{ new GenerationItemAnalog { m_Source = tree, m_LevelType = "Kingdom1", m_Analog = new GameObject("Kingdom1Tree") } };

		Story.Play(1);
		Assert.Empty(EngineHost.Exceptions);
		// Exactly one offset instance is named after the variant and its point index.
		Assert.Single(Story.Track<Transform>(), t => t.name == "Offset_Kingdom1Tree0");
	}

	[Fact]
	public void ATutorialEndedPastLevelOneStaysEndedAfterARestart()
	{
		// Starting past level 0 puts the tutorial state beyond the first two levels.
		string prefs = TestGame.BootOnMap(TestGame.PastLevel0);
		Story.Play(2);
		Story.Finish();
		// Finishing level 2 stores 2, and the tutorial stays off.
		Assert.Equal(2, PlayerPrefs.GetInt("TutorialStateInLvlId"));
		Assert.False(LevelTutorial.IsTutorialEnabled());
		TestGame.Restart(prefs);
		// The stored state keeps it off after a restart from the same prefs.
		Assert.False(LevelTutorial.IsTutorialEnabled());
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void APowerUpPickedUpAgainLastsItsOwnTimeNotTheSumOfThePickups()
	{
		Story.FirstLevel();
		CustomCharacterMotor motor = Story.Motor;
		// Each pickup is entered twice, as when the runner passes it again after a continue. Alice's times: the
		// pickup's base time plus her level's duration (speed 8 s, frenzy 9 s, magnet and size 11 s, multiplier 23 s).
		foreach (CollectableBase pickup in new CollectableBase[] { Story.Track<CollectableFrenzy>()[0], Story.Track<CollectableSpeed>()[0],
			Story.Track<CollectableMagnet>()[0], Story.Track<CollectableSize>()[0], Story.Track<CollectableMultiplier>()[0] })
		{
			Story.Touch(pickup);
			Story.Touch(pickup);
		}
		// At 10 seconds, speed (8 s) and frenzy (9 s) have ended; summed pickups would still be
		// running.
		EngineHost.Seconds(10);
		Assert.Equal(1f, motor.GetSpeedMultiplier());
		Assert.False(motor.IsFrenzy());
		// At 12 seconds, magnet and size (11 s) have ended.
		EngineHost.Seconds(2);
		Assert.False(motor.transform.Find("Magnet").GetComponent<SphereCollider>().enabled);
		Assert.False(motor.IsBoostedSize());
		// At 24 seconds, the multiplier (23 s) has ended.
		EngineHost.Seconds(12);
		Assert.Equal(1, motor.m_CoinMultiplier);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void ATurnCrossedOffCentreTurnsTheRunnerJustPastItsNearestPoint()
	{
		Story.FirstLevel();
		CustomCharacterMotor motor = Story.Motor;
		Vector3 start = motor.transform.position;
		TriggerTurn turn = new GameObject("Turn").AddComponent<TriggerTurn>();
		// The turn is one unit to the right of the runner's line and two ahead.
		turn.transform.position = start + new Vector3(1, 0, 2);   // one unit beside the runner's line
		turn.m_Angle = 90;
		turn.Init();
		Story.Touch(turn);
		// The runner is stepped along z one frame at a time; it is nearest the turn at z 2 and
		// past it at 2.5, where the turn fires.
		foreach (float z in new[] { 1f, 2f, 2.5f })   // nearest at z 2, then moving away
		{
			motor.transform.position = start + new Vector3(0, 0, z);
			EngineHost.Frame();
		}
		// The turn puts the runner on the trigger's centre and turns its way to the right.
		Assert.Equal(turn.transform.position.x, motor.transform.position.x, 3);
		// A 90-degree turn points movement along +x.
		Assert.Equal(1f, motor.m_MoveDirection.x, 3);
		Assert.Empty(EngineHost.Exceptions);
	}
}
