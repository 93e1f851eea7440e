/*
 * Drives one runner character, player or AI, through a rigid body. FixedUpdate samples the ground
 * and wall rays, sets horizontal velocity along m_MoveDirection and moves the body, while
 * LateUpdate turns it, snaps it onto a path line shifted sideways by m_Track, and handles jump
 * input, rope swinging and AI power-up use. Timed effects such as speed, multiplier, magnet, size,
 * flight, frenzy, immortality, stun and shield are each a flag plus a countdown that Update
 * advances through CalcTimer, whose end delegate undoes the effect. Enemy hits, falling below a
 * height and the race timeout lead to Fail, and BackToRestartPosition or Reset restore state
 * afterwards. Init must run first, because it caches the model, animator, rigid body, magnet
 * collider and floor checkers that the other methods use.
 */
using System.Collections;
using System.Collections.Generic;
using TabTale.Plugins.PSDK;
using UnityEngine;
using UnityEngine.EventSystems;


public class CustomCharacterMotor : MainComponent
{
	/// <summary>
	/// Coin-combo state shared by AddCoins and CheckIfCoinsFinished: the time of the last airborne
	/// pickup, the longest gap that still continues a combo, and the running count.
	/// </summary>
	float m_TimeLastCoinTaken;
	float m_TimeIntervalToWaitForOtherCoin = 0.5f;
	float m_TotalCoinsTaken;
	/// <summary>
	/// Number of quick airborne pickups a combo needs before landing can show the praise effect;
	/// the getter always returns 4.
	/// </summary>
	float m_TotalCoinsToTakeForGoal { get { return 4f; } }

	public int m_CoinMultiplier = 1;
    /// <summary>
    /// Multiplier on run speed, read by GetSpeed and UpdateAnimator; 0 holds the runner still and
    /// values above 1 count as a timed boost in SetSpeed.
    /// </summary>
    public float m_Speed = 1.0f;
	/// <summary>
	/// Effect flags. Each one that is paired with a timer below is cleared by CalcTimer in Update
	/// once its timer runs out.
	/// </summary>
	bool m_Failing;
	bool m_Immortal;
	bool m_Flying;
	bool m_TempSpeed;
	bool m_BoostedCoinMultiplier;
	bool m_BoostedMagnet;
	bool m_DisabledControls;
	bool m_BoostedSize;
	bool m_ChangedColor;
	bool m_Frenzy;
	bool m_ForcedJumpWait;
	bool m_DoForcedJump;
	bool m_IsRespawning;
	bool m_WasHitByEnemy;
	bool m_IsUnhittable;
	Vector3 m_EnemyHitPosition;
	/// <summary>
	/// Countdowns in seconds for the flags above. m_OnRopeTimer is the exception: ProcessRope
	/// counts it down, not CalcTimer.
	/// </summary>
	float m_ImmortalTimer = 0;	
	float m_FlyTimer = 0;
	float m_SpeedTimer = 0;
	float m_CoinMultiplierTimer = 0;
	float m_MagnetTimer = 0;
	float m_ControlsTimer = 0;
	float m_SizeTimer = 0;
	float m_ColorTimer = 0;	
	float m_FrenzyTimer = 0;
	float m_OnRopeTimer = 0;
	float m_ForcedJumpTimer = 0;
	float m_UnhittableTimer = 0;
	float m_JumpOverrideTimer = 0;
	float m_CustomGravityTimer = 0;
	float m_StunTimer = 0;

	/// <summary>
	/// Scripted run state written by RunTo and checked each FixedUpdate: start point, flat distance
	/// to cover, destination, the direction to restore on arrival, and whether to stop there.
	/// </summary>
	Vector3 m_RunToStart = Vector3.zero;
	float m_RunToDist = 0;
	bool m_IsRunningTo = false;
	Vector3 m_PreRunDirection = Vector3.zero;
	Vector3 m_RunToDest = Vector3.zero;
	bool m_StopAfterRunTo = false;

	string m_CharacterId;

	bool m_FlightSound = false;
	float m_FlightSoundTimer = 0;

	bool m_MagnetEffects = false;
	float m_MagnetEffectsTimer = 0;
	Quaternion m_MagnetEffectRotation = Quaternion.identity;
	GameObject m_MagnetEffect;

	bool m_Stunned = false;

	/// <summary>
	/// Last race place seen by Update, and the delay during which place changes are not announced
	/// (set by ResetPlace).
	/// </summary>
	int m_Place = 0;
	float m_IgnorePlaceWait = 0;
	bool m_IgnorePlace = false;

	bool m_PowerUpsEnabled = false;
	bool m_UsePowerUp = false;
	float m_PowerUpTimer = 0;

	bool m_IsPulled = false;
	float m_PullTimer = 0;

	bool m_SuperCloth = false;
	float m_SuperClothTimer = 0;

	EnemyBase m_Killer;

	public float m_RunAnimationSpeed;
	public bool m_Ready;

	/// <summary>
	/// Ends of the current path segment that FindClosestToPath projects onto. Init and Reset put
	/// the end a million units along +Z, so the default path is one straight forward line.
	/// </summary>
	Vector3 m_SnapStartPoint;
	Vector3 m_SnapEndPoint;
	public Vector3 m_RestartPosition;
	/// <summary>
	/// Positions from the previous and the current FixedUpdate; UpdateAnimator uses their
	/// difference for SwingDirection.
	/// </summary>
	public Vector3 m_LastPosition;
	public Vector3 m_CurrentPosition;
	/// <summary>
	/// Capsule centre, subtracted when hanging the body from a rope so the middle of the character
	/// sits on the grip point.
	/// </summary>
	public Vector3 m_MiddlePoint;
	public Transform m_RopeCollider;
	public bool m_CharacterNowRunning;
	public Vector3 m_InitPosition;
	Vector3 m_InitRotation;
	Vector3 m_InitScale;
	int m_CollectedCoins;
	SphereCollider m_MagnetCollider;
	[HideInInspector]
	public Rigidbody m_RigidBody;
	Transform m_Model;
	Renderer m_ModelRenderer;
	Animator m_Animator;
	/// <summary>
	/// Child transforms under FloorChecks; each casts a ray downward in IsGrounded, IsEnemyUnder
	/// and GetGroundBelow.
	/// </summary>
	Transform[] m_FloorCheckers;
	ParticleSystem m_SlideParticle;

	/// <summary>
	/// Flight keeps the body between 28 (30 − 2) and 40 (30 + 10). Above 40 upward velocity is
	/// removed, and below 28 sinking is stopped.
	/// </summary>
	float m_FlyingHeight = 30f;
	float m_FlyingUpOffset = 10f;
	float m_FlyingDownOffset = 2f;
	/// <summary>
	/// Horizontal unit direction of running, rotated by RotateDirection and replaced by RunTo.
	/// </summary>
	public Vector3 m_MoveDirection = new Vector3(0, 0, 1);
	/// <summary>
	/// Jump velocities are assigned to the body directly, replacing its current velocity rather
	/// than adding to it.
	/// </summary>
	public Vector3 m_FirstJumpVelocity = new Vector3(0, 13, 0);
	public Vector3 m_SecondJumpVelocity = new Vector3(0, 13, 0);
	public Vector3 m_ClimbVelocity = new Vector3(0, 18, 0);
	/// <summary>
	/// Refreshed each FixedUpdate by IsGrounded. m_FullGrounded turns false on ground whose normal
	/// is 18° or more from straight up.
	/// </summary>
	bool m_Grounded = true;
	bool m_FullGrounded = true;
	bool m_CanJumpOnRope = true;

	/// <summary>
	/// Base speed. GetSpeed multiplies it by m_RunAnimationSpeed and m_Speed, then UpdatePosition
	/// multiplies by fixedDeltaTime: at 50 steps per second with both factors at 1 this gives 450 ×
	/// 0.02 = 9 units per second.
	/// </summary>
	const float m_RunSpeed = 450f;

	/*
	 * TRACKS
	*/
	public float m_Track = 0;
	public Vector3 m_FinalStartPosition;

	//-------------------------------------------------------
	public void SetAI(bool value)
	{
		m_IsAI = value;
	}
    public bool IsAI()
    {
        return m_IsAI;
    }
	/// <summary>
	/// True during a SetUnhittable window, while a shield is up, or while stunned; UpdateStunning
	/// skips such targets.
	/// </summary>
	public bool IsUnhittable()
	{
		return m_IsUnhittable || m_HasShield || m_Stunned;
	}
	public bool IsStunned()
	{
		return m_Stunned;
	}
	//-------------------------------------------------------

	public void SetRespawning()
	{
		m_IsRespawning = true;
	}


	public EnemyBase GetKiller()
	{
		return m_Killer;
	}
	/// <summary>
	/// Sets both the transform and the body position and zeroes velocity, so the teleport carries
	/// no momentum into the next physics step.
	/// </summary>
	public void MoveTo(Vector3 position)
	{
		transform.position = position;
		m_RigidBody.position = position;
		m_RigidBody.velocity = Vector3.zero;
	}

	/// <summary>
	/// Starts a scripted run. It remembers the current direction, measures the flat XZ distance to
	/// the target, and points m_MoveDirection at the target with Y removed; FixedUpdate ends the
	/// run once that distance has been covered.
	/// </summary>
	public void RunTo(Vector3 position, bool stopAfter)
	{
		m_PreRunDirection = m_MoveDirection;

		m_RunToStart = transform.position;
		m_RunToDest = position;
		m_RunToDist = Vector3.Distance(new Vector3(position.x, 0, position.z), new Vector3(transform.position.x, 0, transform.position.z));
		m_IsRunningTo = true;
		m_StopAfterRunTo = stopAfter;

		m_MoveDirection = position - transform.position;
		m_MoveDirection.y = 0;
		m_MoveDirection.Normalize();
	}
	
    /// <summary>
    /// m_Ready gates movement, jumping and the fall check. Clearing it also hides the magnet
    /// objects and drops the super cloth.
    /// </summary>
    public void SetReady(bool ready)
	{
		m_Ready = ready;
		if (!m_Ready)
		{
			EnableMagnetObjects(false);
			m_SuperCloth = false;
		}
	}

	/// <summary>
	/// Any size above 0.7 grows the model toward 1.3 times its initial scale; 0.7 or below returns
	/// it to the initial scale. Each call adds a new ScaleTowardsVector that destroys itself when
	/// done. The size timer's end delegate calls SetSize() with the default 0.7 to shrink it back.
	/// </summary>
	public void SetSize(float size = 0.7f, float effectTime = 0)
	{
		if (size > 0.7f)
		{
			m_BoostedSize = true;
		}

		Get<HUD>().EnablePowerUpIcon(PowerUps.Size, size > 1.0f);
		{
			ScaleTowardsVector scaleTowardsVector = m_Model.gameObject.AddComponent<ScaleTowardsVector>();
			scaleTowardsVector.SetTarget(size > 0.7f ? m_InitScale * 1.3f : m_InitScale);
			scaleTowardsVector.SetSpeed(1f);
			scaleTowardsVector.SetEndDelegate(delegate {
				Destroy(scaleTowardsVector);
			});
		}
		m_SizeTimer = effectTime;
	}

	/// <summary>
	/// While the flag is set, Fail does nothing and UpdateStunning skips this character; the Update
	/// timer clears it after effectTime.
	/// </summary>
	public void SetImmortal(bool value = false, float effectTime = 0)
	{
		m_Immortal = value;
		m_ImmortalTimer = effectTime;
	}

	/// <summary>
	/// Switching on restarts the looping shield sound, recycling any earlier loop first, and shows
	/// the Shield child. Switching off stops the loop and plays the deactivate animation if the
	/// shield is active.
	/// </summary>
	public void SetFrenzy(bool value = false, float effectTime = 0)
	{
		if (value)
		{
			if (m_ShieldAudio && m_ShieldAudio.loop)
			{
				m_ShieldAudio.loop = false;
				m_ShieldAudio.Recycle();
				m_ShieldAudio = null;
			}
			m_ShieldAudio = Get<Sounds>().PlaySoundWithObject(SoundClips.ShieldLoop, true);

			transform.Find("Shield").gameObject.SetActive(value);
		}
		else
		{
			if (m_ShieldAudio != null)
			{
				m_ShieldAudio.loop = false;
				m_ShieldAudio.Recycle();
				m_ShieldAudio = null;
			}

			if(transform.Find("Shield").gameObject.activeSelf)
			{
				transform.Find("Shield").gameObject.GetComponent<Animation>().Play("Animation_PowerUp_ShieldDeactivate");
			}
		}

		Get<HUD>().EnablePowerUpIcon(PowerUps.Frenzy, value);
		m_Frenzy = value;
		m_FrenzyTimer = effectTime;
	}


	/// <summary>
	/// Looping audio handles. Stopping a loop recycles it and sets the field to null, so null means
	/// no loop is running.
	/// </summary>
	AudioSource m_FlyAudio;
	AudioSource m_MagnetAudio;
	AudioSource m_ShieldAudio;
	/// <summary>
	/// The start clip, and for a non-AI character the looping middle clip, play only when no fly
	/// audio exists yet. Repeated calls just move the loop to the character and restart the timer,
	/// and EndFlightSound runs when the timer expires.
	/// </summary>
	public void FlightSound(float duration)
	{
		if(m_FlyAudio == null)
		{
			Get<Sounds>().PlaySoundAt(SoundClips.FlyPowerUpStart, transform.position);
			if (!m_IsAI)
			{
				m_FlyAudio = Get<Sounds>().PlaySoundWithObject(SoundClips.FlyPowerUpMiddleLoop, true);
			}
			
		}

		if(m_FlyAudio != null)
		{
			Get<Sounds>().PositionAudio(m_FlyAudio.transform, transform.position);
		}

		m_FlightSound = true;
		m_FlightSoundTimer = duration;
	}

	/// <summary>
	/// Ending flight disables jump input for 0.5 s and marks both jumps as used, so no jump happens
	/// until landing clears them in IsGrounded; it also plays the end clip and stops the loop. Only
	/// the main player's camera height is locked to m_FlyingHeight.
	/// </summary>
	public void SetFlying(bool value = false, float effectTime = 0)
	{
		if (!value)
		{
			

			SetDisableControlls(true, 0.5f);

			m_FirstJump = true;
			m_SecondJump = true;

			if (m_FlyAudio != null)
			{
				Get<Sounds>().PlaySoundAt(SoundClips.FlyEnd, transform.position);
			}
			if (m_FlyAudio != null)
			{
				m_FlyAudio.loop = false;
				m_FlyAudio.Recycle();
				m_FlyAudio = null;
			}
		}
		else
		{
			// loop audio
			m_FlyAudio = Get<Sounds>().PlaySoundWithObject(SoundClips.FlyLoop, true);
		}

		if (gameObject == Get<Prefabs>().GetMainPlayer())
		{
			Get<CameraFollow>().LockCameraPositionY(value, m_FlyingHeight);
		}

		Get<HUD>().EnablePowerUpIcon(PowerUps.Fly, value);

		transform.Find("FlyParticles").gameObject.SetActive(value);
		m_Model.transform.FindDeep("SuperCloth").gameObject.SetActive(value);

		m_Flying = value;
		m_FlyTimer = effectTime;
	}
	/// <summary>
	/// Only a flag and a timer. FixedUpdate shows the cloth model while this flag or m_Flying is
	/// set, and Update clears the flag when the timer ends.
	/// </summary>
	public void EnableSuperCloth(float duration)
	{
		m_SuperCloth = true;
		m_SuperClothTimer = duration;
	}

	/// <summary>
	/// Both the MagnetObject child and the cached effect are optional; either is skipped when
	/// absent.
	/// </summary>
	void EnableMagnetObjects(bool value)
	{
		Transform magnetObject = m_Model.transform.FindDeep("MagnetObject");
		if (magnetObject != null)
		{
			magnetObject.gameObject.SetActive(value);
		}

		if (m_MagnetEffect != null)
		{
			m_MagnetEffect.SetActive(value);
		}
	}

	public void EnableMagnetEffect(float duration)
	{
		EnableMagnetObjects(true);
		m_MagnetEffects = true;
		m_MagnetEffectsTimer = duration;
	}

	/// <summary>
	/// Unlike SetSpeed, this always marks the speed as temporary and leaves the speed trail alone.
	/// The Update timer later resets speed to 1 through SetSpeed().
	/// </summary>
	public void SetTempSpeed(float speed = 1, float effectTime = 0)
	{
		m_TempSpeed = true;
        m_Speed = speed;
		m_SpeedTimer = effectTime;
	}

	/// <summary>
	/// Speeds above 1, and exactly 0, are timed: the flag makes Update reset speed to 1 after
	/// effectTime. BackToRestartPosition uses SetSpeed(0, 1) to hold the runner for one second.
	/// Speeds between 0 and 1, such as 0.5, are untimed and stay until changed. The trail shows
	/// only above 1.
	/// </summary>
	public void SetSpeed(float speed = 1, float effectTime = 0)
	{
		if (speed > 1 || speed == 0)
		{
			m_TempSpeed = true;
		}
		else
		{
			m_TempSpeed = false;
		}

		SpeedTrail speedTrail = gameObject.GetComponentInChildren<SpeedTrail>();
		if (speedTrail != null)
		{
			if (speed > 1)
			{
				speedTrail.Enable(true);
			}
			else
			{
				speedTrail.Enable(false);
			}
		}

        this.m_Speed = speed;
		m_SpeedTimer = effectTime;
	}

	/// <summary>
	/// Keeps the longer of the remaining window and the request, so a shorter call never cuts an
	/// active window short: with 2 s left, a 1 s request still leaves 2 s.
	/// </summary>
	public void SetUnhittable(float effectTime = 0)
	{
		m_IsUnhittable = true;
		if (m_UnhittableTimer > effectTime)
		{
			effectTime = m_UnhittableTimer;
		}
		m_UnhittableTimer = effectTime;
	}

	/// <summary>
	/// Only multipliers above 1 set the boost flag, so the timer resets with SetMultiplier() only
	/// after a real boost. Bigger coins are switched on or off for the whole level through Prefabs.
	/// </summary>
	public void SetMultiplier(int multiplier = 1, float effectTime = 0)
	{
		Get<HUD>().EnablePowerUpIcon(PowerUps.Multiplier, multiplier > 1);

		if (multiplier > 1)
		{
			m_BoostedCoinMultiplier = true;
		}

		Get<Prefabs>().EnableBiggerCoins(multiplier > 1);

		m_CoinMultiplier = multiplier;
		m_CoinMultiplierTimer = effectTime;
	}

	/// <summary>
	/// The magnet collider's radius is set to size. The collider is enabled only above 1, while its
	/// particle child emits for any size other than 1. Above 1 the magnet loop restarts; otherwise
	/// any running loop is stopped.
	/// </summary>
	public void SetMagnetSize(float size = 1, float effectTime = 0)
	{
		Get<HUD>().EnablePowerUpIcon(PowerUps.Magnet, size > 1.0f);

		if (size > 1)
		{
			if (m_MagnetAudio && m_MagnetAudio.loop)
			{
				m_MagnetAudio.loop = false;
				m_MagnetAudio.Recycle();
				m_MagnetAudio = null;
			}
			m_MagnetAudio = Get<Sounds>().PlaySoundWithObject(SoundClips.MagnetLoop, true);

			m_BoostedMagnet = true;
		}
		else
		{
			if (m_MagnetAudio != null)
			{
				m_MagnetAudio.loop = false;
				m_MagnetAudio.Recycle();
				m_MagnetAudio = null;
			}
		}

		m_MagnetCollider.transform.GetChild(0).GetComponent<ParticleSystem>().enableEmission = size != 1;
		m_MagnetCollider.enabled = size > 1;
		m_MagnetCollider.radius = size;
		m_MagnetTimer = effectTime;
	}
		
	/// <summary>
	/// Passing true blocks UpdateJump and UpdateFlyingJump for effectTime seconds, after which the
	/// Update timer calls this again with false.
	/// </summary>
	public void SetDisableControlls(bool enabled = false, float effectTime = 0)
	{
		m_DisabledControls = enabled;
		m_ControlsTimer = effectTime;
	}
	
	public bool IsFailing()
	{
		return m_Failing;
	}
	public bool IsReady()
	{
		return m_Ready;
	}
	public bool IsImmortal()
	{
		return m_Immortal;
	}
	public float GetRunAnimationSpeed()
	{
		return this.m_RunAnimationSpeed;
	}
	public bool IsBoostedSize()
	{
		return m_BoostedSize;
	}
	public bool IsFrenzy()
	{
		return m_Frenzy;
	}
	public bool IsFlying()
	{
		return m_Flying;
	}
	/// <summary>
	/// Returns true when the model has no renderer.
	/// </summary>
	public bool IsVisible()
	{
		Renderer modelRenderer = m_Model.GetComponentInChildren<Renderer>();
		if (modelRenderer != null)
		{
			return modelRenderer.isVisible;
		}

		return true;
	}

	public bool IsOnGround()
	{
		return m_Grounded;
	}

	public int GetCoinCount()
	{
		return m_CollectedCoins;
	}
    public float GetSpeedMultiplier()
    {
        return m_Speed;
    }
	public Transform GetModel()
	{
		return m_Model;
	}

	public Animator GetAnimator()
	{
		return m_Animator;
	}

	public Vector3 GetSnapPoint()
	{
		return m_SnapStartPoint;
	}

	/// <summary>
	/// Every call adds to the total and refreshes the HUD. A positive amount taken in the air,
	/// outside the tutorial and without a magnet boost, feeds the combo: a pickup within 0.5 s of
	/// the last one raises the count, while a slower one resets it unless 4 was already reached.
	/// Coins at 1.0, 1.3, 1.6, 1.9 and 2.2 s count 0, 1, 2, 3, 4.
	/// </summary>
	public void AddCoins(int amount)
	{
		m_CollectedCoins += amount;
		Get<HUD>().RefreshCoinValue(amount > 0, false);

		if (amount > 0 && !LevelTutorial.IsTutorialEnabled() && !m_BoostedMagnet && !m_Grounded)
		{
			// Each pickup reschedules the check, so it runs 0.5 s after the last coin of a run
			// rather than after the first.
			CancelInvoke("CheckIfCoinsFinished");

			if (Time.timeSinceLevelLoad - m_TimeLastCoinTaken <= m_TimeIntervalToWaitForOtherCoin)
			{
				m_TotalCoinsTaken++;
			}
			else if (m_TotalCoinsTaken < m_TotalCoinsToTakeForGoal)
			{
				m_TotalCoinsTaken = 0;
			}

			m_TimeLastCoinTaken = Time.timeSinceLevelLoad;

			Invoke("CheckIfCoinsFinished", m_TimeIntervalToWaitForOtherCoin);
		}
	}

	/// <summary>
	/// Runs 0.5 s after a pickup and on landing, scheduled by IsGrounded. While airborne it returns
	/// without touching the count, so a combo survives until landing. On the ground with the goal
	/// met it clears the count and shows the praise prefab only if the last coin was taken under 2
	/// s ago.
	/// </summary>
	void CheckIfCoinsFinished()
	{
		if (m_TotalCoinsTaken >= m_TotalCoinsToTakeForGoal)
		{
			if (!m_Grounded)
			{
				return;
			}
			m_TotalCoinsTaken = 0;

			if ((Time.timeSinceLevelLoad - m_TimeLastCoinTaken) >= 2.0f)
			{
				return;
			}

			GameObject wow = Instantiate(Get<Prefabs>().m_TriggerWow, transform.position, transform.rotation);
			wow.GetComponent<TriggerWow>().enabledFromPrefab = true;
			wow.GetComponent<TriggerWow>().OnEnable();
			// The label's Z is zeroed so the praise text sits flat on its canvas plane.
			Vector3 labelPosition = wow.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition3D;
			labelPosition.z = 0;
			wow.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition3D = labelPosition;
		}
	}

	/// <summary>
	/// Ignored while respawning. With forceJump the character only bounces, when an enemy is under
	/// the feet or more than 0.5 below. forceAttack always counts as a kill. Otherwise a hit from
	/// above (ray, or enemy model more than 0.4 below) bounces and dazes the enemy, and any other
	/// hit kills unless already failing.
	/// </summary>
	public void EnemyHit(EnemyBase enemy, bool forceAttack, bool forceJump)
	{
		if (m_IsRespawning)
		{
			return;
		}

		if (forceJump)
		{
			if (IsEnemyUnder() || enemy.transform.position.y + 0.5f < transform.position.y)
			{
				// Jump on enemy
				Get<DialogDailyTasks>().Trigger(TaskAction.JumpOnMonster);
				Jump(m_FirstJumpVelocity);
			}
			// else do nothing and get hit
			return;
		}

		if (forceAttack)
		{
			Get<Sounds>().PlayNarrationFor(Narrations.GotHit, this);
			Debug.Log("363");
			// Logs the same event twice, once with the level name and once with the current
			// segment name.
			PsdkSingleton<PSDKWrapper>.Instance.LogNonTimedEvent("Level_Fail_by_Enemies", "Level", Get<LevelGeneration>().GetLevelName(false));
			PsdkSingleton<PSDKWrapper>.Instance.LogNonTimedEvent("Level_Fail_by_Enemies", "Segment_Id", DebugCurrentPlatform.m_Instance.GetCurrentSegmentName());
			m_Killer = enemy;
			StartCoroutine(JumpFromEdge());
		}
		else if (IsEnemyUnder() || enemy.GetModel().position.y + 0.4f < transform.position.y)
		{
			// Jump on enemy
			Get<DialogDailyTasks>().Trigger(TaskAction.JumpOnMonster);
			Jump(m_FirstJumpVelocity);
			enemy.SetDizzy();
		}
		else if (!m_Failing)
		{
			Get<Sounds>().PlayNarrationFor(Narrations.GotHit, this);
			Debug.Log("379");
			Debug.Log(PsdkSingleton<PSDKWrapper>.Instance == null);
			PsdkSingleton<PSDKWrapper>.Instance.LogNonTimedEvent("Level_Fail_by_Enemies", "Level", Get<LevelGeneration>().GetLevelName(false));
			PsdkSingleton<PSDKWrapper>.Instance.LogNonTimedEvent("Level_Fail_by_Enemies", "Segment_Id", DebugCurrentPlatform.m_Instance.GetCurrentSegmentName());
			m_Killer = enemy;
			StartCoroutine(JumpFromEdge());
		}
	}
	/// <summary>
	/// Stops at once if no level is loaded. It records the hit spot for findClosestRespawnPoint,
	/// sets failing, which halts normal movement and jumping, and launches the body up, backward
	/// and sideways. While grounded it keeps pushing sideways so the body slides off. Once the
	/// model falls below y = −2, Fail(true) runs.
	/// </summary>
	IEnumerator JumpFromEdge()
	{
		if (!App.m_Instance.m_LoadedLevel)
			yield break;

        m_WasHitByEnemy = true;
		m_EnemyHitPosition = transform.position;
		m_Failing = true;
		m_RigidBody.velocity = m_Model.right * 4f + Vector3.up * 17f + m_Model.forward * -5f;

		while (m_Model.transform.position.y > -2)
		{
			if (m_Grounded)
			{
				m_RigidBody.AddForce(m_Model.right * 3f, ForceMode.VelocityChange);
			}

			yield return null;
		}
		m_Failing = false;
		Fail(true);
	}

	/// <summary>
	/// Acts only when the character is not immortal, is ready and is not respawning. Because it
	/// turns ready off and immortality on, further calls during the same death do nothing. Without
	/// an App the object is destroyed; single player shows the fail dialog, and multiplayer plays a
	/// sound and respawns through Prefabs.
	/// </summary>
	public void Fail(bool fall = true)
	{
		if (!m_Immortal && m_Ready && !m_IsRespawning)
		{
			SetReady(false);
			m_RigidBody.isKinematic = true;
			if (m_App == null)
			{
				Destroy(gameObject);
			}
			else
			{
				// Level is over
				if (!Get<Levels>().isPlayingMultiplayer())
				{
					Get<HUD>().EnableJump(false);
					Get<DialogFail>().ShowDialog(true, fall);
				}
				else
				{
					Get<Sounds>().PlayOuch(gameObject);
					Get<Prefabs>().RespawnPlayerObject(gameObject, true);
				}
			}

			m_Immortal = true;
			m_Failing = true;
		}
	}

	public bool IsRunningTo()
	{
		return m_IsRunningTo;
	}

	public void SetRestartPosition(Vector3 pos)
	{
		m_RestartPosition = pos;
	}

	/// <summary>
	/// Undoes a failure. It clears the failing, respawn and enemy-hit flags, makes the body
	/// dynamic, and resets controls, speed, multiplier, magnet, size and frenzy to their defaults.
	/// It then teleports to m_RestartPosition and grants 1.2 s of immortality. With wait set, the
	/// runner is also held at speed 0 for one second.
	/// </summary>
	public void BackToRestartPosition(bool wait = false)
	{
		Debug.Log("BackToRestartPosition");
		m_Failing = false;
		m_FirstJump = false;
		m_SecondJump = false;
		m_RigidBody.isKinematic = false;
		m_IsRespawning = false;
		SetDisableControlls(false, 0);
		SetSpeed(1, 0);
		SetMultiplier(1, 0);
		SetMagnetSize(1, 0);
		SetSize(0.7f, 0);
		SetFrenzy(false, 0);
		m_RunAnimationSpeed = 0;
		m_WasHitByEnemy = false;
		transform.position = m_RestartPosition;
		m_RigidBody.position = m_RestartPosition;
		m_RigidBody.velocity = Vector3.zero;
		m_Animator.enabled = true;
		SetReady(true);
		SetImmortal(true, 1.2f);
		if (wait)
		{
			SetSpeed(0, 1);
		}
	}

	public void DoTrick()
	{
		// The integer Range excludes its maximum, so the trick index is 1 to 4.
		int trickIndex = UnityEngine.Random.Range(1, 5);
		m_Animator.SetFloat("TrickIndex", trickIndex);
		m_Animator.SetTrigger("Trick");
	}

    /// <summary>
    /// Takes a new path segment and turns the run direction about Y: an angle of 90 turns +Z into
    /// +X. Only the main player's camera target turns with it.
    /// </summary>
    public void RotateDirection(float angle, Vector3 start, Vector3 end)
    {
		m_SnapStartPoint = start;
		m_SnapEndPoint = end;
		m_MoveDirection = Quaternion.Euler(0, angle, 0) * m_MoveDirection;
		if (gameObject == Get<Prefabs>().GetMainPlayer())
		{
			Get<CameraFollow>().RotateCameraTarget(angle);
		}
    }


	/// <summary>
	/// Caches the children and components the rest of the class relies on; the lookups assume they
	/// exist under these exact names. The initial scale, position and rotation saved at the end are
	/// used by SetSize and Reset.
	/// </summary>
	public override void Init()
	{
		m_Model = transform.Find("Player Model");
		m_ModelRenderer = m_Model.GetComponentInChildren<Renderer>();
		m_MagnetCollider = transform.Find("Magnet").GetComponent<SphereCollider>();
		m_Animator = m_Model.GetComponent<Animator>();
		m_RigidBody = GetComponent<Rigidbody>();

		m_MiddlePoint = GetComponent<CapsuleCollider>().center;

		m_SlideParticle = transform.Find("SlideParticles").GetComponent<ParticleSystem>();
		m_SlideParticle.gameObject.SetActive(false);

		m_MagnetEffect = m_Model.transform.FindDeep("MagnetEffect").gameObject;
		if (m_MagnetEffect != null)
		{
			m_MagnetEffectRotation = m_MagnetEffect.transform.rotation;
		}

		m_SnapStartPoint = Vector3.zero;
		m_SnapEndPoint = Vector3.forward * 1000000;

		// Setup feet rays
		InitFloorCheckers();

		m_InitScale = m_Model.localScale;
		m_InitPosition = transform.position;
		m_InitRotation = transform.eulerAngles;
	}

	/// <summary>
	/// Returns the character to its state after Init. It clears effects through their setters with
	/// default values, detaches it from any rope parent, restores the initial transform, faces +Z,
	/// and clears coins, jump and rope flags. The path start is shifted by the prefab's hole
	/// offset.
	/// </summary>
	public override void Reset()
	{
		// Reset speed multiplier
		SetDisableControlls(false, 0);
		SetSpeed(1, 0);
		SetMultiplier(1, 0);
		SetMagnetSize(1, 0);
		SetSize(0.7f, 0);
		SetFlying(false, 0);
		SetFrenzy(false, 0);
		SetReady(false);

		// Move Character Back
		transform.parent = null;
		transform.position = m_InitPosition;
		transform.eulerAngles = m_InitRotation;
		m_MoveDirection = Vector3.forward;
		m_RigidBody.isKinematic = false;
		m_RigidBody.velocity = Vector3.zero;
		m_RigidBody.position = m_InitPosition;
		// Interpolation is switched back on because GrabRope turns it off.
		m_RigidBody.interpolation = RigidbodyInterpolation.Interpolate;
		m_RestartPosition = Vector3.zero;

		m_SnapStartPoint = Vector3.zero + Get<Prefabs>().m_CharacterInHoleZOffset;
		m_SnapEndPoint = Vector3.forward * 1000000;

		// Reset collected coins
		m_CollectedCoins = 0;

		m_Failing = false;
		m_Animator.enabled = true;
		m_FirstJump = false;
		m_SecondJump = false;
		m_IsOnRope = false;
		m_CanJumpOnRope = true;
		m_LastRespawnPoint = null;
	}

	/// <summary>
	/// Respawn point chosen last time; the next search skips it, so repeated respawns do not return
	/// to the same point.
	/// </summary>
	GameObject m_LastRespawnPoint;
	/// <summary>
	/// After an enemy hit it returns the hit position unchanged. Otherwise it scores every object
	/// tagged Respawn, except the previous pick, by the dot product of its flat offset with
	/// m_MoveDirection, which is the distance ahead along the run. Above 1 counts as ahead and the
	/// smallest such score wins. Failing that, the largest of the rest (the nearest behind) wins:
	/// scores 5, 12 and −3 give 5, while −3 and −8 alone give −3. Returns false when no candidate
	/// exists.
	/// </summary>
	public bool findClosestRespawnPoint(ref Vector3 result)
	{
		if (m_WasHitByEnemy)
		{
			m_LastRespawnPoint = null;
			result = m_EnemyHitPosition;
			return true;
		}

		GameObject[] respawnPoints = GameObject.FindGameObjectsWithTag("Respawn");
		GameObject forwardClosestRespawnPoint = null;
		GameObject backClosestRespawnPoint = null;
		float forwardClosestDistance = 0;
		float backClosestDistance = 0;
		foreach (GameObject respawnPoint in respawnPoints)
		{
			if (m_LastRespawnPoint == respawnPoint)
			{
				continue;
			}

			Vector3 respawnPosition = respawnPoint.transform.position;
			respawnPosition.y = 0;
			Vector3 playerPosition = transform.position;
			playerPosition.y = 0;
			Vector3 targetDir = respawnPosition - playerPosition;
			float dot = Vector3.Dot(targetDir, m_MoveDirection);
			bool isForward = dot > 1;
			if (forwardClosestRespawnPoint == null || dot < forwardClosestDistance)
			{
				if (isForward)
				{
					forwardClosestRespawnPoint = respawnPoint;
					forwardClosestDistance = dot;
				}
			}
			if (backClosestRespawnPoint == null || dot > backClosestDistance)
			{
				if (!isForward)
				{
					backClosestRespawnPoint = respawnPoint;
					backClosestDistance = dot;
				}
			}
		}
		if (forwardClosestRespawnPoint != null)
		{
			m_LastRespawnPoint = forwardClosestRespawnPoint;
			result = forwardClosestRespawnPoint.transform.position;
		}
		else if (backClosestRespawnPoint != null)
		{
			m_LastRespawnPoint = backClosestRespawnPoint;
			result = backClosestRespawnPoint.transform.position;
		}
		else
		{
			m_LastRespawnPoint = null;
			return false;
		}
		// Moves the chosen point onto the path line, keeping its height.
		result = SnapPointToPath(result);
		return true;
	}

	public void SetMainNameColor()
	{
		Transform label = transform.FindChild("Label");
		label.GetComponent<TextMesh>().color = new Color(0.8901961f, 0.105882354f, 0.14901961f);
	}
	public void SetName(string name)
	{

		Transform label = transform.FindChild("Label");
		label.gameObject.SetActive(true);
		label.GetComponent<TextMesh>().text = name;
	}
	public void DisableName()
	{
		Transform label = transform.FindChild("Label");
		label.gameObject.SetActive(false);
	}

    /// <summary>
    /// Race timeout clock in unscaled time, so a zero time scale does not stop it.
    /// </summary>
    float m_TimeOut;
	bool m_IsTimedOut;
    bool m_IsTimeOutEnabled;
    public void EnableTimeOut()
    {
        m_IsTimeOutEnabled = true;
        m_IsTimedOut = false;
        m_TimeOut = 0;
    }

	/// <summary>
	/// Advances the race timeout, announces place changes for the main player in multiplayer, then
	/// runs every effect timer.
	/// </summary>
	void Update()
	{
        if (!m_IsTimedOut && m_IsTimeOutEnabled)
        {
            m_TimeOut = m_TimeOut + Time.unscaledDeltaTime;
            // Ninety unscaled seconds after EnableTimeOut, the race is failed through Prefabs,
            // once.
            if (m_TimeOut >= 90)
            {
                Get<Prefabs>().AttemptFailRace();
                m_IsTimedOut = true;
            }
        }

        if (m_App != null && Get<Levels>().isPlayingMultiplayer())
        {
            int playerId = Get<Prefabs>().GetPlayerId(this.gameObject);
            int currentPlayerPlace = Get<HUD>().GetPlayerPlace(playerId);
            // A nonzero place from Prefabs switches ignore mode on; only the main player's branch
            // counts the wait down and switches it off.
            m_IgnorePlace = m_IgnorePlace || Get<Prefabs>().GetPlace(gameObject) != 0;
            if (Get<Prefabs>().GetMainPlayerId() == playerId)
            {
                if (m_IgnorePlace)
                {
                    m_IgnorePlaceWait -= Time.deltaTime;
                    if (m_IgnorePlaceWait < 0)
                    {
                        m_IgnorePlace = false;
                    }
                }
                else
                {
                    Sounds sounds = Get<Sounds>();
                    // Announces only when the HUD place differs from the one stored last frame.
                    // Places 1–4 have their own clips and any other value uses the default.
                    // m_Place is updated every frame, even while ignoring, so each change is heard
                    // at most once.
                    if (currentPlayerPlace != m_Place)
                    {
                        SoundClips narration = SoundClips.Fantastic;
                        switch (currentPlayerPlace)
                        {
                            case 1: narration = SoundClips.First; break;
                            case 2: narration = SoundClips.Second; break;
                            case 3: narration = SoundClips.Third; break;
                            case 4: narration = SoundClips.Fourth; break;
                        }
                        sounds.PlaySound(narration);
                    }
                }
            }
            m_Place = currentPlayerPlace;
        }

		// timers	
		CalcTimer(ref m_ControlsTimer, ref m_DisabledControls, delegate {
			SetDisableControlls(false);
		});

		CalcTimer(ref m_SpeedTimer, ref m_TempSpeed, delegate {
			SetSpeed();
		});

		CalcTimer(ref m_CoinMultiplierTimer, ref m_BoostedCoinMultiplier, delegate {
			SetMultiplier();
		});

		CalcTimer(ref m_MagnetTimer, ref m_BoostedMagnet, delegate {
			SetMagnetSize();
		});

		CalcTimer(ref m_SizeTimer, ref m_BoostedSize, delegate {
			SetSize();
		});

		CalcTimer(ref m_FlyTimer, ref m_Flying, delegate {
			SetFlying(false);
		});

		CalcTimer(ref m_FrenzyTimer, ref m_Frenzy, delegate {
			SetFrenzy(false);
		});

		CalcTimer(ref m_ImmortalTimer, ref m_Immortal, delegate {
			SetImmortal(false);
		});

		// When the DelayedJump wait ends, this sets a one-shot request that UpdateJump consumes on
		// its next run.
		CalcTimer(ref m_ForcedJumpTimer, ref m_ForcedJumpWait, delegate {
			ForceJump();
		});

		CalcTimer(ref m_UnhittableTimer, ref m_IsUnhittable, delegate {
			m_IsUnhittable = false;
		});

		CalcTimer(ref m_CustomGravityTimer, ref m_CustomGravity, delegate {
			m_CustomGravity = false;
		});

		CalcTimer(ref m_JumpOverrideTimer, ref m_JumpOverride, delegate {
			m_JumpOverride = false;
		});

		CalcTimer(ref m_StunTimer, ref m_Stunned, delegate {
			m_Stunned = false;
		});

		CalcTimer(ref m_StunningTimer, ref m_IsStunning, delegate {
			m_IsStunning = false;
		});

		CalcTimer(ref m_ShieldTimer, ref m_HasShield, delegate {
			m_HasShield = false;
			TurnOffPowerShield();
		});

		CalcTimer(ref m_PullTimer, ref m_IsPulled, delegate {
			m_IsPulled = false;
		});

		// A delayed power-up from UsePowerUp(delay) fires here by calling UsePowerUp with no
		// delay.
		CalcTimer(ref m_PowerUpTimer, ref m_UsePowerUp, delegate {
			m_UsePowerUp = false;
			UsePowerUp();
		});

		CalcTimer(ref m_MagnetEffectsTimer, ref m_MagnetEffects, delegate {
			m_MagnetEffects = false;
			EnableMagnetObjects(false);
		});

		CalcTimer(ref m_SuperClothTimer, ref m_SuperCloth, delegate {
			m_SuperCloth = false;
		});

		CalcTimer(ref m_WallJumpTimer, ref m_CantWallJump, delegate {
			m_CantWallJump = false;
		});

		// The fade counter counts down here while FixedUpdate turns it into texture opacity.
		CalcTimer(ref m_WhiteCounter, ref m_IsWhite, delegate {
			m_IsWhite = false;
		});

		CalcTimer(ref m_FlightSoundTimer, ref m_FlightSound, delegate {
			m_FlightSound = false;
			EndFlightSound();
		});
	}

	void EndFlightSound()
	{
		Get<Sounds>().PlaySoundAt(SoundClips.FlyPowerUpEnd, transform.position);
		if (m_FlyAudio != null)
		{
			m_FlyAudio.loop = false;
			m_FlyAudio.Recycle();
		}
		m_FlyAudio = null;
	}

	/// <summary>
	/// Sets the velocity directly. While pulled, FixedUpdate does not overwrite the horizontal
	/// velocity and UpdateJump ignores input, so the pull plays out for duration seconds.
	/// </summary>
	public void Pull(Vector3 velocity, float duration)
	{
		Jump(velocity);
		m_IsPulled = true;
		m_PullTimer = duration;
	}

	/// <summary>
	/// The shield makes IsUnhittable true. When the timer ends, TurnOffPowerShield stops its
	/// particles but leaves the object active.
	/// </summary>
	public void SetShield(float duration)
	{
		m_HasShield = true;
		m_ShieldTimer = duration;

		Transform shield = transform.FindDeep("PowerShield");
		if (shield != null)
		{
			shield.gameObject.SetActive(true);
			shield.gameObject.GetComponent<ParticleSystem>().Play();
		}
	}

	/// <summary>
	/// For duration seconds, UpdateStunning stuns every other player within distance for
	/// stunDuration.
	/// </summary>
	public void SetStunning(float distance, float stunDuration, float duration)
	{
		m_IsStunning = true;
		m_StunningTimer = duration;

		m_StunningDuration = stunDuration;
		m_StunDistance = distance;
	}

	void TurnOffPowerShield()
	{
		Transform shield = transform.FindDeep("PowerShield");
		if (shield != null)
		{
			shield.GetComponent<ParticleSystem>().Stop();
		}
	}

	/// <summary>
	/// Checks every player slot each LateUpdate. A target that is already stunned, unhittable or
	/// immortal is skipped, so each target is stunned once per stun and not restarted every frame.
	/// </summary>
	void UpdateStunning()
	{
		if (!m_IsStunning)
		{
			return;
		}
		Prefabs prefabs = Get<Prefabs>();
		for (int i = 0; i < prefabs.GetMaxPlayers(); ++i)
		{
			GameObject player = prefabs.GetPlayer(i);
			if (player != null && player != gameObject)
			{
				if (Vector3.Distance(player.transform.position, transform.position) < this.m_StunDistance)
				{
					CustomCharacterMotor playerMotor = player.GetComponent<CustomCharacterMotor>();
					if (!playerMotor.m_Stunned && !playerMotor.IsUnhittable() && !playerMotor.m_Immortal)
					{
						playerMotor.Stun(m_StunningDuration);
					}
				}
			}
		}
	}

	bool HasSpeedApplied()
	{
		return m_SpeedTimer > float.Epsilon;
	}

	/// <summary>
	/// For the human player, holding a number key 1–0 sets power-up 0–9 and holding Space uses it;
	/// a held key repeats every frame.
	/// </summary>
	void LateUpdate()
	{
		if (!m_IsAI)
		{
			if (Input.GetKey(KeyCode.Alpha1))
			{
				SetPowerUp(RandomPowerUp.Specific(0));
			}
			if (Input.GetKey(KeyCode.Alpha2))
			{
				SetPowerUp(RandomPowerUp.Specific(1));
			}
			if (Input.GetKey(KeyCode.Alpha3))
			{
				SetPowerUp(RandomPowerUp.Specific(2));
			}
			if (Input.GetKey(KeyCode.Alpha4))
			{
				SetPowerUp(RandomPowerUp.Specific(3));
			}
			if (Input.GetKey(KeyCode.Alpha5))
			{
				SetPowerUp(RandomPowerUp.Specific(4));
			}
			if (Input.GetKey(KeyCode.Alpha6))
			{
				SetPowerUp(RandomPowerUp.Specific(5));
			}
			if (Input.GetKey(KeyCode.Alpha7))
			{
				SetPowerUp(RandomPowerUp.Specific(6));
			}
			if (Input.GetKey(KeyCode.Alpha8))
			{
				SetPowerUp(RandomPowerUp.Specific(7));
			}
			if (Input.GetKey(KeyCode.Alpha9))
			{
				SetPowerUp(RandomPowerUp.Specific(8));
			}
			if (Input.GetKey(KeyCode.Alpha0))
			{
				SetPowerUp(RandomPowerUp.Specific(9));
			}

			if (Input.GetKey(KeyCode.Space))
			{
				UsePowerUp();
			}
		}
		if (m_MagnetEffect != null)
		{
			// The magnet effect's saved world rotation is reapplied each frame so it does not turn
			// with the model.
			m_MagnetEffect.transform.rotation = m_MagnetEffectRotation;
		}

		if (m_Ready && !m_Failing)
		{
			// The m_UsePowerUp check stops an AI from scheduling again while a delayed use is
			// pending; the 0.1–0.4 s delay is random.
			if (m_IsAI && m_PowerUp != null && !m_UsePowerUp && CanUsePowerUp() && m_PowerUp.ShouldBeUsed(this))
			{
				UsePowerUp(Random.Range(0.1f, 0.4f));
			}

			UpdateStunning();
			if (!m_IsOnRope)
			{
				UpdateRotation();
				if (!m_Flying && !m_IsRunningTo)
				{
					// Snapping is skipped while flying or on a scripted run, both of which leave
					// the path line.
					ProcessSnappingToPath(m_SnapStartPoint, m_SnapEndPoint, m_RigidBody.position, true);
				}
			}
			else
			{
				ProcessRope();
			}
			if (!m_Flying)
			{
				UpdateJump();
			}
			else
			{
				UpdateFlyingJump();
			}

		}
	}

	// avoid very rare bug where the player keeps the effect after respawn
	public void DisableEffects()
	{
		// Flags are cleared directly rather than through their setters, and the cloth object is
		// hidden at once instead of waiting for FixedUpdate.
		m_Flying = false;
		m_SuperCloth = false;
		m_Model.transform.FindDeep("SuperCloth").gameObject.SetActive(false);
		TurnOffPowerShield();
		EnableMagnetObjects(false);
		m_MagnetEffects = false;
		m_CustomGravity = false;
	}


	/// <summary>
	/// Fade state. FixedUpdate sets _MainTexOpacity to remaining time over the starting time, so a
	/// 2 s SetWhite goes from 1 to 0, then jumps back to 1 when the timer ends.
	/// </summary>
	bool m_IsWhite;
	float m_WhiteCounter;
	float m_WhiteStart;
	public void SetWhite(float duration)
	{
		m_IsWhite = true;
		m_WhiteCounter = duration;
		m_WhiteStart = duration;
	}

	/// <summary>
	/// Physics step. It samples obstacle and ground, records positions, updates cloth and fade,
	/// respawns a lagging AI, drives horizontal movement, the animator and any scripted run,
	/// applies extra gravity, limits falling speed, and detects falls.
	/// </summary>
	void FixedUpdate()
	{
		m_ObstacleInFront = IsObstacleInFront();
		m_Grounded = IsGrounded();

		m_LastPosition = m_CurrentPosition;
		m_CurrentPosition = transform.position;

		if (m_FlyAudio != null && !m_Flying)
		{
			Get<Sounds>().PositionAudio(m_FlyAudio.transform, transform.position);
		}

		m_Model.transform.FindDeep("SuperCloth").gameObject.SetActive(m_SuperCloth || m_Flying);

		Renderer renderer = GetComponentInChildren<Renderer>();

		if (m_IsWhite)
		{
			renderer.material.SetFloat("_MainTexOpacity", m_WhiteCounter / m_WhiteStart);
		}
		else
		{
			renderer.material.SetFloat("_MainTexOpacity", 1);
		}

		if (m_IsAI && m_Ready && !m_Stunned && !m_IsRespawning)
		{
			// An AI more than 80 HUD distance units behind the main player is respawned.
			if (m_App != null 
				&& IsFarBehind(Get<Prefabs>().GetMainPlayer())
				)
			{
				Get<Prefabs>().RespawnPlayerObject(gameObject);
			}
			
		}

		// Move if can

		if (m_Ready && !m_IsOnRope && !m_Failing && !m_IsPulled)
		{
			if (!m_Flying)
			{
				if (m_App != null) // in editor, LevelEditor, Leaderboard (aka not in app) the sound manager is not initialized.
				{
					if (m_Grounded)
					{
						// Steps play only on flat ground, or on a slope while moving upward.
						if (m_FullGrounded || m_RigidBody.velocity.y > 0)
						{
							Get<Sounds>().PlaySteps(gameObject);
						}
					}
				}

				UpdatePosition();
			}
			else
			{
				UpdateFlyingPosition();
			}
		}

		UpdateAnimator();

		if (m_IsRunningTo)
		{
			Vector3 runStartNoY = new Vector3(m_RunToStart.x, 0, m_RunToStart.z);
			Vector3 positionNoY = new Vector3(transform.position.x, 0, transform.position.z);
			Vector3 runDestNoY = new Vector3(m_RunToDest.x, 0, m_RunToDest.z);

			float dist = Vector3.Distance(runStartNoY, positionNoY);
			float threshold = 0.2f;

			// The run ends once the flat distance from the start reaches the target minus 0.2: a
			// 10-unit run ends after 9.8. Within 0.2 of the destination, the runner either stops
			// or resumes its earlier direction. Otherwise it was pushed off course, so RunTo
			// starts again from here.
			if (dist >= m_RunToDist - threshold)
			{
				m_IsRunningTo = false;
				float distNoY = Vector3.Distance(positionNoY, runDestNoY);
				if (distNoY <= threshold)
				{
					if (m_StopAfterRunTo)
					{
						SetReady(false);
					}
					else
					{
						m_MoveDirection = m_PreRunDirection;
					}
				}
				else
				{
					RunTo(m_RunToDest, m_StopAfterRunTo);
				}
			}

			if (!m_ObstacleInFront)
			{
				// During a scripted run, a force of five times gravity is added unless a platform
				// is directly ahead.
				m_RigidBody.AddForce(Physics.gravity * 5f);
			}
		}
		else if (m_CustomGravity)
		{
			// Applies the custom vertical force minus the world gravity vector each step, and only
			// outside scripted runs.
			m_RigidBody.AddForce(new Vector3(0, m_CustomGravityValue, 0) - Physics.gravity);
		}

		if (!m_Ready && !m_Failing)
		{
			// A runner that is not ready keeps only its vertical velocity, so it falls but does
			// not drift.
			m_RigidBody.velocity = new Vector3(0, m_RigidBody.velocity.y, 0);
		}

		if (m_RigidBody.velocity.y < -30)
		{
			// Falling speed is limited to 30 units per second.
			m_RigidBody.velocity = new Vector3(m_RigidBody.velocity.x, -30, m_RigidBody.velocity.z);
		}

		// check if falling
		if (!m_IsRespawning)
		{
			// Dropping below a local height of −12 fails the character, when no App exists or a
			// level is loaded.
			if (transform.localPosition.y <= -12)
			{
				// Falling
				// Send the player back here.
				if (m_App == null || App.m_Instance.m_LoadedLevel)
				{
					Fail(true);
				}
			}
		}
	}


	/// <summary>
	/// Resets the stored place and mutes place announcements for delay seconds, counted by the main
	/// player's Update.
	/// </summary>
	public void ResetPlace(float delay)
	{
		m_Place = 0;
		m_IgnorePlace = true;
		m_IgnorePlaceWait = delay;
	}

	void InitFloorCheckers()
	{
		Transform parentChecks = transform.Find("FloorChecks");
		m_FloorCheckers = new Transform[parentChecks.childCount];
		for (int i = 0; i < m_FloorCheckers.Length; i++)
		{
			m_FloorCheckers[i] = parentChecks.GetChild(i);
		}
	}

	/// <summary>
	/// Below 28 while sinking, the body is placed back at 28 with an upward velocity of 0.1.
	/// Horizontal speed is doubled through UpdatePosition(2), and vertical velocity is then clamped
	/// to between −7 and 80.
	/// </summary>
	void UpdateFlyingPosition()
	{
		if (m_RigidBody.position.y > m_FlyingHeight + m_FlyingUpOffset)
		{
			Vector3 velocity = m_RigidBody.velocity;
			velocity.y = Mathf.Clamp(velocity.y, float.MinValue, 0f);
			m_RigidBody.velocity = velocity;
		}

		if (m_RigidBody.position.y < m_FlyingHeight - m_FlyingDownOffset)
		{
			Vector3 velocity = m_RigidBody.velocity;
			if (velocity.y < 0f)
			{
				m_RigidBody.position = new Vector3(m_RigidBody.position.x, m_FlyingHeight - m_FlyingDownOffset, m_RigidBody.position.z);
				velocity.y = Mathf.Clamp(velocity.y, 0.1f, float.MaxValue);
				m_RigidBody.velocity = velocity;
			}
		}
		UpdatePosition(2f);
		m_RigidBody.velocity = new Vector3(m_RigidBody.velocity.x, Mathf.Clamp(m_RigidBody.velocity.y, -7, 80), m_RigidBody.velocity.z);
	}

	/// <summary>
	/// Replaces the horizontal velocity with direction × fixedDeltaTime × speed × multiply and
	/// keeps the vertical part; App.m_SpeedFaster triples the speed. A speed of zero leaves only
	/// vertical motion.
	/// </summary>
	void UpdatePosition(float multiply = 1f)
	{
		// Move character
		float speed = GetSpeed();
		if (App.m_SpeedFaster)
		{
			speed = speed * 3;
		}

		Vector3 velocity = Vector3.zero;
		if (speed != 0)
		{
			velocity = m_MoveDirection * Time.fixedDeltaTime * speed * multiply;
		}
		velocity.y = m_RigidBody.velocity.y;
		m_RigidBody.velocity = velocity;
	}

	/// <summary>
	/// Turns toward m_MoveDirection by at most 180° per second, so a 90° path turn takes half a
	/// second to face.
	/// </summary>
	void UpdateRotation()
	{
		// Rotation
		Quaternion turnTo = Quaternion.identity;
		turnTo = Quaternion.LookRotation(transform.position + m_MoveDirection - transform.position);

		transform.rotation = Quaternion.RotateTowards(transform.rotation, turnTo, 180 * Time.deltaTime);
	}

	/// <summary>
	/// Pushes ground, flight, stun and rope state to the animator. It then eases MoveSpeed toward
	/// m_Speed, or toward 0 when blocked or not ready, by 1 per second. Because GetSpeed uses this
	/// value, run speed ramps with it: from 0 to 1 takes one second.
	/// </summary>
	void UpdateAnimator()
	{
		// Update animator
		m_Animator.SetBool("FullGrounded", m_FullGrounded);
		m_Animator.SetBool("Grounded", m_Grounded);
		m_Animator.SetFloat("YVelocity", m_RigidBody.velocity.y);
		m_Animator.SetBool("Flying", m_Flying || m_SuperCloth);
		m_Animator.SetBool("Stunned", m_Stunned);

		SpeedTrail speedTrail = gameObject.GetComponentInChildren<SpeedTrail>();
		if (speedTrail != null)
		{
            speedTrail.SetFlightHeight(m_Flying || m_SuperCloth);
		}

		// Update Animation
		Vector3 velocity = m_RigidBody.velocity;
		m_Animator.SetFloat("DistanceToTarget", velocity.magnitude);

		m_Animator.SetBool("OnRope", m_IsOnRope);

		float runSpeed = 0;
		if (!IsObstacleInFront() && m_Ready)
		{
			runSpeed = m_Speed;
			m_CharacterNowRunning = true;
		}
		else
		{
			// Becoming blocked while running on flat ground plays the got-stuck narration.
			// m_CharacterNowRunning then turns off, so it plays once per stop.
			if (m_App != null && m_CharacterNowRunning && m_Ready && !m_IsOnRope && m_FullGrounded && m_Grounded)
			{
				Get<Sounds>().PlayNarrationFor(Narrations.GotStuck, this);
			}
			runSpeed = 0;
			m_CharacterNowRunning = false;
		}
		
		m_RunAnimationSpeed = Mathf.MoveTowards(m_RunAnimationSpeed, runSpeed, Time.deltaTime);
		m_Animator.SetFloat("MoveSpeed", m_RunAnimationSpeed);

		float lastSwingDir = m_Animator.GetFloat("SwingDirection");
		// Eases at 2 per second toward the cosine between the last step's motion and the run
		// direction: 1 when moving forward, −1 when moving backward.
		float swingDir = Mathf.MoveTowards(lastSwingDir, Vector3.Dot((m_CurrentPosition - m_LastPosition).normalized, m_MoveDirection), Time.deltaTime * 2);
		m_Animator.SetFloat("SwingDirection", swingDir);
	}

	void TriggerSecondJumpAnimation()
	{
		m_Animator.SetTrigger("SecondJump");
	}

	void TriggerSlide()
	{
		if (m_App != null)
		{
			Get<Sounds>().PlaySoundAt(SoundClips.Slide, transform.position);
		}
		m_Animator.SetTrigger("SlideTrigger");
	}

	/// <summary>
	/// Counts down the 7 s grip set by GrabRope and starts the release when it runs out. Each frame
	/// it eases the body at 4 units per second toward the rope's first child, or toward the grip
	/// point when the rope has at most one child, and levels its local rotation at 80° per second.
	/// </summary>
	void ProcessRope()
	{
		if (!m_IsOnRope)
		{
			return;
		}

		if (m_RopeCollider == null)
		{
			return;
		}

		if (m_OnRopeTimer > 0)
		{
			m_OnRopeTimer -= Time.deltaTime;
		}
		else
		{
			// Kept above zero until ReleaseRope clears it after its 0.1 s wait, so the release
			// starts once.
			m_OnRopeTimer = 1;
			StartCoroutine(ReleaseRope());
		}

		if (m_RopeCollider.childCount > 1)
		{
			transform.localPosition = Vector3.MoveTowards(transform.localPosition, m_RopeCollider.GetChild(0).localPosition - m_MiddlePoint, Time.deltaTime * 4);
			transform.localRotation = Quaternion.RotateTowards(transform.localRotation, Quaternion.identity, Time.deltaTime * 80f);
		}
		else
		{
			transform.localPosition = Vector3.MoveTowards(transform.localPosition, m_MiddlePoint * -1, Time.deltaTime * 4);
			transform.localRotation = Quaternion.RotateTowards(transform.localRotation, Quaternion.identity, Time.deltaTime * 80f);
		}
	}

	/// <summary>
	/// Uses the unclamped projection, so points beyond either end of the segment still land on the
	/// extended line; the height is kept.
	/// </summary>
	public Vector3 SnapPointToPath(Vector3 position)
	{
		Vector3 closestPoint = FindClosestToPath(m_SnapStartPoint, m_SnapEndPoint, position, false);
		closestPoint.y = position.y;
		return closestPoint;
	}

	/// <summary>
	/// Uses the clamped projection and moves the body only when it is more than 0.1 off the line in
	/// XZ, keeping its height.
	/// </summary>
	void ProcessSnappingToPath(Vector3 A, Vector3 B, Vector3 P, bool segmentClamp)
	{
		Vector3 closestPoint = FindClosestToPath(A, B, P, segmentClamp);
		float dist = Vector3.Distance(new Vector3(P.x, 0, P.z), new Vector3(closestPoint.x, 0, closestPoint.z));
		if (dist > 0.1f)
		{
			m_RigidBody.position = new Vector3(closestPoint.x, m_RigidBody.position.y, closestPoint.z);
		}
	}

	/// <summary>
	/// Projects point onto the line through a and b using only X and Z, then shifts the result
	/// sideways by m_Track along the normalised cross product of up and ab. Example: a = (0,0,0), b
	/// = (0,0,10), point = (3,0,4) gives distance 0.4 and closest (0,0,4); up × ab points along +X,
	/// so an m_Track of 2 gives (2,0,4).
	/// </summary>
	Vector3 FindClosestToPath(Vector3 a, Vector3 b, Vector3 point, bool segmentClamp)
	{
		Vector3 ap = point - a;
		Vector3 ab = b - a;

		float magnitudeAB = ab.x * ab.x + ab.z * ab.z; //Magnitude of AB vector (it's length squared)
		float ABAPproduct = ap.x * ab.x + ap.z * ab.z; //The product of a magnitude of vector AB and a magnitude of projection vector onto AB
		float distance = ABAPproduct / magnitudeAB; //The normalized "distance" from a to closest point

		if (segmentClamp)
		{
			if (distance < 0f)
			{
				distance = 0f;
			}
			else if (distance > 1f)
			{
				distance = 1f;
			}
		}
	

		Vector3 closestPoint = a + ab * distance;
		Vector3 cross = Vector3.Cross(new Vector3(0, 1, 0), ab).normalized;
		closestPoint += cross * this.m_Track;

		return closestPoint;
	}

	/// <summary>
	/// While the flag is set, the timer drops by deltaTime as long as it is positive. On the first
	/// frame it is zero or less, the flag and the timer are cleared and the delegate runs, so an
	/// effect set with time 0 ends on the next frame.
	/// </summary>
	void CalcTimer(ref float Timer, ref bool Enable, VoidDelegate EndDelegate)
	{
		if (Enable)
		{
			if (Timer > 0)
			{
				Timer = Timer - Time.deltaTime;
			}
			else
			{
				Enable = false;
				Timer = 0;
				if (EndDelegate != null)
				{
					EndDelegate();
				}
			}
		}
	}

	/// <summary>
	/// One-shot jump request from InputJump, consumed by UpdateJump or UpdateFlyingJump. The two
	/// flags below mark which jumps are used; IsGrounded clears both on landing.
	/// </summary>
	bool m_InputJump;
	public bool m_FirstJump = false;
	public bool m_SecondJump = false;

	bool m_ObstacleInFront;

	public bool m_IsOnRope = false;

	bool m_StrongJump = false;


	float m_StunningTimer;
	bool m_IsStunning;
	float m_StunningDuration;
	float m_StunDistance;

	bool m_CantWallJump = false;
	float m_WallJumpTimer = 0;

	bool m_HasShield;
	float m_ShieldTimer;

	bool m_IsAI = false;

	/// <summary>
	/// A strong jump is consumed by the next UpdateJump press that reaches its branch.
	/// </summary>
	public void InputJump(bool isStrong = false)
	{
		m_InputJump = true;
		m_StrongJump = isStrong;
	}

	/// <summary>
	/// Reads only the most recent touch, and only on the right half of the screen when not over a
	/// UI element; AI ignores touches. Began means press, and Moved or Stationary means hold.
	/// Otherwise both flags keep their incoming values.
	/// </summary>
	void CheckJump(ref bool jumpHold, ref bool jumpDown)
	{
		if (!IsAI() && Input.touchCount > 0)
		{
			var touch = Input.GetTouch(Input.touchCount - 1);
			if (!EventSystem.current.IsPointerOverGameObject(touch.fingerId))
			{
				if (touch.position.x >= Screen.width / 2)
				{
					jumpHold = touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary;
					jumpDown = touch.phase == TouchPhase.Began;
				}
			}
		}
	}

	/// <summary>
	/// A tap sets the velocity to half the first-jump velocity. Holding adds an upward force of 55
	/// each frame, within the clamps of UpdateFlyingPosition.
	/// </summary>
	void UpdateFlyingJump()
	{
		if (m_DisabledControls)
		{
			return;
		}
		if (m_FlyingHeight == 0)
		{
			return;
		}
		bool jumpHold = false;
		bool jumpDown = false;

		CheckJump(ref jumpHold, ref jumpDown);

		
		if (m_InputJump)
		{
			jumpDown = true;
			m_InputJump = false;
		}

		if(jumpDown)
		{
			Jump(m_FirstJumpVelocity / 2);
		}
		if (jumpHold)
		{
			m_RigidBody.AddForce(Vector3.up * 55, ForceMode.Force);
		}
	}

	void ForceJump()
	{
		m_DoForcedJump = true;
	}

	/// <summary>
	/// Requests are consumed every call, even when no jump results. A press is used by the first
	/// branch that applies: rope release, strong jump (30 up), jump override (high velocity above y
	/// = 35), first jump, an airborne second jump, then a wall jump. Wall jumps are limited to one
	/// per 0.3 s.
	/// </summary>
	void UpdateJump()
	{
		if (m_DisabledControls)
		{
			return;
		}

		if (m_Failing)
		{
			return;
		}

		if (m_Stunned || m_IsPulled)
		{
			return;
		}
		bool jumpDown = false;
		bool jumpHold = false;

		CheckJump(ref jumpHold, ref jumpDown);

		if (m_InputJump || m_DoForcedJump)
		{
			jumpDown = true;
		}
		m_DoForcedJump = false;
		m_InputJump = false;

		if (jumpDown)
		{
			if (m_IsOnRope)
			{
				StartCoroutine(ReleaseRope());
			}
			else if (m_StrongJump)
			{
				Jump(new Vector3(0, 30, 0));
				m_StrongJump = false;
			}
			else if(m_JumpOverride)
			{
				m_FirstJump = true;
				if (transform.position.y > 35)
				{
					Jump(m_JumpOverrideVelocityHigh);
				}
				else
				{
					Jump(m_JumpOverrideVelocityLow);
				}
			}
			else if (!m_FirstJump)
			{
				m_FirstJump = true;
				Jump(m_FirstJumpVelocity);
			}
			else if (!m_Grounded && !m_SecondJump)
			{
				m_FirstJump = true;
				m_SecondJump = true;
				TriggerSecondJumpAnimation();
				Jump(m_SecondJumpVelocity);
			}
			else if (m_ObstacleInFront && !m_CantWallJump) // wall jump
			{
				Jump(m_ClimbVelocity);
				m_CantWallJump = true;
				m_WallJumpTimer = 0.3f;
			}
		}
	}

	/// <summary>
	/// Ignored while a delayed jump is already waiting, so the first delay wins.
	/// </summary>
	public void DelayedJump(float delay)
	{
		if (!m_ForcedJumpWait)
		{
			m_ForcedJumpWait = true;
			m_ForcedJumpTimer = delay;
		}
	}

	/// <summary>
	/// Replaces the whole velocity and hides the slide particles.
	/// </summary>
	public void Jump(Vector3 velocity)
	{
		if (m_App != null)
		{
			Get<Sounds>().PlaySoundAt(SoundClips.PlayerJump, transform.position);
		}

		m_RigidBody.velocity = velocity;
		if (m_SlideParticle.gameObject.activeSelf)
		{
			m_SlideParticle.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Zero whenever a platform is directly ahead or the character is stunned, which stops
	/// horizontal motion in UpdatePosition.
	/// </summary>
	float GetSpeed()
	{
		if (IsObstacleInFront() || m_Stunned)
		{
			return 0;
		}
		return m_RunSpeed * m_RunAnimationSpeed * this.m_Speed;
	}

	/// <summary>
	/// Casts down from each floor checker up to 9999 units and returns the lowest hit on a solid
	/// collider or a Platform-tagged trigger. The rays start at the checkers, not at the position
	/// argument, which only supplies the starting value and the height a hit must be below.
	/// </summary>
	public Vector3 GetGroundBelow(Vector3 position)
	{
		Vector3 pos = position;

		foreach (Transform check in m_FloorCheckers)
		{
			RaycastHit hit;
			if (Physics.Raycast(check.position, Vector3.down, out hit, 9999f))
			{
				Collider col = hit.transform.GetComponent<Collider>();
				if(col != null)
				{
					if (!col.isTrigger || col.CompareTag("Platform"))
					{
						if(hit.point.y < pos.y)
						{
							pos = hit.point;
						}
					}
				}
			}
		}

		return pos;
	}

	/// <summary>
	/// Casts from each floor checker for the collider's half height plus 0.4. The first valid hit
	/// after being airborne plays the landing sound, clears both jumps, and schedules the coin
	/// check for the next physics step. The last checker that hits decides m_FullGrounded, and with
	/// no hit it resets to true.
	/// </summary>
	bool IsGrounded()
	{
		bool grounded = false;
		float colliderHeight = GetComponent<Collider>().bounds.extents.y;
		foreach (Transform check in m_FloorCheckers)
		{
			Debug.DrawRay(check.position, Vector3.down * (colliderHeight + 0.4f), Color.red);
			RaycastHit hit;
			if (Physics.Raycast(check.position, Vector3.down, out hit, colliderHeight + 0.4f))
			{
				Collider col = hit.transform.GetComponent<Collider>();
				if(col != null)
				{
					if (!col.isTrigger || col.CompareTag("Platform"))
					{
						if (!m_Grounded && !grounded) // reset first jump when hit the ground, once for all checkers
						{
							if (m_App != null)
							{
								Get<Sounds>().PlaySoundAt(SoundClips.LandFromJump, transform.position);
							}
							m_FirstJump = false;
							m_SecondJump = false;

							// timing for coins taken
							Invoke("CheckIfCoinsFinished", Time.fixedDeltaTime);
						}
						grounded = true;
						bool lastFullGrounded = m_FullGrounded;
						m_FullGrounded = Vector3.Angle(hit.normal, Vector3.up) < 18;
						// Slide particles show only on a slope of 18° or more while moving
						// downward.
						if (m_SlideParticle.gameObject.activeSelf != (!m_FullGrounded && m_RigidBody.velocity.y < 0))
						{
							m_SlideParticle.gameObject.SetActive(!m_FullGrounded && m_RigidBody.velocity.y < 0);
						}

						// The slide animation triggers on the step that moves from flat ground
						// onto a slope descending in the facing direction.
						if (!m_FullGrounded && lastFullGrounded && Vector3.Dot(hit.normal, transform.forward) > 0)
						{
							TriggerSlide();
						}
					}
				}
			}
		}

		if (!grounded)
		{
			m_FullGrounded = true;
		}

		return grounded;
	}

	/// <summary>
	/// Uses a shorter reach than IsGrounded, half height plus 0.3, and only Enemy-tagged hits
	/// count.
	/// </summary>
	bool IsEnemyUnder()
	{
		float colliderHeight = GetComponent<Collider>().bounds.extents.y;
		foreach (Transform check in m_FloorCheckers)
		{
			Debug.DrawRay(check.position, Vector3.down * (colliderHeight + 0.3f), Color.red);
			RaycastHit hit;
			if (Physics.Raycast(check.position, Vector3.down, out hit, colliderHeight + 0.3f))
			{
				if(hit.collider.CompareTag("Enemy"))
				{
					return true;
				}


			}
		}

		return false;
	}

	PowerUp m_PowerUp;

	/// <summary>
	/// One ray, 1.25 units long from one unit above the pivot, along the facing direction; only
	/// Platform-tagged hits count as an obstacle.
	/// </summary>
	bool IsObstacleInFront()
	{
		Ray front = new Ray(transform.position + new Vector3(0,1,0), transform.forward);

		RaycastHit hit;
		if (Physics.Raycast(front, out hit, 1.25f))
		{
			if (hit.collider.CompareTag("Platform"))
			{
				return true;
			}
		}

		return false;
	}

	public void SetPowerUp(PowerUp value)
	{
		m_PowerUp = value;
		Get<HUD>().UpdatePowerUp();
	}

	public PowerUp GetPowerUp()
	{
		return m_PowerUp;
	}

	/// <summary>
	/// A delay above epsilon only schedules the use and returns false. An immediate use returns
	/// false and keeps the power-up when use is blocked; otherwise it activates any held power-up
	/// and always clears the slot.
	/// </summary>
	public bool UsePowerUp(float delay = 0)
	{
		bool used = false;

		if (delay > float.Epsilon)
		{
			m_UsePowerUp = true;
			m_PowerUpTimer = delay;
		}
		else
		{
			if (!CanUsePowerUp())
			{
				return used;
			}

			if (m_PowerUp != null)
			{
				m_PowerUp.Activate(this);
				used = true;
			}

			m_PowerUp = null;
			Get<HUD>().UpdatePowerUp();
		}

		return used;
	}

	/// <summary>
	/// The first grab while allowed hangs the kinematic body under the rope at the grip point,
	/// clears both jumps and starts the 7 s grip; grabbing stays off until 0.3 s after release.
	/// Later calls while on a rope only reparent.
	/// </summary>
	public void GrabRope(Transform rope)
	{
		m_RopeCollider = rope;
		if (m_CanJumpOnRope)
		{
			m_FirstJump = false;
			m_SecondJump = false;
			m_IsOnRope = true;
			m_CanJumpOnRope = false;
			m_RigidBody.isKinematic = true;
			m_RigidBody.interpolation = RigidbodyInterpolation.None;
			transform.parent = rope;
			transform.localPosition = Vector3.zero - m_MiddlePoint;
			transform.localEulerAngles = Vector3.zero;
			m_OnRopeTimer = 7;
		}
		else if(m_IsOnRope)
		{
			transform.parent = rope;
		}
	}

	/// <summary>
	/// Disables grabbing on that rope, waits 0.1 s to sample the swing, then restores physics and
	/// detaches. The jump is 0.7 of the first jump plus a small push along the swing, of length 2 ×
	/// deltaTime (0.04 at 50 frames per second). A second jump stays blocked until 0.6 s after the
	/// release starts.
	/// </summary>
	IEnumerator ReleaseRope()
	{
		m_RopeCollider.GetComponent<TriggerRope>().DisableGrabbing();
		m_SecondJump = true;
		Vector3 startPosition = transform.position;
		yield return new WaitForSeconds(0.1f);
		Vector3 endPosition = transform.position;
		transform.eulerAngles = Vector3.zero;
		m_Model.transform.localEulerAngles = new Vector3(0, m_Model.transform.localEulerAngles.y, 0);
		m_RigidBody.interpolation = RigidbodyInterpolation.Interpolate;
		m_RigidBody.isKinematic = false;
		transform.parent = null;

		m_OnRopeTimer = 0;
		m_IsOnRope = false;
		Jump((endPosition - startPosition).normalized * Time.deltaTime * 2 + m_FirstJumpVelocity * 0.7f);
		m_FirstJump = true;

		m_RopeCollider = null;

		yield return new WaitForSeconds(0.2f);
		m_CanJumpOnRope = true;
		m_RopeCollider = null;

		yield return new WaitForSeconds(0.3f);
		m_SecondJump = false;
	}

	/// <summary>
	/// While an override is active, every jump press uses these velocities instead of the first and
	/// second jump logic.
	/// </summary>
	bool m_JumpOverride = false;
	Vector3 m_JumpOverrideVelocityLow = new Vector3(0, 13, 0);
	Vector3 m_JumpOverrideVelocityHigh = new Vector3(0, 8, 0);

	public void SetJumpOverride(float forceLow, float forceHigh, float duration)
	{
		m_JumpOverride = true;
		m_JumpOverrideVelocityLow = new Vector3(0, forceLow, 0);
		m_JumpOverrideVelocityHigh = new Vector3(0, forceHigh, 0);
		m_JumpOverrideTimer = duration;
	}

	bool m_CustomGravity = false;
	float m_CustomGravityValue = 0;
	/// <summary>
	/// Sets the value FixedUpdate uses for its vertical force; the Update timer turns it off after
	/// duration.
	/// </summary>
	public void SetCustomGravity(float force, float duration)
	{
		m_CustomGravity = true;
		m_CustomGravityValue = force;
		m_CustomGravityTimer = duration;
	}

	/// <summary>
	/// Stuns for duration: jumping, movement speed and power-up use stop, and magnet objects and
	/// cloth are dropped. The character id chooses how high the stars sit above the character, and
	/// unknown ids use zero. Multiplayer reads the id by player id, single player from character
	/// selection.
	/// </summary>
	public void Stun(float duration)
	{
		
		m_Stunned = true;
		m_StunTimer = duration;

		EnableMagnetObjects(false);
		m_SuperCloth = false;

		int playerId = Get<Prefabs>().GetPlayerId(gameObject);
		string characterId;
		if (Get<Levels>().isPlayingMultiplayer())
		{
			characterId = Get<DialogMultiplayer>().GetPlayerCharacter(playerId);
		}
		else
		{
			characterId = Get<DialogCharacterSelection>().GetCurrentCharacterID();
		}
		Vector3 characterOffset = new Vector3(0, 0, 0);

		switch(characterId)
		{
			case "Character_Alice":
				characterOffset = new Vector3(0, 2.6f, 0);
				break;
			case "Character_MadHatter":
				characterOffset = new Vector3(0, 3.2f, 0);
				break;
			case "Character_Queen":
				characterOffset = new Vector3(0, 3.7f, 0);
				break;
			case "Character_Cat":
				characterOffset = new Vector3(0, 1.7f, 0);
				break;
		}

		GameObject stars = Get<Prefabs>().SpawnEffect(PrefabEffect.Stars, transform.position, Quaternion.AngleAxis(-90, new Vector3(1, 0, 0)), duration);
		// The stars are parented so they follow the character for their lifetime.
		stars.transform.parent = transform;
		stars.transform.localPosition = characterOffset;

		App.m_Instance.Get<Sounds>().PlaySoundAt(SoundClips.Stunned, transform.position);
	}

	public void SetCharacterId(string value)
	{
		m_CharacterId = value;
	}

	public string GetCharacterId()
	{
		return m_CharacterId;
	}

	public bool CanUsePowerUp()
	{
		return !m_Stunned && !m_Failing && m_PowerUpsEnabled;
	}

	public void EnablePowerUpUse(bool value = true)
	{
		m_PowerUpsEnabled = value;
	}

	/// <summary>
	/// Compares the HUD distances of the two players: with 200 for the other and 110 for this one,
	/// the gap of 90 exceeds the default 80, so the result is true.
	/// </summary>
	public bool IsFarBehind(GameObject player, float distance = 80)
	{
		HUD hud = Get<HUD>();
		Prefabs prefabs = Get<Prefabs>();
		float ownDistance = hud.GetPlayerDistance(prefabs.GetPlayerId(gameObject));
		float otherDistance = hud.GetPlayerDistance(prefabs.GetPlayerId(player));
		return otherDistance - ownDistance > distance;
	}
}
