/*
 * Central data access for the game, built on two static objects. ConfigData is parsed from the
 * JSON held in the PSDK level data. StateData is loaded from PlayerPrefs, or from a fallback JSON
 * string. The getters and setters read or change these shared objects directly, so ReadStateData
 * must run before any state accessor. State is written back to PlayerPrefs key "Data" when the app
 * pauses or quits, and a resume after an hour or more reloads the first scene. Many lookups match
 * string ids with FirstOrDefault; power-up ids are built as charID plus "_" plus the enum name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using LitJson;
using TabTale;
using TabTale.Plugins;
using TabTale.Plugins.PSDK;

public class Defaults : MainComponent
{
	public TextAsset StateJSON;

    /// <summary>
    /// Tutorial targets. Their int values are stored in TutorialNavigationCompleted, so the order
    /// of the members is part of the saved data.
    /// </summary>
    public enum NavigationOrder
    {
        Characters,
        PowerUps,
        Collections,
        DailyTasks,
        Nothing,
        RabbitHole
    }

	// Default data
	private static ConfigData _configData; // from JSON file.
	public static StateData m_StateData; // from Prefs - holds KEY's - list of coins, diamonds etc.. VALUE's are ints

	// Application stuff
	private DateTime m_PausedTime;
	/// <summary>
	/// Tutorial currently shown; Nothing means none is active, which is what
	/// IsNowAnyTutorialEnabled checks.
	/// </summary>
	public NavigationOrder m_CurrentNavigationTutorialMode = NavigationOrder.Nothing;

	/// <summary>
	/// Parses the config on first read if Init has not already done it. The setter is how
	/// ParseConfigData stores its result.
	/// </summary>
	public static ConfigData m_ConfigData
	{
		get {
			if (_configData == null)  // safety check - this case should not happen
				ParseConfigData ();
			return _configData;
		}
		set {
			_configData = value;
		}
	}

    /// <summary>
    /// Takes the "JsonConfigData" entry of the PSDK level data as a string and maps it with LitJson
    /// onto ConfigData, replacing any earlier config.
    /// </summary>
    private static void ParseConfigData()
    {
		string data = PSDKWrapper.GameLevelData ["JsonConfigData"].ToString ();

		m_ConfigData = JsonMapper.ToObject<ConfigData>(data);
    }

	/// <summary>
	/// Parses the config only while none is held and level data exists, so later Init calls keep
	/// the config already parsed. With no PSDK level data yet, it loads the "Init" scene instead.
	/// </summary>
	public override void Init()
	{
		if (_configData == null && PSDKWrapper.GameLevelData != null) // reset it after editing in the editor.
			ParseConfigData ();
		else if (PSDKWrapper.GameLevelData == null) {
			Debug.Log ("Application.LoadLevel: Init" + (PSDKWrapper.GameLevelData == null));
			Application.LoadLevel ("Init");
		}
	}

	/// <summary>
	/// The PlayerPrefs "Data" entry wins whenever it exists; only without it is fileData parsed, so
	/// fileData acts as the first-run state. Either path replaces m_StateData as a whole.
	/// </summary>
	public static void ReadStateData(string fileData = "")
	{
		if (PlayerPrefs.HasKey("Data"))
		{
			m_StateData = JsonMapper.ToObject<StateData>(PlayerPrefs.GetString("Data"));
			Debug.Log ("ReadStateData from prefs: " + (m_StateData == null));
		}
		else
		{
			Debug.Log ("ReadStateData from local");
            m_StateData = JsonMapper.ToObject<StateData>(fileData); //fileData should not be null here.
		}
		// A state without lives data gets the record the getters stand in for (3 health, a failure
		// now, sounds and music on), so the setters have it too.
		if (m_StateData.LivesAndConfig == null)
			m_StateData.LivesAndConfig = new LivesAndConfigState { LastLevelFailedTime = DateTime.Now.ToString ("yyyy MM dd HH mm ss"), CurrentHealth = 3, SoundsEnabled = true, MusicEnabled = true };
		Debug.Log ("ReadStateData: " + (m_StateData == null));
	}

	void OnApplicationQuit()
	{
		//safegard for sdk bug
		if (App.m_Instance.m_PrefsDeleted)
			return;
		
		// Persists the whole state as one JSON string under the key that ReadStateData reads
		// first.
		PlayerPrefs.SetString("Data", JsonMapper.ToJson(m_StateData));
	}

	void OnApplicationPause(bool pauseStatus)
	{
		//safegard for sdk bug
		if (App.m_Instance.m_PrefsDeleted)
			return;

		if (pauseStatus)
		{
			// Remembers when the pause began for the resume check, and saves the state while
			// paused.
			m_PausedTime = DateTime.Now;
			PlayerPrefs.SetString("Data", JsonMapper.ToJson(m_StateData));
		}
		else
		{
			// A pause of an hour or more restarts the game, e.g. 3600 seconds away triggers it and
			// 3599 does not; a resume with no pause before it (as at startup) does not.
			if (m_PausedTime != DateTime.MinValue && DateTime.Now.Subtract(m_PausedTime).TotalSeconds >= 3600)
			{
				StartCoroutine(RestartApp());
			}
		}
	}

	/// <summary>
	/// Reloads scene 0 after closing the pause dialog, hiding the banner and destroying the
	/// notification object.
	/// </summary>
	private IEnumerator RestartApp()
	{
        if (Time.timeScale == 0 && GetComponent<DialogPause>())
        {
            Debug.Log("Close pause");
            GetComponent<DialogPause>().ShowDialog(false);
        }
		
		// Time scale must be 1 before the wait, because WaitForSeconds counts scaled time and
		// would never finish at a scale of 0.
		Time.timeScale = 1;
		PsdkSingleton<PSDKWrapper>.Instance.HideBanner();
		Destroy(NotificationCreator.instance.gameObject);

		yield return new WaitForSeconds(Time.fixedDeltaTime);
		Time.timeScale = 1;
		Application.LoadLevel (0);
	}

	/// <summary>
	/// Removes one of each item in the collection, using keys
	/// "Collection_&lt;id&gt;_Item_&lt;i&gt;" for i from 0 up to m_CollectionItemCount - 1; for
	/// example, collection 2 starts at "Collection_2_Item_0". No currency is credited here.
	/// </summary>
	public void SellCollectionPotion(int collectionID)
	{
		for (int i = 0; i < Constants.m_CollectionItemCount; i++)
		{
			DecreaseItemCount ("Collection_" + collectionID + "_Item_" + i, 1);
		}
	}

	/// <summary>
	/// The index into CollectionItems is the collection id itself.
	/// </summary>
	public static int GetCollectionTradePrice(int collectionID)
	{
		return m_ConfigData.Collections.CollectionItems [collectionID].TradePrice.value;
	}

    /// <summary>
    /// Matches the currency entry by the enum's name, so CurrencyTypes.Gold matches the key "Gold".
    /// </summary>
    public static int GetCurrencyCount(CurrencyTypes type)
    {
        return m_StateData.Currencies.FirstOrDefault(x => x.key == type.ToString()).value;
    }

	/// <summary>
	/// Same lookup, with the key given as a string.
	/// </summary>
	public int GetCurrencyCount (string type)
	{
		return m_StateData.Currencies.FirstOrDefault (x => x.key == type).value;
	}

    /// <summary>
    /// Refreshes the HUD and notifications only when the change was applied, passing whether coins
    /// were added.
    /// </summary>
    public bool ChangeCoins(int add)
    {
        if (ChangeCurrency(add, CurrencyTypes.Gold))
        {
            Get<HUD>().RefreshCoinValue((add>0), false);
            Get<Notifications>().CheckNotifications();
            return true;
        }

        return false;
    }

    public static int GetCoinCount()
    {
        return GetCurrencyCount(CurrencyTypes.Gold);
    }

	/// <summary>
	/// Static, so it checks App.m_Instance before each UI call; the currency change happens even
	/// without an instance.
	/// </summary>
	public static bool ChangeDiamonds (int add)
	{
		if (ChangeCurrency (add, CurrencyTypes.Diamonds)) {
            if (App.m_Instance)
                App.m_Instance.Get<HUD> ().RefreshDiamondValue (false);
			if (App.m_Instance)
                App.m_Instance.Get<Notifications>().CheckNotifications();

			return true;
		}

		return false;
	}

    /// <summary>
    /// Refuses any change that would leave the balance below zero and leaves it untouched. With a
    /// balance of 10, adding -15 returns false, while adding -10 sets 0 and returns true.
    /// </summary>
    public static bool ChangeCurrency(int add, CurrencyTypes type)
    {
        if (GetCurrencyCount(type) + add < 0)
            return false;

        m_StateData.Currencies.FirstOrDefault(x => x.key == type.ToString()).value += add;
        return true;
    }

    public static int GetDiamondCount()
    {
        return GetCurrencyCount(CurrencyTypes.Diamonds);
    }

	/// <summary>
	/// Linear search by config id; an item never recorded counts as 0.
	/// </summary>
	public static int GetItemCount(string key)
	{
		for (int i = 0; i < m_StateData.Items.Count; i++)
		{
			if (m_StateData.Items [i].itemConfigId == key)
			{
				return m_StateData.Items [i].quantity;
			}
		}

		return 0;
	}

	/// <summary>
	/// Adds to the first matching record. Otherwise it appends a new record, not in use, holding
	/// the given amount, so a later GetItemCount finds it.
	/// </summary>
	public static void IncreaseItemCount(string key, int amount)
	{
		for (int i = 0; i < m_StateData.Items.Count; i++)
		{
			if (m_StateData.Items [i].itemConfigId == key)
			{
				m_StateData.Items [i].quantity += amount;
                return;
			}
		}


        ItemStateItems item = new ItemStateItems();
        item.itemConfigId = key;
        item.inUse = false;
        item.quantity = amount;

        m_StateData.Items.Add(item);
	}

	/// <summary>
	/// An unknown key changes nothing. Unlike IncreaseItemCount, every matching record is
	/// decreased, not just the first.
	/// </summary>
	public void DecreaseItemCount(string key, int amount)
	{
		for (int i = 0; i < m_StateData.Items.Count; i++)
		{
			if (m_StateData.Items [i].itemConfigId == key)
			{
				m_StateData.Items [i].quantity -= amount;
			}
		}
	}

	/// <summary>
	/// Item prices come from the config item whose id matches. costs is the main price;
	/// alternativeCosts is a second price with its own currency key.
	/// </summary>
	public static int GetItemPrice(string key)
	{
		return m_ConfigData.Items.Items.FirstOrDefault (x => x.id == key).costs.value;
	}

	public static int GetItemAlternativePrice(string key)
	{
		return m_ConfigData.Items.Items.FirstOrDefault (x => x.id == key).alternativeCosts.value;
	}

	/// <summary>
	/// Returns the currency key of the alternative cost rather than its amount.
	/// </summary>
	public static string GetItemAlternativePriceType(string key)
	{
		return m_ConfigData.Items.Items.FirstOrDefault (x => x.id == key).alternativeCosts.key;
	}

	/// <summary>
	/// The first matching record decides; an item with no record counts as not in use.
	/// </summary>
	public static bool IsItemInUse(string key)
	{
		for (int i = 0; i < m_StateData.Items.Count; i++)
		{
			if (m_StateData.Items [i].itemConfigId == key)
			{
				return m_StateData.Items [i].inUse;
			}
		}

		return false;
	}

	/// <summary>
	/// Sets the flag on every matching record; an unknown key adds nothing.
	/// </summary>
	public void SetItemInUse(string key, bool value)
	{
		for (int i = 0; i < m_StateData.Items.Count; i++)
		{
			if (m_StateData.Items [i].itemConfigId == key)
			{
				m_StateData.Items [i].inUse = value;
			}
		}
	}

    
	public static string GetContinuePriority()
	{
		return m_ConfigData.LevelFail.ContinuePriority;
	}

	public static int GetContinuePrice()
	{
        return m_ConfigData.LevelFail.ContinuePrice;
	}

    /// <summary>
    /// Passes LevelToUnlock minus one, so a value of 5 checks level 4. ChangeLevelData watches that
    /// same level to trigger the HUD effect.
    /// </summary>
    public bool IsRabbitHoleEnabled()
    {
        return !Get<Levels>().IsLevelLocked(m_ConfigData.RabbitHole.LevelToUnlock - 1);
    }

    //for the endless level
    public int GetEndlessDistanceRecord()
    {
        return m_StateData.RabbitHole.DistanceRecord;
    }

    public void SetEndlessDistanceRecord(int distance)
    {
        m_StateData.RabbitHole.DistanceRecord = distance;
    }

    //for the endless level
    public DateTime GetEndlessLastPlayed()
    {
        //the format we need is "yyyy MM dd HH mm ss"
        string[] parts = m_StateData.RabbitHole.LastPlayed.Split(' ');
        int[] intParts = new int[parts.Length];

        //convert to int
        for (int i = 0; i < parts.Length; i++)
        {
            intParts[i] = int.Parse(parts[i]);
        }

        // The six space-separated numbers map in order to year, month, day, hour, minute and
        // second, the order SetEndlessLastPlayed writes them in.
        return new DateTime(intParts[0], intParts[1], intParts[2], intParts[3], intParts[4], intParts[5]);
    }

    //for the endless level
    public void SetEndlessLastPlayed(DateTime date)
    {
        //the date we set will have the format "yyyy MM dd HH mm ss"
        m_StateData.RabbitHole.LastPlayed = date.ToString("yyyy MM dd HH mm ss");
    }

    //for the endless level
    public static TimeSpan GetEndlessCooldownTime()
    {
        // Parses the config string as a TimeSpan, so "01:30:00" gives 90 minutes.
        return TimeSpan.Parse(m_ConfigData.RabbitHole.CooldownTime);
    }

    /// <summary>
    /// CharLevels is indexed by the PowerUps enum value of the power-up.
    /// </summary>
    public static void SetPowerUpLevel(string charID, PowerUps powerupID, int lvl)
    {
        m_StateData.PowerUpState.Levels.FirstOrDefault(x => x.id == charID)
            .CharLevels[(int)powerupID] = lvl;
    }

    public static void IncreasePowerUpLevel(string charID, PowerUps powerupID)
    {
        m_StateData.PowerUpState.Levels.FirstOrDefault(x => x.id == charID)
            .CharLevels[(int)powerupID] ++;
    }

	public static int GetCurrentPowerUpLevel(string charID, PowerUps powerupID)
	{
		int lvl = m_StateData.PowerUpState.Levels.FirstOrDefault(x => x.id == charID)
			.CharLevels[(int)powerupID];

		// A stored 0 means the level was never set. The first configured level
		// (PowerLevels[0].Level) is used instead and written back, so later reads see it directly;
		// for example, a stored 0 with a first configured level of 1 returns 1 and saves 1.
		if(lvl == 0)
		{
			lvl = m_ConfigData.PowerUp.PowerUpItems.FirstOrDefault(x => x.id == charID + "_" + powerupID)
				.PowerLevels[0].Level;

			SetPowerUpLevel(charID, powerupID, lvl);
		}

		return lvl;
	}

    public static int GetMaximumPowerUpLevel(string charID, PowerUps powerupID)
    {
        PowerUpConfigItems powerUpConfig = m_ConfigData.PowerUp.PowerUpItems.FirstOrDefault(x => x.id == charID + "_" + powerupID);

        // The last PowerLevels entry defines the maximum level.
        return powerUpConfig.PowerLevels[powerUpConfig.PowerLevels.Length - 1].Level;
    }

    public static int GetUpgradePowerUpGoldPrice(string charID, PowerUps powerupID)
    {
		int level = GetCurrentPowerUpLevel(charID, powerupID);
        // The current level number is used directly as the PowerLevels index, so at level 1 the
        // price comes from PowerLevels[1], the entry after the first.
        return m_ConfigData.PowerUp.PowerUpItems.FirstOrDefault(x => x.id == charID + "_" + powerupID)
            .PowerLevels[level].Costs.value;
    }

    /// <summary>
    /// Same index rule as the gold price, but it reads AlternativeCosts.
    /// </summary>
    public static int GetUpgradePowerUpDiamondPrice(string charID, PowerUps powerupID)
    {
		int level = GetCurrentPowerUpLevel(charID, powerupID);
		return m_ConfigData.PowerUp.PowerUpItems.FirstOrDefault(x => x.id == charID + "_" + powerupID)
			.PowerLevels[level].AlternativeCosts.value;
    }

    /// <summary>
    /// Total duration is BaseDuration plus the DurationPlus of the entry whose Level equals level,
    /// found by value rather than by index; a base of 5 with DurationPlus 2 gives 7.
    /// </summary>
    public static float GetLevelDuration(string charID, PowerUps powerupID, int level)
    {
        PowerUpConfigItems powerUpConfig = m_ConfigData.PowerUp.PowerUpItems.FirstOrDefault(x => x.id == charID + "_" + powerupID);

        return powerUpConfig.BaseDuration +
            powerUpConfig.PowerLevels.FirstOrDefault(x=>x.Level==level).DurationPlus;
    }

	public float GetCurrentLevelDuration(string charID, PowerUps powerupID)
    {
        int level = GetCurrentPowerUpLevel(charID, powerupID);
        return GetLevelDuration(charID, powerupID, level);
    }

    /// <summary>
    /// Surprise box entries are matched by their SurprizeBoxContent enum name.
    /// </summary>
    public static int GetSurprizeBoxProbability(SurprizeBoxContent type)
    {
		return m_ConfigData.SurprizeBox.SurprizeBoxItems.FirstOrDefault (x => x.id == type.ToString ()).Probability;
    }

	public static int GetSurprizeBoxCount(SurprizeBoxContent type)
	{
		return m_ConfigData.SurprizeBox.SurprizeBoxItems.FirstOrDefault(x => x.id == type.ToString()).Count;
	}

    /// <summary>
    /// These gem store getters index GemStoreItems directly by id.
    /// </summary>
    public static int GetGemStoreDiamondCount(int id)
    {
            return m_ConfigData.GemStore.GemStoreItems[id].DiamondCount;
    }

    public static string GetGemStorePrice(int id)
    {
            return m_ConfigData.GemStore.GemStoreItems[id].Price;
    }

    public static int GetGemStoreRibbonType(int id)
    {
            return m_ConfigData.GemStore.GemStoreItems[id].RibbonType;
    }

    public static int GetGemStoreDiscountType(int id)
    {            
            return m_ConfigData.GemStore.GemStoreItems[id].DiscountType;
    }

    public static string GetGemStoreRibbonText(int id)
    {
            return m_ConfigData.GemStore.GemStoreItems[id-1].RibbonText;
    }
    
    public static string GetGemStoreDiscountText(int id)
    {
       return m_ConfigData.GemStore.GemStoreItems[id-1].DiscountText;
    }

    /// <summary>
    /// Gold store entries are indexed directly by id; DiamondsPrice is the cost in diamonds.
    /// </summary>
    public static int GetGoldStoreCoinCount(int id)
    {
        return m_ConfigData.GoldStore.GoldStoreItems[id].CoinCount;
    }

    public static int GetGoldStorePrice(int id)
    {
        return m_ConfigData.GoldStore.GoldStoreItems[id].DiamondsPrice;
    }

    /// <summary>
    /// Returns the task config whose id equals the TaskAction name, or null when none matches.
    /// </summary>
    public static DailyTaskConfigItem GetDailyTask(TaskAction action)
    {
        return m_ConfigData.DailyTasks.DailyTaskItems.FirstOrDefault(x => x.id == action.ToString());
    }

    /// <summary>
    /// Ids 0 to 3 pick Task0 to Task3, and other ids are ignored. The list reference itself is
    /// stored, so later changes to that list show up in the saved state.
    /// </summary>
    public void SaveDailyTasksValues(int id, List<int> values)
	{
		switch (id) {
		case 0:
			m_StateData.DailyTask.Task0 = values;
			break;
		case 1:
			m_StateData.DailyTask.Task1 = values;
			break;
		case 2:
			m_StateData.DailyTask.Task2 = values;
			break;
		case 3:
			m_StateData.DailyTask.Task3 = values;
			break;
		}
	}

	public List<int> GetDailyTasksValues(int id)
	{
		switch (id) {
		case 0:
			return m_StateData.DailyTask.Task0;
		case 1:
			return m_StateData.DailyTask.Task1;
		case 2:
			return m_StateData.DailyTask.Task2;
		case 3:
			return m_StateData.DailyTask.Task3;
		}

		// Any id outside 0 to 3 falls back to Task0.
		return m_StateData.DailyTask.Task0;
	}

	/// <summary>
	/// Stored in the "yyyy MM dd HH mm ss" form, which GetRecievedDailyQuestTime splits back into
	/// six numbers.
	/// </summary>
	public void SetRecievedDailyQuestTime()
	{
		m_StateData.DailyTask.LastPlayed = DateTime.Now.ToString("yyyy MM dd HH mm ss");
	}

    public DateTime GetRecievedDailyQuestTime()
	{
        //the format we need is "yyyy MM dd HH mm ss"
        string[] parts = m_StateData.DailyTask.LastPlayed.Split(' ');
        int[] intParts = new int[parts.Length];

        //convert to int
        for (int i = 0; i < parts.Length; i++)
        {
            intParts[i] = int.Parse(parts[i]);
        }

        // Same six-field order as GetEndlessLastPlayed: year, month, day, hour, minute, second.
        return new DateTime(intParts[0], intParts[1], intParts[2], intParts[3], intParts[4], intParts[5]);
    }

	public int GetCurrentHealth()
	{
		if (m_StateData.LivesAndConfig == null)
		{
			return 3;
		}

		return m_StateData.LivesAndConfig.CurrentHealth;
	}

	/// <summary>
	/// Returns the value just stored.
	/// </summary>
	public int SetCurrentHealth(int health)
	{
		return m_StateData.LivesAndConfig.CurrentHealth = health;
	}

    public static int GetMaxHealthCount()
    {
        return m_ConfigData.Lives.MaxLives;
    }

    public static int GetCooldownTime()
    {
        return m_ConfigData.Lives.Lives1RecoveryTimeMin;
    }

    public static int GetRecoveryPrice()
    {
        return m_ConfigData.Lives.LivesDialog_LivesFullDiamondsPrice;
    }

    public static DateTime GetLastLevelFailedTime()
    {
        if (m_StateData.LivesAndConfig == null)
        {
            return DateTime.Now;
        }

		//the format we need is "yyyy MM dd HH mm ss"
		string[] parts = m_StateData.LivesAndConfig.LastLevelFailedTime.Split (' ');
		int[] intParts = new int[parts.Length];

		//convert to int
		for (int i = 0; i < parts.Length; i++)
		{
			intParts [i] = int.Parse (parts [i]);
		}

		// Same six-field order that SetLastLevelFailedTime writes.
		return new DateTime (intParts [0], intParts [1], intParts [2],
			intParts [3], intParts [4], intParts [5]);
    }

    public void SetLastLevelFailedTime()
    {
		//the date we set will have the format "yyyy MM dd HH mm ss"
		m_StateData.LivesAndConfig.LastLevelFailedTime = DateTime.Now.ToString ("yyyy MM dd HH mm ss");
    }

	/// <summary>
	/// Never returns null. An unknown id gets a new record with 0 gold, appended to the saved
	/// state, so even reads can grow the Levels list.
	/// </summary>
	public static LevelsStateData GetLevelData(int id)
    {
        LevelsStateData data = m_StateData.Levels.FirstOrDefault(x => x.id == id);

        if (data == null)
        {
            data = new LevelsStateData();
            data.id = id;
			data.currenciesEarned = new Currency ("Gold", 0);
            m_StateData.Levels.Add(data);
        }

        return data;
    }

	public void ChangeLevelData(int level, int stars, int coins, int locked, MatchStatus finished)
    {
        LevelsStateData data = GetLevelData(level);

        // Sets the rabbit hole effect flag only when the level before LevelToUnlock moves from
        // below Won to Won or better, so replaying an already won level does not repeat it.
        if ((level == (m_ConfigData.RabbitHole.LevelToUnlock - 1)) &&
           (data.status < (int)MatchStatus.Won) && (finished >= MatchStatus.Won))
        {
            Get<HUD>().m_NowMakeEffectsOnAppearingRabbitHole = true;
        }

        data.id = level;
        data.stars = stars;
        data.score = stars;
        data.status = (int)finished;
        // The coins replace the earned amount rather than adding to it.
        data.currenciesEarned = new Currency("Gold", coins);
    }

    /// <summary>
    /// Word length depends on the level index in tens: 0 to 9 give 3 letters, 10 to 49 give 4, and
    /// 50 or more give 5, so index 23 gives 4. A customLevelId other than -1 overrides the current
    /// level.
    /// </summary>
    public string GetRandomWord(int customLevelId = -1)
    {
    	int levelIndex = App.m_Instance.Get<LevelGeneration>().GetLevelIndex();

		if (customLevelId != -1)
		{
			levelIndex = customLevelId;
		}

        int wordLength = 5;

        switch (levelIndex / 10)
        {
            case 0:
                wordLength = 3;
                break;
            case 1:
                wordLength = 4;
                break;
            case 2:
                wordLength = 4;
                break;
            case 3:
                wordLength = 4;
                break;
            case 4:
                wordLength = 4;
                break;
            default:
                wordLength = 5;
                break;
        }

        // Random.Range with int arguments excludes the maximum, so any index of the filtered list
        // can be picked.
        List<string> acceptableWords = m_ConfigData.LetterCollecting.Words.Where(t => t.Length == wordLength).ToList();
        int wordIndex = UnityEngine.Random.Range(0, acceptableWords.Count);

        return acceptableWords [wordIndex];
    }

    public bool IsNowAnyTutorialEnabled()
    {
        return (m_CurrentNavigationTutorialMode != NavigationOrder.Nothing);
    }

    /// <summary>
    /// The RabbitHole tutorial slot doubles as the level 1 intro flag.
    /// </summary>
    public static bool IsLvl1IntroFallToChairDone()
    {
        return m_StateData.TutorialNavigationCompleted.Contains((int)NavigationOrder.RabbitHole);
    }

    public static void SetLvl1IntroFallToChairDone(bool value)
    {
    	if (value == true)
			{
			    m_StateData.TutorialNavigationCompleted.Add((int)NavigationOrder.RabbitHole);
			}
			else
			{
			    m_StateData.TutorialNavigationCompleted.Remove((int)NavigationOrder.RabbitHole);
			}
	}

    /// <summary>
    /// Notification checks gate the four menu tutorials, while Nothing and RabbitHole count as
    /// available. Returns true only when the tutorial is available and not yet completed.
    /// </summary>
    public bool ShouldICompleteTutorialNavigation(NavigationOrder forElement)
    {
        bool isAvailableForMe = true;
        switch (forElement)
        {
            case NavigationOrder.Characters:
            isAvailableForMe = Get<Notifications>().IsNewCharacterAvailable();
            break;
            case NavigationOrder.Collections:
            isAvailableForMe = Get<Notifications>().IsNewCollectionAvailable();
            break;
            case NavigationOrder.DailyTasks:
            isAvailableForMe = Get<Notifications>().IsNewDailyTaskRewardAvailable();
            break;
            case NavigationOrder.PowerUps:
            isAvailableForMe = Get<Notifications>().IsNewPowerUpAvailable();
            break;
        }

        return (isAvailableForMe && // there is a notification for the tutorial - maybe its because a new load for a character, new char is available.
                !m_StateData.TutorialNavigationCompleted.Contains((int)forElement)); // it is incomplete - show tutorial
    }

    /// <summary>
    /// Appends the enum's int value without checking for duplicates; Contains still works if the
    /// value is added twice.
    /// </summary>
    public static void SetTutorialNavigationCompleted(NavigationOrder forElement)
    {
        m_StateData.TutorialNavigationCompleted.Add((int)forElement);
    }
}
