/*
 * A coin pickup that bobs along a sine and cosine path around its first position while visible.
 * When the main player touches it, it adds coins scaled by the player's coin multiplier, reports
 * to daily tasks and plays a sound. It then either destroys itself in multiplayer or flies to the
 * HUD coin panel. Init resets the collected state and scales the coin up while a multiplier is
 * active. Update keeps the HUD target current after collection. OnDisable restores the scale and
 * clears the anchor, so the next activation captures a new one.
 */
using UnityEngine;
using System.Collections;

public class CollectableCoin : CollectableBase 
{
    [Range( 1, 10 )]public int m_HorizontalPathModifier = 2;
    [Range(1, 10)]
    public int m_VerticalPathModifier = 3;

    private Renderer m_Renderer = null;
    private bool m_Moving = true;
    public bool m_Collected = false;
    public bool m_MovingCoin = false;
    public float m_Speed = 30.0f;
    public float m_VerticalRange = 0.5f;
    public float m_HorizontalRange = 0.0f;

    /// <summary>
    /// Anchor of the motion path. Vector3.zero means not yet captured, so Update takes the current
    /// position on its next frame.
    /// </summary>
    protected Vector3 m_InitPosition = Vector3.zero;

	private float m_Delta = 0.0f;

	/// <summary>
	/// Grows to 1.5 times size only if the object is active, since a coroutine cannot start on an
	/// inactive object.
	/// </summary>
	public void ScaleUp()
	{
		if (gameObject.activeInHierarchy)
		{
			StartCoroutine(Scale(Vector3.one * 1.5f));
		}
	}

	public void ScaleDown()
	{
		StartCoroutine(Scale(Vector3.one));
	}

	public void SetMoving(bool value)
	{
		m_Moving = value;
	}

    public override void Init()
    {
        base.Init();
        m_InitPosition = Vector3.zero;
        m_Collected = false;
        m_Renderer = transform.GetChild(0).GetComponent<Renderer>();
		// Without a child renderer, Init stops here and skips the scale-up, the m_NeedDeactivation
		// reset and the static-coin settings. Update then also returns early, so the coin stays
		// still.
		if (m_Renderer == null)
		{
			return;
		}

		if (App.m_Instance.Get<Prefabs>().GetMainPlayer().GetComponent<CustomCharacterMotor>().m_CoinMultiplier != 1)
		{
			ScaleUp();
		}

        m_NeedDeactivation = false;

		// Static coins get zero ranges, so the computed offset is zero and the coin holds its
		// anchor.
		if (!m_MovingCoin)
		{
			m_HorizontalRange = 0;
			m_VerticalRange = 0;
			m_Speed = 30;
		}

		// On iPad2 or on Android devices reporting at most 830 MB of memory, the child's Rotate
		// component is turned off.
		if (SystemInfo.deviceModel.Contains("iPad2") || (Application.platform == RuntimePlatform.Android && SystemInfo.systemMemorySize <= 830))
		{
			Rotate rotate = transform.GetChild(0).GetComponent<Rotate>();
			if (rotate)
			{
				rotate.enabled = false;
			}
		}
    }

	/// <summary>
	/// Only the main player collects, and only once until Init clears m_Collected. With a
	/// multiplier of 2, AddCoins and the daily task each receive 2.
	/// </summary>
	protected override void ActionEnter(GameObject player)
	{
		if (!m_Collected)
		{
			if (player == App.m_Instance.Get<Prefabs>().GetMainPlayer())
			{
				int multiplier = player.GetComponent<CustomCharacterMotor>().m_CoinMultiplier;
				player.GetComponent<CustomCharacterMotor>().AddCoins(1 * multiplier);
				App.m_Instance.Get<DialogDailyTasks>().Trigger(TaskAction.CollectCoins, 1 * multiplier);

                // In multiplayer the coin is destroyed outright. Otherwise a MoveTowardsGUI flies
                // it to the coin panel, recycles it and blinks the HUD coins on arrival.
                if (App.m_Instance.Get<Levels>().isPlayingMultiplayer())
                {
                    Destroy(gameObject);
                }
                else
                {
                    
                    MoveTowardsGUI mtGUI = gameObject.AddComponent<MoveTowardsGUI>();
                    mtGUI.SetTarget(App.m_Instance.Get<HUD>().GetCoinProgressPanel());
                    mtGUI.SetSpeed(50.0f);
                    mtGUI.SetRecycle(true);
                    mtGUI.SetEndDelegate(() =>
                    {
                        App.m_Instance.Get<HUD>().BlinkCoins();
                    });
                }

				App.m_Instance.Get<Sounds>().PlayCollect(player);

				m_Collected = true;
			}
		}
	}

    void Update()
    {
        if (m_InitPosition == Vector3.zero)
        {
            m_InitPosition = transform.position;
        }

		if (m_Renderer == null)
		{
			return;
		}

		if (!m_Renderer.isVisible)
		{
			return;
		}

		if (!m_Moving)
		{
			return;
		}
        
        if (!m_Collected)
        {
            m_Delta += Time.deltaTime * m_Speed;

            Vector3 pos = Vector3.zero;
			// m_Delta is in degrees, and /180*PI turns it into radians. At speed 30 with vertical
			// modifier 3, one vertical cycle takes 360/(30*3) = 4 seconds. The horizontal sway
			// runs along the coin's forward axis in the XZ plane.
			pos.x = transform.forward.x * Mathf.Cos(m_Delta * m_HorizontalPathModifier / 180 * Mathf.PI) * m_HorizontalRange;
			pos.y = Mathf.Sin(m_Delta * m_VerticalPathModifier / 180 * Mathf.PI) * m_VerticalRange;
			pos.z = transform.forward.z * Mathf.Cos(m_Delta * m_HorizontalPathModifier / 180 * Mathf.PI) * m_HorizontalRange;

             transform.position = m_InitPosition + pos;
        }
        else
        {
            // Retargets every frame, so the flight follows the panel if the panel moves.
            if (GetComponent<MoveTowardsGUI>() != null)
            {
                GetComponent<MoveTowardsGUI>().SetTarget(App.m_Instance.Get<HUD>().GetCoinProgressPanel());
            }
        }
    }


	/// <summary>
	/// MoveTowards limits the total step to 2 units per second across the whole vector. Going from
	/// 1 to 1.5 on all axes covers about 0.87, which takes roughly 0.43 seconds.
	/// </summary>
	IEnumerator Scale( Vector3 target)
	{
		while (Vector3.Distance(transform.localScale, target) > 0.01f)
		{
			transform.localScale = Vector3.MoveTowards(transform.localScale, target, Time.deltaTime * 2.0f);
			yield return null;
		}

		yield return null;
	}

	void OnDisable()
	{
		// Resets the scale and the anchor, so a reused coin starts at normal size and captures a
		// fresh position.
		transform.localScale = Vector3.one;
		m_InitPosition = Vector3.zero;
	}
}
