/*
 * Keeps the notification signs of four navigation categories (character, power-up, collection and
 * daily task) in line with what the player can afford or claim. Init finds, for each category, the
 * sign on its navigation button and the matching sign inside each of four dialogs, so the HUD and
 * those dialogs must already exist. CheckNotifications runs on Init and every Reset and shows or
 * hides each list from the availability checks. Those checks also tell the matching dialog which
 * entry to mark. HideSign clears the signs of one category, or the single more-apps sign.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Notifications : MainComponent
{
	/// <summary>
	/// Each list holds five entries in this order: the category's navigation-button sign, then its
	/// sign in the character, power-up, collection and daily-task dialogs.
	/// </summary>
	private List<GameObject> 	m_CharacterSign 	= new List<GameObject>();
	private List<GameObject> 	m_PowerUpSign 		= new List<GameObject>();
	private List<GameObject> 	m_CollectionSign 	= new List<GameObject>();
	private List<GameObject> 	m_DailyTaskSign 	= new List<GameObject>();

	private GameObject 			m_MoreAppsSign 		= null;
	/// <summary>
	/// Together with NewDay.IsNewDay, decides in IsMoreAppsAvailable whether more apps counts as
	/// available.
	/// </summary>
	public bool					m_Watched			= false;

	public override void Init()
	{
		base.Init ();
		FindNotificationSigns ();
		CheckNotifications ();
	}

	public override void Reset()
	{
		CheckNotifications();
	}

	public void CheckNotifications()
	{
		// Loops up to NavigationButton.Type.COUNT, which must not exceed the five entries per
		// list; every check is run again for each entry, so its calls into the dialogs repeat too.
		for (int i = 0; i < (int)NavigationButton.Type.COUNT; i++) 
		{
			m_CharacterSign[i].SetActive(IsNewCharacterAvailable());
			m_PowerUpSign[i].SetActive(IsNewPowerUpAvailable());
			m_CollectionSign[i].SetActive(IsNewCollectionAvailable());
			m_DailyTaskSign[i].SetActive(IsNewDailyTaskRewardAvailable());
		}
	}

	public void HideSign(int index)
	{
		// MORE_APPS has a single sign; other indices hide every entry of their list, and an index
		// that matches no case changes nothing.
		if (index == (int)NavigationButton.Type.MORE_APPS) 
		{
			m_MoreAppsSign.SetActive(false);
		}
		else
		{
			for(int i = 0; i < (int)NavigationButton.Type.COUNT; i++)
			{
				switch(index)
				{
				case (int)NavigationButton.Type.CHARACTER:
					m_CharacterSign[i].SetActive(false);
					break;
				case (int)NavigationButton.Type.POWER_UP:
					m_PowerUpSign[i].SetActive(false);
					break;
				case (int)NavigationButton.Type.COLLECTION:
					m_CollectionSign[i].SetActive(false);
					break;
				case (int)NavigationButton.Type.DAILY_TASK:
					m_DailyTaskSign[i].SetActive(false);
					break;
				}
			}
		}
	}

	private void FindNotificationSigns()
	{
        // Called from Init, so the HUD and all four dialogs must be reachable through Get and have
        // their Notification children by then.
        m_MoreAppsSign = Get<HUD>().GetMoreAppsButton().transform.Find("Notification").gameObject;

        m_CharacterSign.Add (Get<DialogCharacterSelection> ().GetNavigationButton ().transform.Find ("Notification").gameObject);
		m_CharacterSign.Add (Get<DialogCharacterSelection> ().GetDialogObject ().transform.Find ("Character/Notification").gameObject);
		m_CharacterSign.Add (Get<DialogPowerUp> ().GetDialogObject ().transform.Find ("Character/Notification").gameObject);
		m_CharacterSign.Add (Get<DialogCollections> ().GetDialogObject ().transform.Find ("Character/Notification").gameObject);
		m_CharacterSign.Add (Get<DialogDailyTasks> ().GetDialogObject ().transform.Find ("Character/Notification").gameObject);
		
		m_PowerUpSign.Add (Get<DialogPowerUp> ().GetNavigationButton ().transform.Find ("Notification").gameObject);
		m_PowerUpSign.Add (Get<DialogCharacterSelection> ().GetDialogObject ().transform.Find ("PowerUp/Notification").gameObject);
		m_PowerUpSign.Add (Get<DialogPowerUp> ().GetDialogObject ().transform.Find ("PowerUp/Notification").gameObject);
		m_PowerUpSign.Add (Get<DialogCollections> ().GetDialogObject ().transform.Find ("PowerUp/Notification").gameObject);
		m_PowerUpSign.Add (Get<DialogDailyTasks> ().GetDialogObject ().transform.Find ("PowerUp/Notification").gameObject);
		
		m_CollectionSign.Add (Get<DialogCollections> ().GetNavigationButton ().transform.Find ("Notification").gameObject);
		m_CollectionSign.Add (Get<DialogCharacterSelection> ().GetDialogObject ().transform.Find ("Collection/Notification").gameObject);
		m_CollectionSign.Add (Get<DialogPowerUp> ().GetDialogObject ().transform.Find ("Collection/Notification").gameObject);
		m_CollectionSign.Add (Get<DialogCollections> ().GetDialogObject ().transform.Find ("Collection/Notification").gameObject);
		m_CollectionSign.Add (Get<DialogDailyTasks> ().GetDialogObject ().transform.Find ("Collection/Notification").gameObject);
		
		m_DailyTaskSign.Add (Get<DialogDailyTasks> ().GetNavigationButton ().transform.Find ("Notification").gameObject);
		m_DailyTaskSign.Add (Get<DialogCharacterSelection> ().GetDialogObject ().transform.Find ("DailyTasks/Notification").gameObject);
		m_DailyTaskSign.Add (Get<DialogPowerUp> ().GetDialogObject ().transform.Find ("DailyTasks/Notification").gameObject);
		m_DailyTaskSign.Add (Get<DialogCollections> ().GetDialogObject ().transform.Find ("DailyTasks/Notification").gameObject);
		m_DailyTaskSign.Add (Get<DialogDailyTasks> ().GetDialogObject ().transform.Find ("DailyTasks/Notification").gameObject);
	}
	
	public bool IsNewCharacterAvailable()
	{
		List<string> playerIds = new List<string>();
		playerIds.Add("Character_Alice");
		playerIds.Add("Character_MadHatter");
		playerIds.Add("Character_Queen");
		playerIds.Add("Character_Cat");
		// The length of Prefabs.m_Players must not exceed the four ids listed. A character counts
		// if it is unowned and the player holds at least its alternative price in its alternative
		// currency; only the first such character is marked in the dialog.
		for(int i = 0; i < Get<Prefabs>().m_Players.Length; i++)
		{
			if(Defaults.GetItemCount(playerIds[i]) == 0)
			{
				string alternativePriceType = Defaults.GetItemAlternativePriceType(playerIds[i]);
				if(Get<Defaults>().GetCurrencyCount(alternativePriceType) >= Defaults.GetItemAlternativePrice(playerIds[i]))
				{
					Get<DialogCharacterSelection>().SetNotificationEnabled(true, i);
					return true;
				}
			}
		}
		return false;
	}
	
	public bool IsNewPowerUpAvailable()
	{
		// Checks every power-up from Magnet to Size for the current character; one that can be
		// paid in gold or diamonds and is below its maximum level counts.
		for(PowerUps powerUp = PowerUps.Magnet; powerUp <= PowerUps.Size; powerUp++)
		{
			// Only the first power-up that qualifies is marked in the power-up dialog, and the
			// search stops there.
			string characterId = Get<DialogCharacterSelection>().GetCurrentCharacterID();
			if(Defaults.GetUpgradePowerUpGoldPrice(characterId, powerUp) <= Defaults.GetCoinCount() || 
			   Defaults.GetUpgradePowerUpDiamondPrice(characterId, powerUp) <= Defaults.GetDiamondCount())
			{
				if(Defaults.GetMaximumPowerUpLevel(characterId, powerUp) > Defaults.GetCurrentPowerUpLevel(characterId, powerUp))
				{
					Get<DialogPowerUp>().SetNotificationEnabled(true, (int)powerUp);
					return true;
				}
			}
		}
		return false;
	}
	
	public bool IsNewCollectionAvailable()
	{
		// Marks the first full collection among Constants.m_CollectionCount and stops there.
		for(int i = 0; i < Constants.m_CollectionCount; ++i)
		{
			if(Get<DialogCollections>().m_Collections[i].IsFullCollection())
			{
				Get<DialogCollections>().SetNotificationEnabled(true, i);
				return true;
			}
		}
		return false;
	}
	
	private bool IsMoreAppsAvailable()
	{
		return NewDay.IsNewDay() && !m_Watched;
	}
	public bool IsNewDailyTaskRewardAvailable()
	{
		return Get<DialogDailyTasks> ().CanRecieveReward ();
	}
}
