/*
 * Runs the finish-line sequence. An entering player loses control and gets a place from Prefabs,
 * then StopPlayer runs as a coroutine. That coroutine sends multiplayer runners to staggered stop
 * points and plays place or photo-finish sounds. It also moves the camera, logs analytics, and
 * shows a finish dialog before resetting level generation. In multiplayer only the main player's
 * coroutine waits for all racers, awards surprise boxes by place and shows the multiplayer dialog.
 * ActivateIntroCharacters arranges the table figures to match the racers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TriggerFinish : CollectableBase
{
	/// <summary>
	/// Static, so shared by all finish triggers; cleared whenever one is enabled and reported as
	/// PowerUpsUsed.
	/// </summary>
	public static int m_FlurryPowerupsUseCount = 0;
	public override void Init()
	{
		// With false, the rabbit and every table figure not matched to a racer are deactivated
		// before base initialization.
		ActivateIntroCharacters(false);
		base.Init();
	}

	protected override void ActionEnter(GameObject player)
	{
		CustomCharacterMotor motor = player.GetComponent<CustomCharacterMotor>();
		motor.SetDisableControlls(true, 2);
		// The place is recorded before the coroutine starts, because StopPlayer reads it through
		// GetPlace.
		App.m_Instance.Get<Prefabs>().AddPlace(player);
		StartCoroutine(StopPlayer(player));
	}

	void OnEnable()
	{
		TriggerFinish.m_FlurryPowerupsUseCount = 0;
	}

	private void DoFlurryEvents(Prefabs prefabs)
	{
		PSDKWrapper.Instance.LogNonTimedEvent("TrackCompletion",
			"RacePosition",
			prefabs.GetPlace(prefabs.GetMainPlayer()).ToString());
		// The reported user level is the highest unlocked level plus one, in this event and in the
		// timed event end below.
		PSDKWrapper.Instance.LogNonTimedEvent("TrackCompletion",
			"UserLevel",
			(Levels.GetMaxUnlockedLevel()+1).ToString());
		PSDKWrapper.Instance.LogNonTimedEvent("TrackCompletion",
			"PowerUpsUsed",
			TriggerFinish.m_FlurryPowerupsUseCount.ToString());
		PSDKWrapper.Instance.LogTimedEventEnd("TrackRaceScene",
			"UserLevel",
			(Levels.GetMaxUnlockedLevel()+1).ToString());
		// trackName stays empty for any kingdom other than 0, 1 and 4.
		string trackName = string.Empty;
		switch(App.m_Instance.Get<MultiplayerGeneration>().GetKingdom())
		{
		case 0: trackName = "FlowerKingdom";
			break;
		case 1: trackName = "DarkForest";
			break;
		case 4: trackName = "ChessBoard";
			break;
		}
		
		PSDKWrapper.Instance.LogNonTimedEvent("TrackCompletion",
			"TrackName",
			trackName);
	}

	private IEnumerator StopPlayer(GameObject player)
	{
		
		PSDKWrapper.Instance.AddBreadCrumb(App.m_Instance.Get<LevelGeneration>().GetLevelName(false)+"_Start -> TriggerFinish");
		AudioSource audio = null;
		// Only the main player gets applause; for others audio stays null and the final Stop is
		// skipped.
		if(App.m_Instance.Get<Prefabs>().GetMainPlayer() == player)
		{
			audio = App.m_Instance.Get<Sounds>().PlaySoundWithObject(SoundClips.FinishApplause, false);
		}
		
		transform.Find("Table/Rabit").GetComponent<TweenRotation>().enabled = true;
		CustomCharacterMotor motor = player.GetComponent<CustomCharacterMotor>();
		motor.DisableEffects();
		Prefabs prefabs = App.m_Instance.Get<Prefabs>();
		Sounds sounds = App.m_Instance.Get<Sounds>();
		
		bool isMultiplayer = App.m_Instance.Get<Levels>().isPlayingMultiplayer();
		bool isMainPlayer = prefabs.GetMainPlayer() == player;

		if(isMultiplayer)
		{
			int place = prefabs.GetPlace(player);
			Vector3 stopPosition = transform.position;
			// Each runner stops 20 units past the trigger on z, minus 2.5 per place: place 1 stops
			// at +17.5, place 4 at +10.
			stopPosition.z += 20.0f - place * 2.5f;
			motor.RunTo(stopPosition, true);
		}
		if(isMainPlayer)
		{
			App.m_Instance.Get<HUD>().EnablePowerUpAction(false);
			App.m_Instance.Get<HUD>().EnableJump(false);
		}
		
		if(isMultiplayer && isMainPlayer)
		{
			// The 0.2 s pause lets close racers register their places before the comparison; the
			// later 0.3 s wait keeps the total at 0.5 s, matching the other branch.
			float photoFinishWait = 0.2f;
			yield return new WaitForSeconds(photoFinishWait);
			int place = prefabs.GetPlace(player);
			bool isClose = false;
			// A neighbouring place counts as close within 0.2 s. Place 2 at 10.0 s and place 3 at
			// 10.15 s give 9.95 <= 10.0, so the photo-finish sound replaces the place sound. The
			// bounds keep neighbours within places 1 to 4.
			if(place < 4)
			{
				isClose = isClose || (prefabs.IsPlaceTaken(place + 1) && prefabs.GetTime(place + 1)-0.2f <= prefabs.GetTime(place));
			}
			if(place > 1)
			{
				isClose = isClose || (prefabs.IsPlaceTaken(place - 1) && prefabs.GetTime(place - 1)+0.2f >= prefabs.GetTime(place));
			}
			if(isClose)
			{
				sounds.PlaySound(SoundClips.PhotoFinish);
			}
			else
			{
				switch(place)
				{
				case 1:
					sounds.PlaySound(SoundClips.YouWin);
					break;
				case 2:
					sounds.PlaySound(SoundClips.GoodGo);
					break;
				case 3:
					sounds.PlaySound(SoundClips.GoodTry);
					break;
				case 4:
					sounds.PlaySound(SoundClips.GoodTry);
					break;
				}	
			}
			yield return new WaitForSeconds(0.5f-photoFinishWait);	
		}
		else
		{
			yield return new WaitForSeconds(0.5f);	
		}
		
		if(isMainPlayer)
		{
			if(isMultiplayer)
			{
				// Multiplayer locks the camera 15 units past the finish; single player instead
				// keeps only the y part of the look offset.
				App.m_Instance.Get<CameraFollow>().LockOnPoint(transform.position + new Vector3(0, 0, 15));
				App.m_Instance.Get<CameraFollow>().ZoomWithValue(3.6f, false);
			}
			else
			{
				App.m_Instance.Get<CameraFollow>().m_LookOffset = new Vector3(0, App.m_Instance.Get<CameraFollow>().m_LookOffset.y, 0);
				App.m_Instance.Get<CameraFollow>().ZoomWithValue(3.6f, false);	
			}
			
		}
		
		yield return new WaitForSeconds(0.2f);

		if(isMainPlayer)
		{
			Dictionary<string, string> parameters = new Dictionary<string, string>{
				{"Revives", App.m_Instance.Get<DialogFail>().GetNumbOfRevivesInLevel().ToString()},
				{"Level_end", "Completed"}
			};
			PSDKWrapper.Instance.LogTimedEventEnd(App.m_Instance.Get<LevelGeneration>().GetLevelName(true)+"_Duration", parameters);
			PSDKWrapper.Instance.LogNonTimedEvent("Level_Completed_"+App.m_Instance.Get<LevelGeneration>().GetLevelName(false), "Boxes",
			                                      App.m_Instance.Get<DialogSurprizeBox>().GetCollectedBoxCount().ToString());
		}
		if(!isMultiplayer)
			player.GetComponent<CustomCharacterMotor>().SetReady(false);

		yield return new WaitForSeconds(0.5f);

		if(App.m_Instance.Get<Prefabs>().GetMainPlayer() == player)
		{
			ParticleSystem particle = transform.Find("Table/FinishParticle").GetComponent<ParticleSystem>();
			particle.Play();
		}
		if(isMultiplayer)
		{

			if (isMainPlayer)
			{
				// Polls once per second until every racer is in, so the dialog follows the last
				// finisher.
				while(!prefabs.AreAllFinished())
				{
					yield return new WaitForSeconds(1);
				}
				
				yield return new WaitForSeconds(1);
				
				DialogSurprizeBox surprises = App.m_Instance.Get<DialogSurprizeBox>();
				// Box rewards by place: first gets 3, second 2, third 1, any other place none.
				switch(prefabs.GetPlace(prefabs.GetMainPlayer()))
				{
				case 1:
					for(int i = 0; i < 3; ++i)
					{
						surprises.CollectBox();
					}
					break;
				case 2:
					for(int i = 0; i < 2; ++i)
					{
						surprises.CollectBox();
					}
					break;
				case 3:
					for(int i = 0; i < 1; ++i)
					{
						surprises.CollectBox();
					}
					break;
				}
				DoFlurryEvents(prefabs);
				App.m_Instance.Get<DialogFinishMultiplayer>().ShowDialog(true);
				App.m_Instance.Get<LevelGeneration>().Reset();
			}
		}
		else
		{
			yield return new WaitForSeconds(4);
			// A one-time step on the first single-player finish. On Android devices reporting 830
			// MB or less, it saves ShadowsDisabled. It then drops to quality level 0 and turns off
			// shadows on every Light present.
			if(!Defaults.IsLvl1IntroFallToChairDone())
			{
				Defaults.SetLvl1IntroFallToChairDone(true);
				if(Application.platform == RuntimePlatform.Android && SystemInfo.systemMemorySize <= 830)
				{
					PlayerPrefs.SetInt("ShadowsDisabled", 1);
					QualitySettings.SetQualityLevel(0);
					Light[] allLightSources = FindObjectsOfType(typeof(Light)) as Light[];
					Debug.Log("disable shadows in trigger finish: " + allLightSources.Length);
					foreach(Light lightSource in allLightSources)
					{
						lightSource.shadows = LightShadows.None;
					}
				}
			}
			App.m_Instance.Get<DialogFinish>().ShowDialog(true);
			App.m_Instance.Get<LevelGeneration>().Reset();
		}
		if(audio)
		{
			audio.Stop();
		}
		// This runs at the end of every player's coroutine, including non-main multiplayer racers.
		PSDKWrapper.Instance.ClearAllBreradCrumbs(); //End of track
	}

	/// <summary>
	/// The rabbit is reset and shown or hidden by onlyEnable. Each prefab in m_Players is matched
	/// to a spawned player whose name contains the prefab name. A clone named Character_X(Clone)
	/// maps to Table/Character_X and Table/AlicePosition_X. A match on a non-first prefab hides
	/// that figure and moves Character_Alice onto its AlicePosition_ marker. A match on the first
	/// prefab hides Alice. Unmatched prefabs have their figure set to onlyEnable.
	/// </summary>
	public void ActivateIntroCharacters(bool onlyEnable = false)
	{
		transform.Find("Table/Rabit").GetComponent<TweenRotation>().Reset();
		transform.Find("Table/Rabit").gameObject.SetActive(onlyEnable);
		Debug.Log("ActivateIntroCharacters");
		Prefabs prefabs = App.m_Instance.Get<Prefabs>();
		for(int i = 0; i < prefabs.m_Players.Length; ++i)
		{
			bool found = false;
			for(int j = 0; j < prefabs.GetMaxPlayers(); ++j)
			{
				GameObject player = prefabs.GetPlayer(j);
				if(player == null)
				{
					continue;
				}
				
				if(player.name.Contains(prefabs.m_Players[i].name))
				{
					found = true;
					if(i > 0)
					{
						string characterName = player.name.Replace("(Clone)", string.Empty);
						Debug.Log(characterName);
						transform.Find("Table/"+characterName).gameObject.SetActive(false);
						Transform alice = transform.Find("Table/Character_Alice");
						alice.transform.position = transform.Find("Table/"+characterName.Replace("Character_", "AlicePosition_")).position;
						alice.transform.eulerAngles = transform.Find("Table/"+characterName.Replace("Character_", "AlicePosition_")).eulerAngles;
						
					}
					else
					{
						transform.Find("Table/Character_Alice").gameObject.SetActive(false);
					}
				}
			}
			
			if(!found)
			{
				string characterName = prefabs.m_Players[i].name.Replace("(Clone)", string.Empty);
				transform.Find("Table/"+characterName).gameObject.SetActive(onlyEnable);
			}
		}
	}
}
