/*
 * Moves the camera toward a target every LateUpdate, lerping its position to target plus m_Offset
 * plus the current look offset, and turning it to face the target or a locked point. Other code
 * steers it through the multiplayer start calls, LockOnPoint, the Lock switches,
 * RotateCameraTarget and ZoomWithValue, which all edit the offset fields that LateUpdate reads.
 * After following, each frame raises or lowers the camera while the player is airborne and zooms
 * with the player's run speed in multiplayer after a three-second wait. In single player it also
 * swings the look offset while the player is failing or stuck, and fails a stuck player once it is
 * out of view. Init must run before Reset, since Reset restores the values Init captured.
 */
using UnityEngine;
using System.Collections;
using TabTale.Plugins.PSDK;

//
// Main functionality: Camera follow target on particular position
//
[CreateAssetMenu (fileName = "CameraFollow.cs", menuName = "Scripts/Utility/CameraFollow.cs")]
public class CameraFollow : MainComponent 
{
    /// <summary>
    /// Player motor looked up lazily in LateUpdate; nothing follows until it is found.
    /// </summary>
    private CustomCharacterMotor	m_Player;
    
    /// <summary>
    /// Snapshot taken by Init, restored by Reset; the offsets are also restored by the multiplayer
    /// start and stop calls.
    /// </summary>
    private Vector3 m_InitPosition;
    private Vector3 m_InitRotation;
    private Vector3 m_InitOffset;
    private Vector3 m_InitLookOffset;

	/// <summary>
	/// Set by ZoomWithValue when zooming is true, with m_BeforeZoom holding the pre-zoom offset;
	/// PositionToPlayer restores that offset and clears the flag.
	/// </summary>
	private bool m_ZoomedTrigger;
	public Vector3	m_BeforeZoom;

    public Transform m_Target;
    /// <summary>
    /// Position offset from the target; its y is forced to 2 or 6 by PositionToPlayer and
    /// ProcessJumpOffset.
    /// </summary>
    public Vector3 m_Offset;
    
    /// <summary>
    /// Base look offset that m_CurrentLookOffset falls back to when no jump, stun or fail
    /// adjustment applies.
    /// </summary>
    public Vector3 m_LookOffset = new Vector3(0.0f, 3.0f, 6.0f);    

    /// <summary>
    /// Lerp rates per second; the slower start rate applies while the multiplayer start is running.
    /// </summary>
    public float m_FollowSpeed = 5.0f;
    public float m_StartFollowSpeed = 0.5f;

    /// <summary>
    /// Rotation lerp factor per second; at a deltaTime of about 0.0167 each frame closes about 3.3%
    /// of the remaining angle.
    /// </summary>
    public float m_RotateSpeed = 2.0f;	

    /// <summary>
    /// Applied by SetupMultiplayerStart until StartMultiplayerStart or StopMultiplayerStart
    /// restores the Init values.
    /// </summary>
    public Vector3 m_StartOffset = new Vector3(2.5f, 1.0f, 5.0f);
    public Vector3 m_StartLookOffset = new Vector3(-1.5f, 0.0f, 0.0f);

    /// <summary>
    /// Overwritten with m_LookOffset on every frame that the fail framing is active.
    /// </summary>
    private Vector3 m_OffsetFailing = new Vector3 (5.5f, -3.0f, 6.5f);
    /// <summary>
    /// Effective look offset read by SmoothFollow and UpdateRotation; it is written only through
    /// ChangeLookOffset.
    /// </summary>
    public Vector3  m_CurrentLookOffset;
    /// <summary>
    /// Extra look offset built up while failing or stuck; cleared when leaving those states, in
    /// PositionToPlayer and when zooming back out.
    /// </summary>
    private Vector3 m_FailLookOffset;
    /// <summary>
    /// Offset saved before the fail zoom; zero means nothing is saved, and PositionToPlayer
    /// restores any non-zero value.
    /// </summary>
    private Vector3 m_TempOffset;

    private bool m_IsMultiplayerStart = false;
    


    /// <summary>
    /// While locked, the camera moves to m_LockPoint + m_Offset and looks straight at the point,
    /// ignoring the target.
    /// </summary>
    private Vector3 m_LockPoint;
    private bool m_IsLockedOnPoint;
    

    /// <summary>
    /// Set from outside; with both position and rotation locked, LateUpdate skips its remaining
    /// steps, including the jump, zoom and fail handling.
    /// </summary>
    private bool    m_LockedPositionY;
    private bool    m_LockedPosition;
    private bool    m_LockedRotation;

    /// <summary>
    /// True while the stun or stand-still zoom-in is applied; it stops ProcessJumpOffset from
    /// rewriting the offsets.
    /// </summary>
    private bool m_Zoomed = false;

    /// <summary>
    /// Seconds accumulated in multiplayer since SetupMultiplayerStart; the speed-based zoom starts
    /// once this passes 3.
    /// </summary>
    private float m_StartWait = 0.0f;
    /// <summary>
    /// World height that replaces the target's y while m_LockedPositionY is set.
    /// </summary>
    private float m_LockedHeight = 0.0f;

    private Quaternion m_LookDir;
    private Vector3 m_FailDir;

    /// <summary>
    /// Player's skinned mesh, found once in ProcessFailing; its shadow casting is switched off
    /// while the player is stuck.
    /// </summary>
    private SkinnedMeshRenderer m_Skin;

	/// <summary>
	/// Allows only one stuck failure until the player leaves the stuck state.
	/// </summary>
	private bool m_CanFail = true;
	/// <summary>
	/// Distance along the horizontal look direction used for the fail framing; ChangeFailOffset
	/// sets it to -7 for 2.5 s, then back to -11.
	/// </summary>
	private float m_FailMultiplier = -11.0f;
    //
    // Interface
    //
    public override void Init()
    {
        // Captures the starting transform and offsets so Reset and the multiplayer calls can
        // restore them.
        m_InitPosition = transform.position;
        m_InitRotation = transform.eulerAngles;
        m_InitOffset = m_Offset;
        m_InitLookOffset = m_LookOffset;

        m_CurrentLookOffset = m_LookOffset;
        // Requires a CameraBlur on the same object; its post effects are switched off before it is
        // initialised.
        GetComponent<CameraBlur>().m_UseIOSPostEffects = false;
        GetComponent<CameraBlur>().Init();
    }


    private void Update()
    {

        // Keyboard A re-initialises the blur and S resets it, both with post effects off.
        if (Input.GetKeyDown(KeyCode.A))
        {
			GetComponent<CameraBlur>().m_UseIOSPostEffects = false;
            GetComponent<CameraBlur>().Init();
        }


        if (Input.GetKeyDown(KeyCode.S))
        {
			GetComponent<CameraBlur> ().m_UseIOSPostEffects = false;
            GetComponent<CameraBlur>().Reset();
        }
    }

	/// <summary>
	/// Restores the Init snapshot and clears the target, locks, zoom state and skin cache; the
	/// camera then stays idle, because LateUpdate returns while there is no target.
	/// </summary>
	public override void Reset ()
	{
		transform.position      = m_InitPosition;
		transform.eulerAngles   = m_InitRotation;
		m_Offset                = m_InitOffset;
		m_LookOffset            = m_InitLookOffset;

		m_Target                = null;
		m_CurrentLookOffset     = m_LookOffset;

		m_LockedRotation = false;
		m_LockedPosition = false;

		m_Zoomed = false;
		m_Skin = null;

		m_ZoomedTrigger = false;
		m_IsLockedOnPoint = false;
	}    

    //
    // Camera position logic
    //
    public void SetupMultiplayerStart(Transform player)
    {
        // Frames the player with the start offsets and snaps there at once. PositionToPlayer
        // forces y to 2, so the start offset (2.5, 1, 5) becomes (2.5, 2, 5). Zeroing m_StartWait
        // restarts the 3-second delay before the speed zoom.
        m_Target = player;
        m_Offset = m_StartOffset;
        m_LookOffset = m_StartLookOffset;

        PositionToPlayer();

        m_StartWait = 0.0f;
    }

    public void StartMultiplayerStart()
    {
        // Restores the normal offsets but keeps the slow start follow speed while
        // m_IsMultiplayerStart is true, so the camera glides away from the start framing.
        m_Offset = m_InitOffset;
        m_LookOffset = m_InitLookOffset;

        m_IsMultiplayerStart = true;
        m_IsLockedOnPoint = false;
    }

    public void StopMultiplayerStart()
    {
        // Same restore as StartMultiplayerStart, but it returns to the normal follow speed.
        m_Offset = m_InitOffset;
        m_LookOffset = m_InitLookOffset;

        m_IsMultiplayerStart = false;
        m_IsLockedOnPoint = false;
    }

    public void LockOnPoint(Vector3 position)
    {
        // Stays in effect until PositionToPlayer, Reset or a multiplayer start or stop call clears
        // it.
        m_IsLockedOnPoint = true;
        m_LockPoint = position;
    }

    public void PositionToPlayer()
    {

		// Snaps to the target without lerping, and requires m_Target to be set. A pending zoom is
		// undone first and a saved fail offset second, so the saved fail offset wins if both are
		// present.
		if (m_ZoomedTrigger)
		{
			Debug.Log ("restarting zoom");
			m_Offset = m_BeforeZoom;
			m_ZoomedTrigger = false;
		}


		if (m_TempOffset != Vector3.zero)
		{
			Debug.Log ("apply temp offset");
			m_Offset = m_TempOffset;
			m_TempOffset = Vector3.zero;
		}

        m_FailLookOffset = Vector3.zero;        
        m_Offset.y = 2.0f;
        ChangeLookOffset(m_LookOffset);
        
        // Position uses m_LookOffset rather than the current look offset. With the target at
        // (0,0,0), m_Offset (0,2,-8) and m_LookOffset (0,3,6), the camera lands at (0,5,-2) and
        // faces (0,3,6).
        transform.position = m_Target.position + m_Offset + m_LookOffset;
        transform.rotation = Quaternion.LookRotation(m_Target.position + m_LookOffset - transform.position);

        m_IsLockedOnPoint = false;
    }

    public void ZoomWithValue(float reduction, bool zooming)
    {
		// Ignored while the main player is failing.
		if (this.Get<Prefabs>().GetMainPlayer().GetComponent<CustomCharacterMotor>().IsFailing())
        {
            return;
        }

		// Only a zoom flagged as zooming is remembered for PositionToPlayer to undo.
		if (zooming)
		{
			m_ZoomedTrigger = true;
			m_BeforeZoom = m_Offset;
		}


		// The new length is the old length minus reduction, and the direction is kept: a length of
		// 10 with reduction 4 scales by 0.6 to 6, and 6 with -5 grows to 11.
		m_Offset*= (1 - (reduction / m_Offset.magnitude));
    }

    public void ChangeLookOffset(Vector3 lookOffset)
    {
        // Several LateUpdate steps call this in turn, so the last write of a frame is the value
        // used by the next frame's follow and rotation.
        m_CurrentLookOffset = lookOffset;
    }

    public void RotateCameraTarget(float angle)
    {
        // Rotates the position offset and both look offsets about world Y by angle degrees; for
        // example, 90 turns (0,0,-5) into (-5,0,0).
        m_Offset = Quaternion.Euler(0, angle, 0) * m_Offset;
        m_LookOffset = Quaternion.Euler(0, angle, 0) * m_LookOffset;
        m_CurrentLookOffset = Quaternion.Euler(0, angle, 0) * m_CurrentLookOffset;
    }

    //
    // Camera control
    //
    public void LockCameraPosition(bool value)
    {
        m_LockedPosition = value;
    }

    public void LockCameraPositionY(bool value, float height = 0)
    {
        // While value is true, height replaces the target's y in both following and aiming.
        m_LockedHeight = height;
        m_LockedPositionY = value;
    }

    public void LockCameraRotation(bool value)
    {
        m_LockedRotation = value;
    }

    //
    // MonoBehaviour
    //
    private void LateUpdate()
    {            
        // Keeps retrying the player lookup through Prefabs until a motor is found.
        if(m_Player == null)
        {

            Prefabs prefabs = this.Get<Prefabs>();
            if(prefabs != null)
            {
                GameObject playerObject = prefabs.GetMainPlayer();
                if(playerObject != null)
                {
                    m_Player = playerObject.GetComponent<CustomCharacterMotor>();
                }
            }
        }
      
        if (!m_Player) return;

        if (!m_Target)
            return;

        if (m_LockedPosition && m_LockedRotation)
            return;
        
        // Follow and rotation read m_CurrentLookOffset before the steps below rewrite it, so those
        // changes show on the next frame.
        if(!m_LockedPosition)
            SmoothFollow();

        if(!m_LockedRotation)
            UpdateRotation();



        ProcessJumpOffset();

        // Speed zoom runs only in multiplayer, and only after 3 s have accumulated since
        // m_StartWait was last zeroed.
        if(this.Get<Levels>().isPlayingMultiplayer())
        {
            m_StartWait += Time.deltaTime;
            if (m_StartWait > 3.0f)
            {
                ProcessCameraZoomOnCharacterSpeed();
            }
        }


        ProcessFailing();
    }

    private void UpdateRotation()
    {        
        // A lock point is aimed at with no look offset; otherwise the camera aims at target plus
        // current look offset. Lerp by m_RotateSpeed times deltaTime eases the turn instead of
        // snapping.
        Vector3 point = m_IsLockedOnPoint ? m_LockPoint : m_Target.position;
        Vector3 offset = m_IsLockedOnPoint ? new Vector3(0, 0, 0) : m_CurrentLookOffset;

        if (m_LockedPositionY)
            m_LookDir = Quaternion.LookRotation(new Vector3(point.x, m_LockedHeight, point.z) + offset - transform.position);
        else
            m_LookDir = Quaternion.LookRotation(point + offset - transform.position);

        transform.rotation = Quaternion.Lerp(transform.rotation, m_LookDir, m_RotateSpeed * Time.deltaTime);
    }

    public void ProcessCameraZoomOnCharacterSpeed()
    {
        
        // Zooms in by 4 and drops the look offset once when the player is stunned, or standing
        // still outside the multiplayer start. Zooms out by 5 once the run speed passes 0.1.
        // m_Zoomed keeps each from repeating, and speeds above 0 up to 0.1 change nothing.
        if (!m_Player.IsReady())
        {
            return;
        }

        if (m_Player.IsStunned())
        {
            if (!m_Zoomed)
            {                
                ChangeLookOffset(Vector3.zero);

                ZoomWithValue(4, false);

                m_Zoomed = true;
            }
        }
        else if((m_Player.GetRunAnimationSpeed() == 0) && !m_IsMultiplayerStart)
        {
            if (!m_Zoomed)
            {                
                ChangeLookOffset(Vector3.zero);

                ZoomWithValue(4 ,false);

                m_Zoomed = true;
            }
        }
        else if ((m_Player.GetRunAnimationSpeed() > 0.1f))
        {
            if(m_Zoomed)
            {
                ChangeLookOffset(m_LookOffset);
                m_FailLookOffset = Vector3.zero;

                ZoomWithValue(-5f, false);

                m_Zoomed = false; 
            }
            
        }
    }

    private void ProcessFailing()
    {
        // Needs a SkinnedMeshRenderer under the player's model.
        if (m_Skin == null)
        {
            m_Skin = m_Player.GetModel().GetComponentInChildren<SkinnedMeshRenderer>();
        }


        // Single player only; in multiplayer the last branch runs, clearing all fail state every
        // frame.
        bool forMultiplayer = App.m_Instance.Get<Levels>().isPlayingMultiplayer();

		// Case for a player who is failing on the ground while slow and not ready.
		if (!forMultiplayer && m_Player.GetRunAnimationSpeed() <= 0.1f && !m_Player.IsReady() && m_Player.IsFailing() && m_Player.IsOnGround())
        {
			// Saves the offset only once; the zero check stops later frames from overwriting it
			// with the zoomed offset.
			if (m_TempOffset == Vector3.zero)
			{
				m_TempOffset = m_Offset;
				ZoomWithValue (6, false);
			}

            m_Skin.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;

            // Builds the horizontal unit direction of the look offset. With m_LookOffset (0,3,6)
            // this is (0,0,1), the fail look offset is (0,0,-11), and the current look offset
            // becomes (0,3,6)+(0,0,-11)+(0,3,6) = (0,6,1).
            m_FailDir = new Vector3(m_LookOffset.x, 0f, m_LookOffset.z);
            m_FailDir.Normalize();
            m_FailLookOffset = m_FailDir * m_FailMultiplier;            

            m_OffsetFailing = m_LookOffset;

            ChangeLookOffset(m_LookOffset + m_FailLookOffset + m_OffsetFailing);
        }
        else
			if (!forMultiplayer && m_Player.GetRunAnimationSpeed() <= 0.1f && m_Player.IsReady() && !m_Player.IsFlying() && !m_Player.IsImmortal() && !m_Player.IsStunned())
            {
                // Case for a player who is ready but slow, and not flying, immortal or stunned.
                m_Skin.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

                m_FailDir = new Vector3(m_LookOffset.x, 0f, m_LookOffset.z);
                m_FailDir.Normalize();
                // Grows by 2 units per second along that direction, for example 1 unit after half
                // a second.
                m_FailLookOffset += m_FailDir * Time.deltaTime * 2f;

                ChangeLookOffset(m_LookOffset + m_FailLookOffset);

                // m_CanFail limits this to one failure per stuck spell; the coroutine tightens the
                // fail framing to -7 for 2.5 s.
                if (!m_Player.IsVisible() && m_CanFail)
                {
                    StartCoroutine(ChangeFailOffset());
                    m_CanFail = false;

                    // Logs two analytics events, carrying the level name and the current segment,
                    // before failing the player.
                    PsdkSingleton<PSDKWrapper>.Instance.LogNonTimedEvent("Level_Fail_by_Stuck", "Level", this.Get<LevelGeneration>().GetLevelName(false));
                    PsdkSingleton<PSDKWrapper>.Instance.LogNonTimedEvent("Level_Fail_by_Stuck", "Segment_Id", DebugCurrentPlatform.m_Instance.GetCurrentSegmentName());

                    m_Player.Fail(false);
                }
            }
            else
            {
				// Leaving both cases clears the saved offset and the extra look offset, restores
				// shadows and re-arms the stuck failure.
				m_TempOffset = Vector3.zero;
                m_FailLookOffset = Vector3.zero;
                m_Skin.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
                m_CanFail = true;
            }
    }

    private void ProcessJumpOffset()
    {
        // Not zoomed and airborne (off the ground and not flying) lifts the camera to height 6 and
        // lowers the look point by 2; otherwise height is 2 with the plain look offset. Later
        // steps in the same frame may overwrite this look offset.
        if (!m_Zoomed)
        {
            if (!m_Player.IsOnGround() && !m_Player.IsFlying())
            {
                m_Offset.y = 6.0f;
                ChangeLookOffset(m_LookOffset + Vector3.up * -2.0f);
            }
            else
            {
                m_Offset.y = 2.0f;

                ChangeLookOffset(m_LookOffset);
            }
        }
    }

    private void SmoothFollow()
    {
        // Target point is lock point plus offset, or the target (at the locked height if set) plus
        // offset plus current look offset. The lerp factor scales with the player's speed
        // multiplier: speed 5, multiplier 1 and deltaTime 0.02 cover 10% of the remaining gap.
        float speed = m_IsMultiplayerStart ? m_StartFollowSpeed : m_FollowSpeed;

        // Calculations
        Vector3 point;

        if (m_IsLockedOnPoint)
            point = m_LockPoint + m_Offset;
        else if (m_LockedPositionY)
            point = new Vector3(m_Target.position.x, m_LockedHeight, m_Target.position.z) + m_Offset + m_CurrentLookOffset;
        else
            point = m_Target.position + m_Offset + m_CurrentLookOffset;

        transform.position = Vector3.Lerp(transform.position, point, Time.deltaTime * speed * m_Player.GetSpeedMultiplier());
    }

	IEnumerator ChangeFailOffset()
	{

		Debug.Log ("start");
		// Narrows the fail framing from -11 to -7 for 2.5 s after a stuck failure, then restores
		// it.
		m_FailMultiplier = - 7;
		yield return new WaitForSeconds (2.5f);
		m_FailMultiplier = -11;

		Debug.Log ("end");
	}
}
