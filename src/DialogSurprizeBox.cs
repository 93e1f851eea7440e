/*
 * Runs a reward dialog for up to five banked surprise boxes. Gameplay calls CollectBox to bank
 * boxes, and showing the dialog lays them out in a row, sets Time.timeScale to 2 and routes each
 * click to OpenBox. Each open draws a weighted random reward, grants it through Defaults or
 * DialogCollections, and plays a coroutine chain (VisualBoxOpening, EnableBoxCard, DisableMainBox)
 * that pops the box, reveals the reward and flies it to a navigation or coin-bar anchor.
 * m_UnopenedBoxCount is shared: it counts banked boxes before showing and remaining ones after,
 * and reaching zero starts CloseWithDelay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
public class DialogSurprizeBox : DialogComponentBase
{
	/// <summary>
	/// The "Title" object, shown on every show and hidden by the first box tap.
	/// </summary>
	private GameObject m_TapToOpen;
	/// <summary>
	/// Keeps a second OpenAllBoxes run from starting while one is still walking the slots.
	/// </summary>
	private bool m_Opening;

	/// <summary>
	/// Slot i is the child "Box(i+1)". Both arrays hold 5 entries, matching the cap in CollectBox.
	/// </summary>
	private RectTransform[] m_BoxButtons = new RectTransform[5];
	/// <summary>
	/// Set by OpenRandomBox so each slot pays out once; cleared by Reset and ActivateBoxes.
	/// </summary>
	private bool[] m_OpenedBoxes = new bool[5];


	/// <summary>
	/// Extra wait that CloseWithDelay adds after its fixed 4.5 s. The gold roll-up sets it to 0.3,
	/// and it is zeroed once used.
	/// </summary>
	private float m_AdditionalTimeBeforeClosingBox;
	private int m_UnopenedBoxCount;
	/// <summary>
	/// Set by SetToCloseToMenu. CloseWithDelay then fades to the menu instead of hiding the dialog,
	/// and clears the flag.
	/// </summary>
	private bool m_IsClosingToMenu;

	/// <summary>
	/// Targets that DisableMainBox flies rewards to: CharacterCurrency, CollectionItem and Gold
	/// respectively.
	/// </summary>
	private Transform m_CharactersNavLocation;
	private Transform m_CollectionNavLocation;
	private Transform m_CoinsBarLocation;

	/// <summary>
	/// Navigation panel, parked at x = -220 by Reset and slid to 0 by SlideInNavigation.
	/// </summary>
	private Transform m_NavLocation;

	/// <summary>
	/// Lets the hide path restore the time scale only after a show has stored one.
	/// </summary>
	private bool m_HasOldTimeScale;
	private float m_OldTimeScale = 1;

	/// <summary>
	/// ShowDialog(false) runs before FindButtons, so Reset here meets null slots and locations. Its
	/// null checks are what let Init get through.
	/// </summary>
	public override void Init()
	{
		FindDialog("SurprizeBox", "OVERLAY/");
		ShowDialog(false);
		FindButtons();
	}

	/// <summary>
	/// Returns every slot to its closed look: outcomes hidden, box at scale 170 playing Idle,
	/// button visible, and the slot itself at scale zero until ActivateBoxes' tweens grow it.
	/// </summary>
	public override void Reset()
	{
		for (int i = 0; i < m_BoxButtons.Length; i++)
		{
			m_OpenedBoxes[i] = false;
			if(m_BoxButtons[i] != null)
			{
                if (m_BoxButtons[i].transform.Find("ParticleOutcome"))
                    m_BoxButtons[i].transform.Find("ParticleOutcome").gameObject.SetActive(false);
                m_BoxButtons[i].transform.Find("SuprizeBox/Particle").gameObject.SetActive(false);
				m_BoxButtons[i].transform.Find("SuprizeBox").GetComponent<Animation>().Play("Idle");
                m_BoxButtons[i].transform.localScale = Vector3.zero;
				foreach(Transform t in m_BoxButtons[i].transform)
				{
					if(t.name == "SuprizeBox")
					{
						t.localScale = new Vector3(170, 170, 170);
                        t.gameObject.SetActive(true);
					}
					else if(t.name == "Button")
					{
						t.localScale = new Vector3(1, 1, 1);
                        t.gameObject.SetActive(true);
					}
					else
						t.gameObject.SetActive(false);
				}
			}
		}
		// Zeroing here means hiding the dialog drops any boxes left unopened, so CollectBox must
		// bank new ones before the next show.
		m_UnopenedBoxCount = 0;
		if(m_NavLocation && m_NavLocation.GetComponent<TweenAnchorPosition>())
		{
			RectTransform rt = m_NavLocation.GetComponent<RectTransform>();
			// -220 is the exact value SlideInNavigation tests before sliding the panel in.
			rt.anchoredPosition = new Vector2(-220, rt.anchoredPosition.y);
		}
		// Stops a running coin roll-up, so it cannot overwrite the Score text set on the next
		// show.
		if(m_CoinsBarLocation)
			m_CoinsBarLocation.Find("Score").GetComponent<TweenTextNumber>().enabled = false;
		m_AdditionalTimeBeforeClosingBox = 0;
	}

	public override void ShowDialog(bool value)
	{
		Time.timeScale = 1;

		m_DialogOpened = value;
		m_Dialog.SetActive(value);

		if(value)
		{
			m_TapToOpen.SetActive(true);
			Get<Sounds>().PlayMusic(MusicClips.SurprizeMusic);
			Get<Sounds>().PlaySound(SoundClips.SurprizeEnter);

			// DisableMainBox later int.Parse-s this text as the roll-up's start, so it must hold a
			// plain integer.
			m_CoinsBarLocation.Find("Score").GetComponent<Text>().text = Defaults.GetCoinCount().ToString();

			ActivateBoxes();

			Debug.Log("Get<DialogWorldSelection>().IsOpened(): " + Get<DialogWorldSelection>().IsOpened());
			if(Get<DialogWorldSelection>().IsMapEnabled())
				Get<DialogWorldSelection>().TempShowDialog(false);

			// WaitForSeconds runs on scaled time, so at 2 every delay in this class passes in half
			// the real time. For example, CloseWithDelay's 4.5 s takes about 2.25 s. Tweens set to
			// ignoreTimeScale are not sped up.
			m_HasOldTimeScale = true;
			m_OldTimeScale = Time.timeScale;
			Time.timeScale = 2;
		}
		else
		{
			if(m_HasOldTimeScale)
			{
				Time.timeScale = m_OldTimeScale;
				m_HasOldTimeScale = false;
			}

			// Reset runs before the exit delegate, so listeners see cleared slots and a zero box
			// count.
			Reset();
			CallExitDelegate();

			if(!App.m_Instance.m_LoadedLevel)
				Get<DialogWorldSelection>().TempShowDialog(true);
		}
	}

	public void CollectBox()
	{
		// Banks one box, capped at 5 slots. At the cap, every CollectableUnlocker found is
		// deactivated so no more can be picked up.
		m_UnopenedBoxCount++;
		m_UnopenedBoxCount = Mathf.Clamp(m_UnopenedBoxCount, 0, 5);
		if(m_UnopenedBoxCount == 5)
		{
			CollectableUnlocker[] colUnlockers = FindObjectsOfType(typeof(CollectableUnlocker)) as CollectableUnlocker[];
			foreach (CollectableUnlocker cc in colUnlockers)
			{
				cc.gameObject.SetActive(false);
			}
		}
	}
	public void LoseAllBoxes()
	{
		m_UnopenedBoxCount = 0;
	}

	public int GetCollectedBoxCount()
	{
		return m_UnopenedBoxCount;
	}

	/// <summary>
	/// Looks up children by fixed names. A renamed child in the prefab makes Find return null here.
	/// </summary>
	private void FindButtons()
	{
		m_TapToOpen = m_Dialog.transform.Find("Title").gameObject;
		for(int i=0; i < m_BoxButtons.Length; i++)
		{
			GameObject box = m_Dialog.transform.Find("Box" + (i + 1)).gameObject;

			m_BoxButtons[i] = box.GetComponent<RectTransform>();

			// Copying i is needed because a lambda over the loop variable would see its final
			// value, 5, on every button. RemoveAllListeners keeps a repeat call from stacking
			// handlers.
			int boxId = i;
			Button btn = box.transform.FindChild("Button").GetComponent<Button>();
			btn.onClick.RemoveAllListeners();
			btn.onClick.AddListener(() => { OpenBox(boxId);  });
		}

		m_CharactersNavLocation = m_Dialog.transform.Find("Navigation/Character");
		m_CollectionNavLocation = m_Dialog.transform.Find("Navigation/Collection");
		m_CoinsBarLocation = m_Dialog.transform.Find("TotalScore");

		m_NavLocation = m_Dialog.transform.Find("Navigation");
	}

	private void ActivateBoxes()
	{
		for(int i = 0; i < m_UnopenedBoxCount; i++)
		{
			m_BoxButtons[i].anchoredPosition = new Vector2(0, 0);
			// Equals (i - n/2)·400 + 200, which centres the row with 400 units between boxes. With
			// n=3 the x values are -400, 0 and 400; with n=2 they are -200 and 200.
			Vector3 newPosition = new Vector3((m_UnopenedBoxCount / 2f - m_UnopenedBoxCount + i) * 400f + 200f, 0, -200);
			m_BoxButtons[i].GetComponent<TweenAnchorPosition>().to = newPosition;
			// Staggers the boxes' arrival: 0.5, 0.6, 0.7 s, and so on.
			m_BoxButtons[i].GetComponent<TweenAnchorPosition>().delay = 0.5f + i / 10f;

			// Restart the animation on box #i
			UITweener[] uiTweener = m_BoxButtons[i].GetComponents<UITweener>();
			for (int j = 0; j < uiTweener.Length; j++)
			{
				uiTweener[j].Reset();
				uiTweener[j].enabled = true;
			}
		}
		// Only slots 0..n-1 are shown, so open boxes always fill the row from the left.
		for(int i = 0; i < m_BoxButtons.Length; i++)
		{
			m_OpenedBoxes[i] = false;
			m_BoxButtons[i].gameObject.SetActive(i < m_UnopenedBoxCount);
		}
	}

	private void VisualBoxOpening(int i, SurprizeBoxContent type, int index = 0)
	{
		// The outcome child is found by the enum member's name, so renaming a SurprizeBoxContent
		// member breaks this lookup.
		GameObject outcome = m_BoxButtons[i].transform.Find(type.ToString()).gameObject;

		outcome.GetComponents<TweenScale>()[0].Reset();
		outcome.GetComponents<TweenScale>()[0].enabled = true;

		outcome.GetComponent<TweenAnchorPosition>().Reset();
		outcome.GetComponent<TweenAnchorPosition>().enabled = true;

        m_BoxButtons[i].transform.Find("SuprizeBox/Particle").gameObject.SetActive(true);
		// The int Random.Range excludes its upper bound, so this plays "Open1" or "Open2".
		m_BoxButtons[i].transform.Find("SuprizeBox").GetComponent<Animation>().Play("Open" + Random.Range(1,3));
		m_BoxButtons[i].transform.Find(type.ToString()).gameObject.SetActive(true);
		if(type == SurprizeBoxContent.CollectionItem || type == SurprizeBoxContent.CharacterCurrency)
		{
			// Hides every reward child under Coin01, so EnableBoxCard can show only the chosen
			// index.
			Transform reward = m_BoxButtons[i].transform.Find(type.ToString() + "/Coin01");
			for(int k=0; k<reward.childCount; k++)
				reward.GetChild(k).gameObject.SetActive(false);
		}

		
		if(type == SurprizeBoxContent.Gold || type == SurprizeBoxContent.Diamonds) // Things who haven't the surprise box (text output)
		{
			Text t = m_BoxButtons[i].transform.Find(type.ToString() + "/Coin01/Text").GetComponent<Text>();
			// Shows the same amount OpenCurrency granted from GetSurprizeBoxCount.
			t.text = Defaults.GetSurprizeBoxCount(type).ToString();

			// Coin01's grandparent is the box slot, whose SuprizeBox is shrunk after 1 s.
			Transform surpriseBoxOutcome =m_BoxButtons[i].transform.Find(type.ToString() + "/Coin01").parent.parent;
			StartCoroutine(DisableMainBox(surpriseBoxOutcome.FindChild("SuprizeBox").gameObject, 1, outcome));
		}
		else // Something who has two surprise boxes (windows with the content)
		{
			StartCoroutine(EnableBoxCard(m_BoxButtons[i].transform.Find(type.ToString() + "/Coin01"), index));
		}
		
	}

	/// <summary>
	/// Timeline: restart the outcome tweens and pose the card at z -90; after 0.6 s show the card
	/// and the element at index; after 0.4 s shrink the main box; after another 0.4 s flip both
	/// 180° about Y over 0.5 s. For CollectionItem, index runs 0..14; for CharacterCurrency, 0..2.
	/// </summary>
	IEnumerator  EnableBoxCard(Transform parent, int index = 0)
	{
		GameObject surprizeBoxOutcome = parent.parent.gameObject;

		surprizeBoxOutcome.GetComponents<TweenScale>()[0].Reset();
		surprizeBoxOutcome.GetComponents<TweenScale>()[0].enabled = true;
		
		surprizeBoxOutcome.GetComponent<TweenAnchorPosition>().Reset();
		surprizeBoxOutcome.GetComponent<TweenAnchorPosition>().enabled = true;

		Transform surpriseBox = parent.FindChild("SurpriseBoxCard");
		Transform winElement = parent.GetChild(index);

		Quaternion rotBox =	surpriseBox.localRotation;
		Quaternion rotEl = winElement.localRotation;
		rotBox.eulerAngles = new Vector3(0, 0, -90);
		rotEl.eulerAngles = new Vector3(0, 0, 0);
		surpriseBox.localRotation = rotBox;
		winElement.localRotation  = rotEl;

		

		yield return new WaitForSeconds(0.6f);
		surpriseBox.gameObject.SetActive(true);
		winElement.gameObject.SetActive(true);

		Vector3 scale = parent.GetChild(index).transform.localScale;
		// Flattens the element's depth so it stays a thin card while flipping.
		scale.z = 0.02f;
		parent.GetChild(index).transform.localScale = scale;



		yield return new WaitForSeconds(0.4f);

		GameObject btnSurprizeBox = parent.parent.parent.FindChild("SuprizeBox").gameObject;
		StartCoroutine ( DisableMainBox(btnSurprizeBox, 0, surprizeBoxOutcome)  );
		
		yield return new WaitForSeconds(0.4f);

		var tweenRotationBox = surpriseBox.GetComponent<TweenRotation>();
		// Tweens are added on first use with ignoreTimeScale, so the flip runs at real speed
		// despite the doubled time scale.
		if (!tweenRotationBox){
			tweenRotationBox = surpriseBox.gameObject.AddComponent<TweenRotation>();
			tweenRotationBox.ignoreTimeScale = true;
		}

		var tweenRotationElement = winElement.GetComponent<TweenRotation>();
		if (!tweenRotationElement){
			tweenRotationElement = winElement.gameObject.AddComponent<TweenRotation>();
			tweenRotationElement.ignoreTimeScale = true;
		}

		tweenRotationBox.from = new Vector3(0, 0, -90);
		tweenRotationElement.from = new Vector3(0, 0, 0);
		tweenRotationBox.to   = new Vector3(0, -180, -90);
		tweenRotationElement.to   = new Vector3(0, -180, 0);

		tweenRotationElement.duration = 0.5f;
		tweenRotationBox.duration = 0.5f;
		
		tweenRotationElement.enabled = true;
		tweenRotationBox.enabled = true;
		// Reset is called after from, to and duration are set, so the flip restarts from its
		// beginning.
		tweenRotationElement.Reset();
		tweenRotationBox.Reset();

		Get<Sounds>().PlaySound(SoundClips.DialogOpen);
	}

	/// <summary>
	/// After delay, shrinks the box from 170 to 0 over 0.5 s. After 1.8 s more, it shows
	/// ParticleOutcome and plays the outcome's second TweenScale; index 0 is the pop-in. The
	/// outcome needs at least two TweenScale components.
	/// </summary>
	IEnumerator DisableMainBox(GameObject btnSurprizeBox, float delay, GameObject surprizeBoxOutcome)
	{
		yield return new WaitForSeconds(delay);
		
		var btnScaleTween = btnSurprizeBox.GetComponent<TweenScale>();
		if (!btnScaleTween){
			btnScaleTween = btnSurprizeBox.gameObject.AddComponent<TweenScale>();
			btnScaleTween.ignoreTimeScale = true;
		} else {
			// Disabling the existing tween stops it before it is reconfigured.
			btnScaleTween.enabled = false;
		}

		btnSurprizeBox.gameObject.transform.localScale = new Vector3(170, 170, 170);
		btnScaleTween.from = new Vector3(170, 170, 170);
		btnScaleTween.to = new Vector3(0, 0, 0);
		btnScaleTween.duration = 0.5f;
		
		btnScaleTween.enabled = true;
		btnScaleTween.Reset();

		yield return new WaitForSeconds(1.8f);

        surprizeBoxOutcome.transform.parent.Find("ParticleOutcome").gameObject.SetActive(true);
        btnScaleTween = surprizeBoxOutcome.GetComponents<TweenScale>()[1];
		btnScaleTween.enabled = true;
		btnScaleTween.Reset();
		
		if(surprizeBoxOutcome.name == "Gold")
			Get<Sounds>().PlaySound(SoundClips.DoubleCoinCollectPowerup);
		else
			Get<Sounds>().PlaySound(SoundClips.DoubleCoinSound);
		
		if(surprizeBoxOutcome.name != "Diamonds") // Diamonds don't fly to score, they go directly to your credit
		{
			var tweenPst = surprizeBoxOutcome.GetComponent<TweenPosition>();
			if (!tweenPst){
				tweenPst = surprizeBoxOutcome.gameObject.AddComponent<TweenPosition>();
				tweenPst.ignoreTimeScale = true;
			} else {
				tweenPst.enabled = false;
			}

			tweenPst.from = surprizeBoxOutcome.transform.position;

			if(surprizeBoxOutcome.transform.name == "CharacterCurrency")
				tweenPst.to = m_CharactersNavLocation.position;
			else if(surprizeBoxOutcome.transform.name == "CollectionItem")
				tweenPst.to = m_CollectionNavLocation.position;
			else if(surprizeBoxOutcome.transform.name == "Gold")
				tweenPst.to = m_CoinsBarLocation.position;
			
			tweenPst.ignoreTimeScale = true;
			tweenPst.duration = 0.8f;
			tweenPst.delay = 0.4f;
			
			tweenPst.enabled = true;
			tweenPst.Reset();
			tweenPst.Play(true);

			// The tween ignores time scale but this wait does not, hence the multiply. At scale 2
			// this is (0.8+0.4)·2 + 0.2 = 2.6 scaled seconds, or 1.3 real seconds, just after the
			// 1.2 s flight ends.
			yield return new WaitForSeconds((tweenPst.duration + tweenPst.delay) * Time.timeScale + 0.2f);
			surprizeBoxOutcome.transform.localScale = Vector3.zero;

			if(surprizeBoxOutcome.transform.name == "Gold")
			{
				// Gold touched the Coins bar, let's toll it high!
				Defaults.GetSurprizeBoxCount(SurprizeBoxContent.Gold);
	
				TweenTextNumber ttn = m_CoinsBarLocation.Find("Score").GetComponent<TweenTextNumber>();
				// Rolls from the shown number to the saved count, which OpenCurrency already
				// raised.
				ttn.from = int.Parse(m_CoinsBarLocation.Find("Score").GetComponent<Text>().text);
				ttn.to = Defaults.GetCoinCount();
				ttn.ignoreTimeScale = true;
				ttn.Reset();
				ttn.enabled = true;
				ttn.Play(true);
			
				Get<Sounds>().PlaySound(SoundClips.CoinsBarRising);
				// Gives the roll-up 0.3 s more before the dialog closes.
				m_AdditionalTimeBeforeClosingBox = 0.3f;
			}
		}
	}
	/// <summary>
	/// Draws rnd in 1..99 and walks the enum from CollectionItem to Diamonds, summing
	/// probabilities. If the first two are 40 and 30, rnd 55 passes 40 and lands at or below 70, so
	/// the second member is picked. Gold is returned if the sum never reaches rnd. The enum values
	/// between these members must be contiguous.
	/// </summary>
	private SurprizeBoxContent GetRandomType()
	{
		int rnd =  Random.Range(1, 100);
		int lastProb = 0;
		for(SurprizeBoxContent sb = SurprizeBoxContent.CollectionItem; sb <= SurprizeBoxContent.Diamonds; sb++)
		{
			int prob = Defaults.GetSurprizeBoxProbability(sb);
			if(rnd <= prob + lastProb)
				return sb;
			lastProb += prob;
		}
		// Filler - func always has to return a value in Unity2D/C#!
		return SurprizeBoxContent.Gold;
	}

	private void OpenCollectionItem(int boxID)
	{
		// world is 0..3 and set is 0..2. Every copy goes to the same set, and world·4+set picks
		// the card, e.g. world 2, set 1 gives child 9.
		int world = Random.Range(0, 4); // Pick any world
		int set   = Random.Range(0, 3);
		int count = Defaults.GetSurprizeBoxCount(SurprizeBoxContent.CollectionItem);
		for(int c = 0; c < count; c++)
		{
			m_App.Get<DialogCollections>().CollectItem(world, set);
		}
		VisualBoxOpening(boxID, SurprizeBoxContent.CollectionItem, world * 4 + set);
	}

	private void OpenCharacterCurrency(int boxID)
	{
		int type = Random.Range(0, 3);
		VisualBoxOpening(boxID, SurprizeBoxContent.CharacterCurrency, type);
		// Visual child 0 maps to currency 3, while 1 and 2 keep their values. visual=false keeps
		// OpenCurrency from playing the opening a second time.
		if(type == 0)
			type = 3;
		OpenCurrency((CurrencyTypes)type, SurprizeBoxContent.CharacterCurrency, boxID, false);
	}

	private void OpenCurrency(CurrencyTypes type, SurprizeBoxContent item, int boxID = 0, bool visual = true)
	{
		int count = Defaults.GetSurprizeBoxCount(item);
		Defaults.ChangeCurrency(count, type);
		Get<HUD>().RefreshDiamondValue(false);
		// The coin refresh gets true only for Gold rewards.
		Get<HUD>().RefreshCoinValue(item == SurprizeBoxContent.Gold, false);
		if(visual)
			VisualBoxOpening(boxID, item);
	}

	IEnumerator CloseWithDelay()
	{
		yield return new WaitForSeconds(4.5f);
		
		// Reads and clears the extra wait, so it applies only to this close.
		float willWait = m_AdditionalTimeBeforeClosingBox;
		m_AdditionalTimeBeforeClosingBox = 0;
		yield return new WaitForSeconds(willWait);
		
		if(m_IsClosingToMenu)
		{
			m_IsClosingToMenu = false;

			GUIFader fader = Get<GUIFader>();
			fader.SetFadeToBlack();
			fader.SetFadeEndDelegate( () => {
                // After the fade, an interstitial may show before the menu loads.
                PSDKWrapper.TryShowInterstitialAndLoadLevel(() => { m_App.LoadMenu(Defaults.NavigationOrder.Nothing); });
			});
		}
		else
		{
			ShowDialog(false);
		}
	}

	public void SetToCloseToMenu() { m_IsClosingToMenu = true; }

	/// <summary>
	/// A public wrapper, so a UI event can start the OpenAllBoxes coroutine.
	/// </summary>
	public void OpenAllBoxes1() { StartCoroutine(OpenAllBoxes()); }

	void OpenBox(int i)
	{
		m_TapToOpen.SetActive(false);
		Get<Sounds>().PlaySound(SoundClips.SurprizeTap);
		Get<Sounds>().PlaySound(SoundClips.SurprizeAward, 0.3f);
		OpenRandomBox(i);
	}

	IEnumerator OpenAllBoxes()
	{
		if(!m_Opening)
		{
			m_TapToOpen.SetActive(false);
			m_Opening = true;
			// Walks the slots until every OpenRandomBox call has brought m_UnopenedBoxCount to
			// zero, passing over the boxes already opened by hand.
			for(int i = 0; i < m_BoxButtons.Length && m_UnopenedBoxCount > 0; i++)
			{
				if(m_OpenedBoxes[i])
					continue;
				OpenBox(i);
				// This is 1 scaled second, about 0.5 s real at time scale 2.
				yield return new WaitForSeconds(1);
			}
			m_Opening = false;
		}
		yield return null;
	}

	void SlideInNavigation()
	{
		// The exact -220 check means the slide runs at most once per show, on the first character
		// or collection reward.
		if(m_NavLocation.gameObject.GetComponent<RectTransform>().anchoredPosition.x == -220)
		{
			var tap = m_NavLocation.GetComponent<TweenAnchorPosition>();
			if (!tap){
				tap = m_NavLocation.gameObject.AddComponent<TweenAnchorPosition>();
				tap.ignoreTimeScale = true;
			}

			RectTransform rt = m_NavLocation.gameObject.GetComponent<RectTransform>();
			Vector3 pos = rt.anchoredPosition3D;
			tap.from = new Vector3(-220, rt.anchoredPosition.y, pos.z);
			tap.to = new Vector3(0, rt.anchoredPosition.y, pos.z);
			tap.duration = 0.6f;
			tap.ignoreTimeScale = true;
			
			tap.enabled = true;
			tap.Reset();
			tap.Play(true);
		}
	}

	void OpenRandomBox(int i)
	{
		// Repeat clicks on an opened slot do nothing, and OpenAllBoxes relies on this too.
		if(m_OpenedBoxes[i])
			return;
		m_OpenedBoxes[i] = true;


		SurprizeBoxContent sb = GetRandomType();
		switch(sb)
		{
			case SurprizeBoxContent.CharacterCurrency:
				SlideInNavigation();
				OpenCharacterCurrency(i);
				break;
			case SurprizeBoxContent.CollectionItem:
				SlideInNavigation();
				OpenCollectionItem(i);
				break;
			case SurprizeBoxContent.Diamonds:
				OpenCurrency(CurrencyTypes.Diamonds, SurprizeBoxContent.Diamonds, i, true);
				break;
			case SurprizeBoxContent.Gold:
				OpenCurrency(CurrencyTypes.Gold, SurprizeBoxContent.Gold, i, true);
				break;
		}

		// The count drops once per newly opened slot. Reaching zero schedules the close while the
		// last reward animates.
		m_UnopenedBoxCount--;
		if(m_UnopenedBoxCount == 0)
			StartCoroutine(CloseWithDelay());
	}
}
