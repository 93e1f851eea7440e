/*
 * Runs the power-up upgrade dialog. Each of the four power-ups can be bought up a level with gold
 * or diamonds for the currently selected character, and the method also drives the same rows
 * inside an external parent transform. Init finds the dialog and wires the buy buttons once.
 * ShowDialog then refreshes everything through ApplyData, which runs ReactivateButtons,
 * UpdatePriceAndDuration and SetPowerUpsColors in that order. The buy methods spend currency
 * through Defaults, raise the level and log analytics. When a purchase is made inside an external
 * parent, only that parent is refreshed, not the main dialog.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using TabTale.Plugins.PSDK;


public class DialogPowerUp:DialogSideTransitionComponentBase
{
	/// <summary>
	/// Indexed by (int)PowerUps for the analytics item names, so its order must match the enum's
	/// first four members.
	/// </summary>
	string[] m_PowerUpNames = new string[]{ "Magnet", "SkyBoots", "Shield", "DoubleSize" };

	/// <summary>
	/// Level pip images for each power-up in the main dialog, filled by FindPowerUpButtons and read
	/// by SetPowerUpsColors.
	/// </summary>
	Dictionary<PowerUps, List<Image>> m_PowerUpLevels = new Dictionary<PowerUps, List<Image>>();
	
	public DialogPowerUp()
	{
	}

	public override void Init()
	{
		// The dialog and navigation lookups must run before FindPowerUpButtons, which searches
		// under m_Dialog.
		FindDialog("PowerUp", "DIALOGS/");
		FindNavigation("PowerUp", "HUD/Navigation/");

		FindScrollObject("ScrollRect");
		FindPowerUpButtons();

		base.Init();
	}
	
	public override void		ShowDialog(bool value)
	{

		// Opening an already open dialog does nothing, so the transition is not replayed.
		if(value == true && IsOpened ())
		{
			return;
		}



		// The slide-in is used only when none of the character, collections or daily-task dialogs
		// is open; otherwise the else branch shows it at once with its anchor tween disabled.
		if (value == true && !this.Get<DialogCharacterSelection>().IsOpened() && !this.Get<DialogCollections>().IsOpened() && !this.Get<DialogDailyTasks>().IsOpened()) {
			TransitionWindow (true, true, true);
		} else if (value == false && IsOpened () && GetDialogObject ().activeInHierarchy) {
			TransitionWindow (false, true, true);
		} else {
			m_Dialog.GetComponent<TweenAnchorPosition> ().enabled = false;
			base.ShowDialog (value);
		}

		if(value == true)
		{
			this.Get<Notifications>().HideSign((int)NavigationButton.Type.POWER_UP);
			m_CloseButton.gameObject.SetActive(true);
		}else
		{
			// The close button is hidden after 0.5 s rather than at once, presumably to match the
			// slide-out.
			StartCoroutine(this.Get<Prefabs>().DeactivateAfterTime(m_CloseButton, 0.5f));
		}

		// Data is refreshed on both open and close.
		ApplyData();
		ScrollToNotableContent();
	}

	/// <summary>
	/// For each power-up, collects the pip images under Power&lt;name&gt;/Levels and binds the two
	/// buy buttons; the child names are built from the enum member's name.
	/// </summary>
	void FindPowerUpButtons()
	{
		Transform powers = m_Dialog.transform.Find("ScrollRect/PowerUps");

		for(PowerUps i = PowerUps.Magnet; (int)i < 4; i++)
		{
			// Copies the loop variable so each lambda captures its own power-up; the for-loop
			// variable is shared across iterations, so capturing i directly would give every
			// button the value after the loop.
			PowerUps powerUp = i;
			m_PowerUpLevels[i] = new List<Image>();
			
			Transform levels = powers.transform.Find("Power" + i + "/Levels");
			m_PowerUpLevels[i].AddRange(levels.Cast<Transform>().Select(t =>t.GetComponent<Image>()).ToArray());
			
			Button goldButton = powers.transform.Find("Power" + i + "/BuyGold").GetComponent<Button>();
			// Clearing first keeps repeated Init calls from stacking duplicate purchase handlers.
			goldButton.onClick.RemoveAllListeners();
			goldButton.onClick.AddListener(() => BuyWithGold(powerUp, null));
			
			Button diamondButton = powers.transform.Find("Power" + i + "/BuyDiamonds").GetComponent<Button>();
			diamondButton.onClick.RemoveAllListeners();
			diamondButton.onClick.AddListener(() => BuyWithDiamonds(powerUp, null));
		}
	}

	/// <summary>
	/// Colours each power-up's pips: index j is filled when j &lt;= current level. Without a
	/// parent, it uses the main dialog's cached images with green fill. With a parent, it collects
	/// that parent's images, rebinds its buttons to pass the parent on, and uses red fill.
	/// </summary>
	public void SetPowerUpsColors(Transform useCustomParent = null)
	{ 
		Dictionary<PowerUps, List<Image>> levelImages = m_PowerUpLevels;
			// A non-null Transform converts to true here through Unity's object bool operator.
			if(useCustomParent)
			{
				levelImages = new Dictionary<PowerUps, List<Image>>();
				
				Transform powers = useCustomParent;
				for(PowerUps i = PowerUps.Magnet; (int)i < 4; i++)
				{
					PowerUps powerUp = i;
					levelImages.Add(i,new List<Image>());
					
					Transform levels = powers.transform.Find("Power" + i + "/Levels");
					levelImages[i].AddRange(levels.Cast<Transform>().Select(t =>t.GetComponent<Image>()).ToArray());
					
					Button goldButton = powers.transform.Find("Power" + i + "/BuyGold").GetComponent<Button>();
					goldButton.onClick.RemoveAllListeners();
					goldButton.onClick.AddListener(() => BuyWithGold(powerUp, useCustomParent));
					
					Button diamondButton = powers.transform.Find("Power" + i + "/BuyDiamonds").GetComponent<Button>();
					diamondButton.onClick.RemoveAllListeners();
					diamondButton.onClick.AddListener(() => BuyWithDiamonds(powerUp, useCustomParent));
				}
			}
		
		Color filledColor = Color.green;
		if(useCustomParent)
		{
			filledColor = Color.red;
		}
		
		for(PowerUps i = PowerUps.Magnet; (int)i < 4; i++)
		{
			string charID = this.Get<DialogCharacterSelection>().GetCurrentCharacterID();

			int currentPowerUpLevel = Defaults.GetCurrentPowerUpLevel(charID, i);
			
			for(int j = 0; j < levelImages[i].Count; j++)
			{
				levelImages[i][j].color = j <= currentPowerUpLevel?filledColor:Color.white;
				
				// Only for a custom parent, the first empty pip after a filled one turns green to
				// mark the next level. Example: at level 1 with four pips, pips 0 and 1 are red,
				// pip 2 is green and pip 3 is white.
				if(useCustomParent && j > 0 && levelImages[i][j-1].color == filledColor && levelImages[i][j].color == Color.white)
				{
					levelImages[i][j].color = Color.green;
				}
			}
		}

	}

	/// <summary>
	/// Sets the price labels and their affordability colours for each power-up from Magnet through
	/// Size inclusive. In the normal mode it also toggles the Pointer hint on each buy button.
	/// </summary>
	public void UpdatePriceAndDuration(Transform useCustomParent = null, bool setOnlyFirstAvalableToBuy = false)
	{
		Transform powers = m_Dialog.transform.Find("ScrollRect/PowerUps");
		if(useCustomParent)
		{
			powers = useCustomParent;
		}
	
		string charID = this.Get<DialogCharacterSelection>().GetCurrentCharacterID();

		PowerUps minValue = PowerUps.Magnet;
		PowerUps maxValue = PowerUps.Size;
		
		for(PowerUps i = minValue; i <= maxValue; i++)
		{
			bool canBuyDiamond = Defaults.GetDiamondCount() >= Defaults.GetUpgradePowerUpDiamondPrice(charID, i);
			bool canBuyCoins = Defaults.GetCoinCount() >= Defaults.GetUpgradePowerUpGoldPrice(charID, i);

			// In the first-available mode it skips power-ups that are unaffordable or already at
			// maximum level, shows the first remaining one with its current duration and added
			// duration, and returns at the end of that iteration, so only one row is set up.
			if(setOnlyFirstAvalableToBuy)
			{
				if(!((canBuyDiamond || canBuyCoins) && Defaults.GetMaximumPowerUpLevel(charID, i) != Defaults.GetCurrentPowerUpLevel(charID, i)))
					continue;
				
				Debug.Log("SET ACTIVE ZTRUE: " + canBuyDiamond + " " + canBuyCoins + " " + (Defaults.GetMaximumPowerUpLevel(charID, i) == Defaults.GetCurrentPowerUpLevel(charID, i)));
				powers.transform.Find("Power" + i).gameObject.SetActive(true);
				
				
				float currentLevelDuration = this.Get<Defaults>().GetCurrentLevelDuration(charID, i);
				
				int currentLevel = Defaults.GetCurrentPowerUpLevel(charID, i);
				// The next level's duration minus the current one gives the "+ N sec" gain shown
				// to the player.
				currentLevel++;
				float nextLevelDuration = Defaults.GetLevelDuration(charID, i, currentLevel);
				
				Text duration1 = powers.transform.Find("Power" + i + "/DurationText").GetComponent<Text>();
				duration1.text = "duration: " + currentLevelDuration.ToString() + " sec";
				
				Text duration2 = powers.transform.Find("Power" + i + "/IncreaseText").GetComponent<Text>();
				duration2.text = "+ " + (nextLevelDuration - currentLevelDuration).ToString() + " sec";
			}
		
			Text priceText1 = powers.transform.Find("Power" + i + "/BuyGold/Text").GetComponent<Text>();
			priceText1.text = Defaults.GetUpgradePowerUpGoldPrice(charID, i).ToString();
			priceText1.color = canBuyCoins?Color.white:Color.red;
			if(!setOnlyFirstAvalableToBuy)
			{
				powers.transform.Find("Power" + i + "/BuyGold/Pointer").gameObject.SetActive(canBuyCoins);
			}else
			{
				// In the first-available mode it hides the whole gold button when coins are short,
				// instead of only its pointer.
				powers.transform.Find("Power" + i + "/BuyGold").gameObject.SetActive(canBuyCoins);
			}
			if (setOnlyFirstAvalableToBuy) {
				priceText1.gameObject.SetActive(canBuyCoins);
			}
			
			Text priceText2 = powers.transform.Find("Power" + i + "/BuyDiamonds/Text").GetComponent<Text>();
			priceText2.text = Defaults.GetUpgradePowerUpDiamondPrice(charID, i).ToString();
			priceText2.color = canBuyDiamond?Color.white:Color.red;
			if(!setOnlyFirstAvalableToBuy)
			{
				powers.transform.Find("Power" + i + "/BuyDiamonds/Pointer").gameObject.SetActive(canBuyDiamond);
			}else
			{
				powers.transform.Find("Power" + i + "/BuyDiamonds").gameObject.SetActive(canBuyDiamond);
			}
			if(setOnlyFirstAvalableToBuy)
			{
				// In the first-available mode, the diamond button stays visible only when coins
				// cannot pay but diamonds can, so at most one payment option is offered.
				if (!canBuyDiamond || canBuyCoins) {
					powers.transform.Find("Power" + i + "/BuyDiamonds").gameObject.SetActive (false);
				}
			}
			if(setOnlyFirstAvalableToBuy)
				return;
		}
	}
	
	/// <summary>
	/// At or above maximum level, it shows the MaxLevel marker and hides both buy buttons; below
	/// it, the reverse.
	/// </summary>
	void ReactivateButtons()
	{
		string charID = this.Get<DialogCharacterSelection>().GetCurrentCharacterID();
		
		Transform powers = m_Dialog.transform.Find("ScrollRect/PowerUps");
		for(PowerUps i = PowerUps.Magnet; (int)i < 4; i++)
		{
			int currentLevel = Defaults.GetCurrentPowerUpLevel(charID, i);
			int maxLevel = Defaults.GetMaximumPowerUpLevel(charID, i);
			
			powers.transform.Find("Power" + i + "/MaxLevel").gameObject.SetActive(currentLevel >= maxLevel);
			powers.transform.Find("Power" + i + "/BuyGold").gameObject.SetActive(currentLevel < maxLevel);
			powers.transform.Find("Power" + i + "/BuyDiamonds").gameObject.SetActive(currentLevel < maxLevel);
		}
	}

	void ApplyData()
	{
		ReactivateButtons();
		// Runs after ReactivateButtons; in the normal mode it toggles only the Pointer children,
		// so it does not undo the button visibility set there.
		UpdatePriceAndDuration(null, false);
		SetPowerUpsColors(null);

	}
	
	/// <summary>
	/// Clones the power-up's Particle object at its position, activates the copy and destroys it
	/// after 2 seconds, leaving the template itself inactive for reuse.
	/// </summary>
	void ShowEffect(PowerUps powerupID, Transform customServiceCaller = null)
	{
		GameObject particles;
		if(!customServiceCaller)
		{
			particles = m_Dialog.transform.Find("ScrollRect/PowerUps/Power" + powerupID.ToString() + "/Particle").gameObject;
		}else
		{
			particles = customServiceCaller.Find("Power" + powerupID.ToString() + "/Particle").gameObject;
		}
		particles = GameObject.Instantiate(particles, particles.transform.position, Quaternion.identity);
		particles.SetActive(true);
		GameObject.Destroy(particles, 2);
		
		this.Get<Sounds>().PlaySound(SoundClips.PlayerPickUp);
		
	}
	
	/// <summary>
	/// Spends the gold price; on success, raises the level, logs three analytics events and
	/// refreshes the main dialog or the given parent. If coins are short, it opens the gold store,
	/// which reopens this dialog on exit.
	/// </summary>
	public void BuyWithGold(PowerUps powerupID, Transform	customServiceCaller = null)
	{
		this.Get<Sounds>().PlaySound(SoundClips.ButtonClick);
		
		string characterID = this.Get<DialogCharacterSelection>().GetCurrentCharacterID();
		int price = Defaults.GetUpgradePowerUpGoldPrice(characterID, powerupID);

		// The returned flag decides between a purchase and a redirect to the store.
		if(this.Get<Defaults>().ChangeCoins(-price))
		{
			Defaults.IncreasePowerUpLevel(characterID, powerupID);		
			// The level is read after the increase, so the logged item name carries the newly
			// reached level.
			int level = Defaults.GetCurrentPowerUpLevel(characterID, powerupID);
			PsdkSingleton<PSDKWrapper>.Instance.LogNonTimedEvent("Game_Transaction", "ItemPurchase", "PowerUp" + m_PowerUpNames[(int)powerupID]+"_Lvl"+level);
			// Logs the highest unlocked level plus one, not the character's power-up level.
			PsdkSingleton<PSDKWrapper>.Instance.LogNonTimedEvent("Game_Transaction","Level",(Levels.GetMaxUnlockedLevel()+1).ToString());
			PsdkSingleton<PSDKWrapper>.Instance.LogNonTimedEvent("Game_Transaction","PurchasedBy","Coins");
			if(!customServiceCaller)
			{
				ApplyData();
			}else
			{
				SetPowerUpsColors(customServiceCaller);
				// In the external parent, the used button is hidden and the suggester dialog
				// closes after 1 second.
				customServiceCaller.Find("Power" + powerupID + "/BuyGold").gameObject.SetActive(false);
				StartCoroutine(this.Get<DialogSuggesterToBuy>().HideDialog(1.0f));
			}
			this.Get<Notifications>().CheckNotifications();
			ShowEffect(powerupID, customServiceCaller);
		}else
		{
			this.Get<DialogGoldStore>().SetFastClosing();
			this.Get<DialogGoldStore>().SetExitDelegate(() => ShowDialog(true));
			this.Get<DialogGoldStore>().ShowDialog(true);
		}


	}

	/// <summary>
	/// Diamond counterpart of BuyWithGold; it differs in the currency change, the analytics payer
	/// label and in opening the gem store on failure.
	/// </summary>
	public void BuyWithDiamonds(PowerUps powerupID, Transform customServiceCaller = null)
	{
		this.Get<Sounds>().PlaySound(SoundClips.ButtonClick);
		
		string characterID = this.Get<DialogCharacterSelection>().GetCurrentCharacterID();
		int price = Defaults.GetUpgradePowerUpDiamondPrice(characterID, powerupID);

		if(Defaults.ChangeDiamonds(-price))
		{
			Defaults.IncreasePowerUpLevel(characterID, powerupID);		
			
			int level = Defaults.GetCurrentPowerUpLevel(characterID, powerupID);
			PsdkSingleton<PSDKWrapper>.Instance.LogNonTimedEvent("Game_Transaction", "ItemPurchase", "PowerUp" + m_PowerUpNames[(int)powerupID]+"_Lvl"+level);
			PsdkSingleton<PSDKWrapper>.Instance.LogNonTimedEvent("Game_Transaction","Level",(Levels.GetMaxUnlockedLevel()+1).ToString());
			PsdkSingleton<PSDKWrapper>.Instance.LogNonTimedEvent("Game_Transaction","PurchasedBy","Gems");

			if(!customServiceCaller)
			{
				ApplyData();
			}else
			{
				SetPowerUpsColors(customServiceCaller);
				customServiceCaller.Find("Power" + powerupID + "/BuyDiamonds").gameObject.SetActive(false);
				StartCoroutine(this.Get<DialogSuggesterToBuy>().HideDialog(1.0f));
			}
			this.Get<Notifications>().CheckNotifications();
			ShowEffect(powerupID, customServiceCaller);
		}else
		{
			this.Get<DialogGemStore>().SetFastClosing();
			this.Get<DialogGemStore>().SetExitDelegate(() => ShowDialog(true));
			this.Get<DialogGemStore>().ShowDialog(true, true);
		}
	}
}
