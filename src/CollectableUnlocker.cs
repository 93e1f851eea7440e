/*
 * A surprise-box pickup with two modes. In multiplayer it swaps in a shared material and gives a
 * random power-up to any motor that is not already holding one. For the main player it also sends
 * an effect toward the HUD power-up panel, and the box stays collectable. In single player it
 * counts a collected box, triggers the daily task, refreshes the HUD and flies itself to the
 * surprise-box panel. Init saves the first material so it can be restored on reuse, and hides the
 * box once five are collected.
 */
using UnityEngine;

public class CollectableUnlocker : CollectableBase 
{
    /// <summary>
    /// Set only on the single-player path, so a single-player box responds once per Init.
    /// </summary>
    private bool m_Collected = false;
	private Material m_InitMaterial;

    public override void Init()
    {
        base.Init();
        m_Collected = false;
        m_NeedDeactivation = false;

        if (App.m_Instance.Get<Levels>().isPlayingMultiplayer())
        {
			// The original material is saved before the first swap, so a later single-player Init
			// can put it back.
			if (m_InitMaterial == null)
				m_InitMaterial = gameObject.GetComponentInChildren<MeshRenderer>().material;
			gameObject.GetComponentInChildren<MeshRenderer>().material = App.m_Instance.Get<Prefabs>().m_MultiplayerSurprizeMaterial;
        }
        else if (m_InitMaterial != null)
		{
			gameObject.GetComponentInChildren<MeshRenderer>().material = m_InitMaterial;
		}
        else
        {
            m_InitMaterial = gameObject.GetComponentInChildren<MeshRenderer>().material;
        }

        // Checked after the material setup; with 5 or more boxes collected, the object is
        // deactivated.
        if (App.m_Instance.Get<DialogSurprizeBox>().GetCollectedBoxCount() >= 5)
        {
            gameObject.SetActive(false);
            return;
        }
    }

    protected override void ActionEnter(GameObject player)
    {
        if (!m_Collected)
        {
            if (App.m_Instance != null)
            {
                if (App.m_Instance.Get<Levels>().isPlayingMultiplayer() == true)
                {
                    CustomCharacterMotor motor = player.GetComponent<CustomCharacterMotor>();
                    // A motor that already holds a power-up gets nothing, and the box stays in
                    // place for the next player.
                    if (motor.GetPowerUp() == null)
                    {
						App.m_Instance.Get<Sounds>().PlaySoundAt(SoundClips.PlayerPickUp, player.transform.position);
						App.m_Instance.Get<Prefabs>().SpawnEffect( PrefabEffect.Default, transform.position, 1.0f);

                        // An AI motor for which IsFarBehind returns true against the main player
                        // at 50.0f always gets a speed power-up. Every other motor gets one of the
                        // five power-ups at random.
                        if (motor.IsAI() && motor.IsFarBehind(App.m_Instance.Get<Prefabs>().GetMainPlayer(), 50.0f))
                        {
                            motor.SetPowerUp(RandomPowerUp.RandomDistantAI());
                        }
                        else
                        {
                            motor.SetPowerUp(RandomPowerUp.Random());
                        }
                        if (player == App.m_Instance.Get<Prefabs>().GetMainPlayer())
						{

                            GameObject go = App.m_Instance.Get<Prefabs>().CreateEffect(PrefabEffect.Collectable, gameObject.transform.position);

                            MoveTowardsGUI mtGUI = go.AddComponent<MoveTowardsGUI>();
                            mtGUI.SetTarget(App.m_Instance.Get<HUD>().GetPowerUpPanel());
                            mtGUI.SetSpeed(8.0f);
                            mtGUI.SetZ(7.0f);
                            mtGUI.Compensate(GameObject.Find("MainCamera"));
                            mtGUI.SetRecycle(true);
						}
                    }
                }
                else
                {
                    App.m_Instance.Get<Sounds>().PlaySoundAt(SoundClips.PlayerPickUp, player.transform.position);
                    App.m_Instance.Get<Prefabs>().SpawnEffect(PrefabEffect.Default, transform.position, 1.0f);
                    App.m_Instance.Get<DialogSurprizeBox>().CollectBox();
                    App.m_Instance.Get<DialogDailyTasks>().Trigger(TaskAction.CollectBox, 1);
                    App.m_Instance.Get<HUD>().RefreshSurprizeBoxValue();

                    MoveTowardsGUI mtGUI = gameObject.AddComponent<MoveTowardsGUI>();
                    mtGUI.SetTarget(App.m_Instance.Get<HUD>().GetSurprizeBoxPanel());
                    mtGUI.SetSpeed(50.0f);
                    mtGUI.SetRecycle(true);
                    mtGUI.SetEndDelegate(() =>
                    {
                        App.m_Instance.Get<HUD>().BlinkSurprizeBox();
                    });

                    // Set after the flight is set up, so further enter calls before recycling do
                    // not count a second box.
                    m_Collected = true;
                }
            }
        }
	}

    void Update()
    {
        // After collection, keeps retargeting the flying box at the panel every frame.
        if (m_Collected)
        {
            if (GetComponent<MoveTowardsGUI>() != null)
            {
                GetComponent<MoveTowardsGUI>().SetTarget(App.m_Instance.Get<HUD>().GetSurprizeBoxPanel());
            }
        }
    }
}
