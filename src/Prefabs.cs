/*
 * Runs a four-slot race: it spawns and tracks the players, records finishing places and times,
 * plays the level intros and respawns, and keeps the sky, effects and banner layout up to date.
 * m_ActivePlayers holds the live player objects, and almost every method goes through it. m_Places
 * and m_Times record finishing order against m_RaceStart. Normal order is Reset, then
 * RecreatePlayer for each slot, then ActivateIntroCharacters, then PlayIntroOnLevelStart.
 * CancelIntroAnimationOnLevelStart can cut the intro short at any point. The intro coroutines
 * share m_IntroPlaying, m_IgnoreCharacterAnimator and m_SkipIntro.
 */
using System.Collections;
using System.Collections.Generic;
using TabTale;
using TabTale.Plugins.PSDK;
using UnityEngine;

public class Prefabs : MainComponent
{
  /// <summary>
  /// True from ActivateIntroCharacters until an intro coroutine or the cancel path reaches its
  /// ready step.
  /// </summary>
  private bool m_IntroPlaying;
  /// <summary>
  /// Holds the last intro coroutine started, so that CancelIntroAnimationOnLevelStart can stop it;
  /// it is not cleared here afterwards.
  /// </summary>
  private IEnumerator m_IntroCoroutine;
  /// <summary>
  /// Set when a running intro is stopped. The next intro coroutine to reach its check then skips
  /// standing the players once, and clears it; Reset also clears it.
  /// </summary>
  private bool m_IgnoreCharacterAnimator;
  /// <summary>
  /// Set when a cancel arrives before any intro has started, so that the next PlayIntroAnimation
  /// jumps straight to the forced cancel path.
  /// </summary>
  private bool m_SkipIntro;
  /// <summary>
  /// Character prefabs; each prefab's name must also match a child of m_Environment, because the
  /// intro looks up the scene copies by that name.
  /// </summary>
  public GameObject[] m_Players;
  public GenerationItemsSO m_EndlessLevel;
  public GenerationItemsSO m_MultiplayerLevel;
  public GenerationItemsSO[] m_Levels;
  /// <summary>
  /// Added to the main player's local position in endless mode, so it starts inside the rabbit
  /// hole; by default it moves the player 6 units back on z.
  /// </summary>
  public Vector3 m_CharacterInHoleZOffset = new Vector3(0.0f, 0.0f, -6f);
  public FogData[] m_Sky;
  public BackgroundData[] m_Backgrounds;
  public GameObject[] m_Effects;
  public Texture[] m_AliceSkins;
  public Texture[] m_CatSkins;
  public Texture[] m_QueenSkins;
  public Texture[] m_MadHatterSkins;
  public Material m_MultiplayerSurprizeMaterial;
  public AudioClip[] m_SoundClips;
  public AudioClip[] m_MusicClips;
  public GameObject[] m_CoinForms;
  public PathDrawing m_Path;
  public GameObject m_CoinPrefab;
  public GameObject m_CloudPrefab;
  public GameObject m_FailObject;
  public GameObject m_Environment;
  public GameObject m_TriggerWow;
  public GameObject m_TriggerPunch;
  public GameObject m_TriggerTrap;
  public Camera m_FailCamera;
  public Camera m_MainCamera;
  public GameObject m_AudioShot;
  /// <summary>
  /// Live player per slot, with null for an empty slot; slot 0 is the main player.
  /// </summary>
  private GameObject[] m_ActivePlayers = new GameObject[4];
  /// <summary>
  /// Finishing order: slot i holds the player that took place i+1. m_Times holds that player's time
  /// at the same index.
  /// </summary>
  private GameObject[] m_Places = new GameObject[4];
  private float[] m_Times = new float[4];
  private float m_RaceStart;
  private MapGenerator m_MapGenerator;
  private CameraFollow m_Camera;

  /// <summary>
  /// FindObjectsOfType only returns active objects, and m_Environment is switched off first, so
  /// lights inside the environment keep their shadows here; the intro paths repeat this pass once
  /// the environment is active.
  /// </summary>
  public override void Init()
  {
    this.m_Environment.SetActive(false);
    if (!this.m_Camera)
      this.m_Camera = this.Get<CameraFollow>();
    if (QualitySettings.GetQualityLevel() != 0)
      return;
    Light[] lights = FindObjectsOfType(typeof (Light)) as Light[];
    Debug.Log("disable shadows in prefabs: " + lights.Length);
    foreach (Light light in lights)
      light.shadows = LightShadows.None;
  }

  /// <summary>
  /// Runs when the app gains or loses focus; only regaining focus (status true) does anything.
  /// </summary>
  public void OnApplicationFocus(bool status)
  {
    // An unfinished multiplayer race is forfeited first; only when nothing was forfeited are the
    // open multiplayer and level-select dialogs closed.
    if (!status || this.AttemptFailRace())
      return;
    if (this.Get<DialogMultiplayer>().IsOpened())
      this.Get<DialogMultiplayer>().ShowDialog(false);
    if (!this.Get<DialogLevelSelect>().IsOpened())
      return;
    this.Get<DialogLevelSelect>().ShowDialog(false);
  }

  /// <summary>
  /// Returns true only in multiplayer while the main player exists and has no place yet; it then
  /// fails the race.
  /// </summary>
  public bool AttemptFailRace()
  {
    GameObject mainPlayer = this.GetMainPlayer();
    if (this.Get<Levels>().isPlayingMultiplayer() && mainPlayer != null && this.GetPlace(mainPlayer) == 0)
    {
      this.FailRace();
      return true;
    }
    return false;
  }

  /// <summary>
  /// Stops every player. Any other player without a place gets one first, in slot order, so the
  /// main player always finishes behind them. For example, with no places taken, slots 1 to 3 take
  /// places 1 to 3 and the main player takes place 4.
  /// </summary>
  public void FailRace()
  {
    GameObject mainPlayer = this.GetMainPlayer();
    foreach (GameObject activePlayer in this.m_ActivePlayers)
    {
      if (activePlayer != null)
      {
        activePlayer.GetComponent<CustomCharacterMotor>().SetReady(false);
        if (activePlayer != mainPlayer && this.GetPlace(activePlayer) == 0)
          this.AddPlace(activePlayer);
      }
    }
    this.AddPlace(mainPlayer);
    App.m_Instance.Get<DialogFinishMultiplayer>().ShowDialog(true);
    App.m_Instance.Get<LevelGeneration>().Reset();
  }

  /// <summary>
  /// Puts the shared intro scene back to its default state: hidden, with the rabbit and every
  /// character copy visible again and the fall particle off, ready for the next
  /// ActivateIntroCharacters.
  /// </summary>
  public override void Reset()
  {
    this.m_IgnoreCharacterAnimator = false;
    this.m_Environment.SetActive(false);
    this.m_FailObject.SetActive(false);
    this.m_Environment.transform.Find("Rabit").gameObject.SetActive(true);
    this.m_Environment.transform.Find("Table/IntroFallParticle").gameObject.SetActive(false);
    for (int index = 0; index < this.m_Players.Length; ++index)
      this.m_Environment.transform.Find(this.m_Players[index].name).gameObject.SetActive(true);
  }

  /// <summary>
  /// Finds the child named "Body" at any depth and swaps its texture by character id.
  /// </summary>
  public void SetSkin(GameObject player, string character, int index)
  {
    Renderer body = FindDeepTransform.FindDeep(player.transform, "Body").transform.GetComponent<Renderer>();
    // Replaces the renderer's material with a copy, so the texture change affects this player only
    // and not every object sharing the material.
    body.material = new Material(body.material);
    Texture texture = null;
    // index wraps with modulo; for example skin 5 with three Alice skins picks element 2. An
    // unlisted character id leaves the texture null.
    switch (character)
    {
      case "Character_Alice":
        texture = this.m_AliceSkins[index % this.m_AliceSkins.Length];
        break;
      case "Character_MadHatter":
        texture = this.m_MadHatterSkins[index % this.m_MadHatterSkins.Length];
        break;
      case "Character_Queen":
        texture = this.m_QueenSkins[index % this.m_QueenSkins.Length];
        break;
      case "Character_Cat":
        texture = this.m_CatSkins[index % this.m_CatSkins.Length];
        break;
    }
    body.material.mainTexture = texture;
  }

  public GameObject GetPlayer(int index)
  {
    return this.m_ActivePlayers[index];
  }

  public GameObject GetMainPlayer()
  {
    return this.m_ActivePlayers[this.GetMainPlayerId()];
  }

  /// <summary>
  /// Always 0, so slot 0 is treated as the main player everywhere.
  /// </summary>
  public int GetMainPlayerId()
  {
    return 0;
  }

  public void SetPlayer(int index, GameObject player)
  {
    this.m_ActivePlayers[index] = player;
  }

  /// <summary>
  /// Returns 0 both for slot 0 and for a player that was not found.
  /// </summary>
  public int GetPlayerId(GameObject player)
  {
    for (int index = 0; index < this.m_Players.Length; ++index)
    {
      if (this.m_ActivePlayers[index] == player)
        return index;
    }
    return 0;
  }

  public Camera GetActiveCamera()
  {
    return this.m_MainCamera;
  }

  public void DestroyPlayer(int index)
  {
    if (!(this.m_ActivePlayers[index] != null))
      return;
    Object.Destroy(this.m_ActivePlayers[index]);
    this.m_ActivePlayers[index] = null;
  }

  public void DestroyPlayers()
  {
    for (int index = 0; index < this.m_ActivePlayers.Length; ++index)
      this.DestroyPlayer(index);
  }

  /// <summary>
  /// Replaces slot index with a new copy of prefab id. The player is placed at its spawn point plus
  /// offset, and will later run to spawn point plus finalOffset.
  /// </summary>
  public void RecreatePlayer(int index, int id, int skin, Vector3 offset, Vector3 finalOffset)
  {
    this.DestroyPlayer(index);
    this.m_ActivePlayers[index] = Object.Instantiate<GameObject>(this.Get<Prefabs>().m_Players[id]);
    // Computed from the unshifted spawn position, before offset is added on the next line.
    Vector3 finalStartPosition = this.m_ActivePlayers[index].transform.position + finalOffset;
    this.m_ActivePlayers[index].transform.position += offset;
    // Only players already in other slots are excluded from colliding with this one; a player
    // created later handles the pair from its own side.
    for (int other = 0; other < this.m_ActivePlayers.Length; ++other)
    {
      if (other != index && this.m_ActivePlayers[other] != null)
        Physics.IgnoreCollision(this.m_ActivePlayers[index].GetComponent<Collider>(), this.m_ActivePlayers[other].GetComponent<Collider>());
    }
    CustomCharacterMotor motor = this.m_ActivePlayers[index].GetComponent<CustomCharacterMotor>();
    // The x component of finalOffset doubles as the lane (track) value of the motor.
    motor.m_Track = finalOffset.x;
    motor.m_FinalStartPosition = finalStartPosition;
    motor.SetCharacterId(this.Get<DialogCharacterSelection>().ConvertCharacterId(id));
    // SetSkin needs the character id just set on the motor, so these steps must stay in this
    // order.
    this.SetSkin(this.m_ActivePlayers[index], motor.GetCharacterId(), skin);
    motor.SetApp(App.m_Instance);
    motor.DisableName();
    motor.Init();
  }

  public void ActivatePlayer(int index)
  {
    if (!(this.m_ActivePlayers[index] != null) || this.m_ActivePlayers[index].activeSelf)
      return;
    this.m_ActivePlayers[index].SetActive(true);
  }

  /// <summary>
  /// Seats the player; the extra fall-onto-chair flag is set only until the first-level intro is
  /// marked done.
  /// </summary>
  public void SitPlayer(int index)
  {
    GameObject activePlayer = this.m_ActivePlayers[index];
    if (activePlayer == null)
      return;
    CustomCharacterMotor motor = activePlayer.GetComponent<CustomCharacterMotor>();
    if (motor == null)
      return;
    Animator animator = motor.GetAnimator();
    if (animator == null)
      return;
    animator.SetBool("Sitting", true);
    if (Defaults.IsLvl1IntroFallToChairDone())
      return;
    animator.SetBool("FallDownToChair", true);
  }

  /// <summary>
  /// Clears both seating flags so that the run animation is not blocked by a sitting state.
  /// </summary>
  public void StartRunPlayer(int index)
  {
    GameObject activePlayer = this.m_ActivePlayers[index];
    if (activePlayer == null)
      return;
    CustomCharacterMotor motor = activePlayer.GetComponent<CustomCharacterMotor>();
    if (motor == null)
      return;
    Animator animator = motor.GetAnimator();
    if (animator == null)
      return;
    animator.SetBool("StartRun", true);
    animator.SetBool("Sitting", false);
    animator.SetBool("FallDownToChair", false);
  }

  public bool IsAnyPlayerReady()
  {
    for (int index = 0; index < this.m_ActivePlayers.Length; ++index)
    {
      if (this.m_ActivePlayers[index] != null && this.m_ActivePlayers[index].GetComponent<CustomCharacterMotor>().IsReady())
        return true;
    }
    return false;
  }

  public bool IsAnyPlayerFailing()
  {
    for (int index = 0; index < this.m_ActivePlayers.Length; ++index)
    {
      if (this.m_ActivePlayers[index] != null && this.m_ActivePlayers[index].GetComponent<CustomCharacterMotor>().IsFailing())
        return true;
    }
    return false;
  }

  public void ResetPlaces()
  {
    for (int index = 0; index < this.m_Places.Length; ++index)
    {
      this.m_Places[index] = null;
      this.m_Times[index] = 0.0f;
    }
  }

  /// <summary>
  /// place is 1-based. A place counts as taken only once its recorded time is over one second, so a
  /// cleared slot (time 0) reads as free.
  /// </summary>
  public bool IsPlaceTaken(int place)
  {
    return this.m_Times[place - 1] > 1.0;
  }

  public float GetTime(int place)
  {
    return this.m_Times[place - 1];
  }

  /// <summary>
  /// Fills the first empty place and stores its time in unscaled seconds since m_RaceStart. It
  /// returns that 1-based place. When all four are filled it returns 4 without recording anything.
  /// </summary>
  public int AddPlace(GameObject player)
  {
    for (int index = 0; index < this.m_Places.Length; ++index)
    {
      if (this.m_Places[index] == null)
      {
        this.m_Times[index] = Time.unscaledTime - this.m_RaceStart;
        this.m_Places[index] = player;
        return index + 1;
      }
    }
    return this.m_Places.Length;
  }

  /// <summary>
  /// Returns the 1-based place of player, or 0 if it has not finished.
  /// </summary>
  public int GetPlace(GameObject player)
  {
    for (int index = 0; index < this.m_Places.Length; ++index)
    {
      if (this.m_Places[index] == player)
        return index + 1;
    }
    return 0;
  }

  /// <summary>
  /// A player is finished only when it has a place and is no longer running to a target. Empty
  /// slots are ignored, so with no players this returns true.
  /// </summary>
  public bool AreAllFinished()
  {
    foreach (GameObject activePlayer in this.m_ActivePlayers)
    {
      if (activePlayer != null && (this.GetPlace(activePlayer) == 0 || activePlayer.GetComponent<CustomCharacterMotor>().IsRunningTo()))
        return false;
    }
    return true;
  }

  /// <summary>
  /// Respawn timeline: the player is hidden for 0.4 s, the resurrection effect and white flash
  /// start, and after another 0.3 s the player is shown at the restart point and stunned for delay
  /// seconds.
  /// </summary>
  private IEnumerator respawnSequence(int index, Vector3 position, float delay)
  {
    GameObject player = this.GetPlayer(index);
    CustomCharacterMotor motor = player.GetComponent<CustomCharacterMotor>();
    Renderer renderer = player.GetComponentInChildren<Renderer>();
    EnemyBase killer = motor.GetKiller();
    Collider killerCollider = null;
    if (killer != null)
      killerCollider = killer.GetModel().GetComponent<Collider>();
    motor.SetRespawning();
    // The restart point is raised one unit above the respawn position.
    motor.SetRestartPosition(position + new Vector3(0.0f, 1f, 0.0f));
    renderer.enabled = false;
    yield return new WaitForSeconds(0.4f);
    // The effect sits 0.6 units below the ground under the respawn position.
    this.SpawnEffect(PrefabEffect.Resurrection, motor.GetGroundBelow(position) - new Vector3(0.0f, 0.6f, 0.0f), 1.5f);
    motor.SetWhite(0.8f);
    yield return new WaitForSeconds(0.3f);
    renderer.enabled = true;
    motor.BackToRestartPosition(false);
    motor.Stun(delay);
    // The killer's collider is looked up at the start, because the motor's killer may change
    // during the waits; after respawning, the player no longer collides with it.
    if (killerCollider != null)
      Physics.IgnoreCollision(this.GetPlayer(index).GetComponent<Collider>(), killerCollider);
  }

  /// <summary>
  /// Acts only when player is in a slot. With a respawn point it plays the character's fall sound
  /// and effect and runs respawnSequence with a stun of 3.5 s (0.5 s when stun is false); without
  /// one it just returns to its restart position.
  /// </summary>
  public void RespawnPlayerObject(GameObject player, bool stun = true)
  {
    for (int index = 0; index < this.m_ActivePlayers.Length; ++index)
    {
      if (this.m_ActivePlayers[index] == player)
      {
        CustomCharacterMotor motor = player.GetComponent<CustomCharacterMotor>();
        Vector3 pos = new Vector3(0.0f, 0.0f, 0.0f);
        if (motor.findClosestRespawnPoint(ref pos))
        {
          switch (motor.GetCharacterId())
          {
            case "Character_Alice":
              this.Get<Sounds>().PlaySoundAt(SoundClips.Alice_Fall, player.transform.position, 0.0f);
              break;
            case "Character_Cat":
              this.Get<Sounds>().PlaySoundAt(SoundClips.Cat_Fall, player.transform.position, 0.0f);
              break;
            case "Character_MadHatter":
              this.Get<Sounds>().PlaySoundAt(SoundClips.Hatter_Fall, player.transform.position, 0.0f);
              break;
            case "Character_Queen":
              this.Get<Sounds>().PlaySoundAt(SoundClips.Queen_Fall, player.transform.position, 0.0f);
              break;
          }
          this.SpawnEffect(PrefabEffect.Respawn, player.transform.position, 2f);
          this.StartCoroutine(this.respawnSequence(index, pos, stun ? 3.5f : 0.5f));
        }
        else
          motor.BackToRestartPosition(false);
        break;
      }
    }
  }

  public void ReadyPlayer(int index)
  {
    if (this.m_ActivePlayers[index] == null)
      return;
    this.m_ActivePlayers[index].GetComponent<CustomCharacterMotor>().SetReady(true);
  }

  public void UnreadyPlayers()
  {
    for (int index = 0; index < this.m_ActivePlayers.Length; ++index)
    {
      if (!(this.m_ActivePlayers[index] == null))
        this.m_ActivePlayers[index].GetComponent<CustomCharacterMotor>().SetReady(false);
    }
  }

  public void DisablePlayerControls(int index, float time)
  {
    if (this.m_ActivePlayers[index] == null)
      return;
    this.m_ActivePlayers[index].GetComponent<CustomCharacterMotor>().SetDisableControlls(true, time);
  }

  public void StandPlayer(int index)
  {
    if (this.m_ActivePlayers[index] == null)
      return;
    Animator animator = this.m_ActivePlayers[index].GetComponent<CustomCharacterMotor>().GetAnimator();
    animator.SetBool("Sitting", false);
    animator.SetBool("StartRun", false);
    animator.SetTrigger("StandUp");
  }

  public void DisablePlayerAnimators()
  {
    for (int index = 0; index < this.m_ActivePlayers.Length; ++index)
    {
      if (this.m_ActivePlayers[index] != null)
        this.m_ActivePlayers[index].GetComponent<CustomCharacterMotor>().GetAnimator().enabled = false;
    }
  }

  public void MovePlayersToRestartPosition()
  {
    for (int index = 0; index < this.m_ActivePlayers.Length; ++index)
    {
      if (this.m_ActivePlayers[index] != null)
        this.m_ActivePlayers[index].GetComponent<CustomCharacterMotor>().BackToRestartPosition(true);
    }
  }

  public void SetPlayerIsAI(int index, bool value)
  {
    if (this.m_ActivePlayers[index] == null)
      return;
    this.m_ActivePlayers[index].GetComponent<CustomCharacterMotor>().SetAI(value);
  }

  /// <summary>
  /// Only active coins are affected, since FindObjectsOfType skips inactive objects.
  /// </summary>
  public void EnableBiggerCoins(bool value)
  {
    CollectableCoin[] coins = Object.FindObjectsOfType<CollectableCoin>();
    for (int index = 0; index < coins.Length; ++index)
    {
      if (value)
        coins[index].ScaleUp();
      else
        coins[index].ScaleDown();
    }
  }

  /// <summary>
  /// Resets the active falling platforms, rope triggers, jump triggers and enemies in the scene for
  /// a level restart.
  /// </summary>
  public void RestartElements()
  {
    foreach (TriggerFallingPlatform triggerFallingPlatform in Object.FindObjectsOfType<TriggerFallingPlatform>())
      triggerFallingPlatform.RestartPlatform();
    foreach (TriggerRopeParent triggerRopeParent in Object.FindObjectsOfType<TriggerRopeParent>())
      triggerRopeParent.ResetTriggers();
    foreach (TriggerJump triggerJump in Object.FindObjectsOfType<TriggerJump>())
      triggerJump.Reset();
    foreach (EnemyBase enemyBase in Object.FindObjectsOfType<EnemyBase>())
      enemyBase.Reset();
  }

  public List<LineHolder> GetBackground(int index)
  {
    return this.m_Backgrounds[index].m_Backgrounds;
  }

  /// <summary>
  /// Maps a level to one of the sky entries. Levels of 50 and above reuse the same skies as level
  /// minus 50, and every ten levels share an entry. Groups 3 and 4 are swapped, so for example
  /// level 73 gives 23 and entry 2, and level 35 gives entry 4. m_Sky must contain the resulting
  /// index.
  /// </summary>
  public void ApplySky(int level)
  {
    if (level >= 50)
      level -= 50;
    int index = level / 10;
    if (index == 3)
      index = 4;
    else if (index == 4)
      index = 3;
    RenderSettings.skybox = this.m_Sky[index].m_SkyMaterial;
    RenderSettings.fogColor = this.m_Sky[index].m_FogColor;
    RenderSettings.fogStartDistance = this.m_Sky[index].m_Start;
    RenderSettings.fogEndDistance = this.m_Sky[index].m_End;
    CameraBlur blur = this.Get<CameraFollow>().GetComponent<CameraBlur>();
    // For a blurred sky nothing more happens if the flag is already set; otherwise the flag is
    // cleared and the blur is initialised. An unblurred sky clears the flag and resets the blur.
    if (this.m_Sky[index].m_Blurred)
    {
      if (blur.m_UseIOSPostEffects)
        return;
      blur.m_UseIOSPostEffects = false;
      blur.Init();
    }
    else
    {
      blur.m_UseIOSPostEffects = false;
      blur.Reset();
    }
  }

  /// <summary>
  /// Casts the enum to int to index m_Effects, so the array order must follow the PrefabEffect
  /// values.
  /// </summary>
  public GameObject CreateEffect(PrefabEffect effect, Vector3 pos)
  {
    return Instantiate<GameObject>(this.m_Effects[(int) effect], pos, Quaternion.identity);
  }

  /// <summary>
  /// The effect destroys itself after destroyDelay seconds, so callers need not track it.
  /// </summary>
  public void SpawnEffect(PrefabEffect effect, Vector3 pos, float destroyDelay)
  {
    Object.Destroy(this.CreateEffect(effect, pos), destroyDelay);
  }

  public GameObject CreateEffect(PrefabEffect effect, Vector3 pos, Quaternion orientation)
  {
    return Instantiate<GameObject>(this.m_Effects[(int) effect], pos, orientation);
  }

  public GameObject SpawnEffect(PrefabEffect effect, Vector3 pos, Quaternion orientation, float destroyDelay)
  {
    GameObject effectObject = this.CreateEffect(effect, pos, orientation);
    Object.Destroy(effectObject, destroyDelay);
    return effectObject;
  }

  /// <summary>
  /// Only runs when the caller passes it to StartCoroutine.
  /// </summary>
  public IEnumerator DeactivateAfterTime(GameObject g, float delay)
  {
    yield return new WaitForSeconds(delay);
    g.SetActive(false);
  }

  /// <summary>
  /// The coroutine is stored before it starts, so a cancel during the intro can stop this exact
  /// instance.
  /// </summary>
  public void PlayIntroOnLevelStart()
  {
    this.m_IntroCoroutine = this.Get<Levels>().isPlayingMultiplayer() ? this.PlayMultiplayerIntro() : this.PlayIntroAnimation();
    this.StartCoroutine(this.m_IntroCoroutine);
  }

  public bool IsLevelIntroPlayed()
  {
    Debug.Log("IsLevelIntroPlayed: " + this.m_IntroPlaying);
    return this.m_IntroPlaying;
  }

  /// <summary>
  /// Shows 2, 1 and 0, each for a third of total; the 2.8 s used by the multiplayer intro gives
  /// about 0.93 s per digit.
  /// </summary>
  private IEnumerator PlayStartCounter(float total)
  {
    HUD hud = this.Get<HUD>();
    hud.UpdateStartCounter(2);
    hud.EnableStartCounter(true);
    yield return new WaitForSeconds(total / 3f);
    hud.UpdateStartCounter(1);
    yield return new WaitForSeconds(total / 3f);
    hud.UpdateStartCounter(0);
    yield return new WaitForSeconds(total / 3f);
    hud.EnableStartCounter(false);
  }

  /// <summary>
  /// Multiplayer timeline: the counter starts, and the scene characters not in play do their
  /// action. After 0.5 s the camera's multiplayer start begins; after another 0.6 s the players
  /// stand; after another 0.1 s the race clock starts. Each player is then readied and runs to its
  /// final start position, with controls locked for 1.1 s.
  /// </summary>
  private IEnumerator PlayMultiplayerIntro()
  {
    this.StartCoroutine(this.PlayStartCounter(2.8f));
    for (int index = 0; index < this.m_Players.Length; ++index)
    {
      if (!this.isActiveCharacter(this.m_Players[index].name))
        this.m_Environment.transform.Find(this.m_Players[index].name).GetComponent<Animator>().SetTrigger("Action");
    }
    yield return new WaitForSeconds(0.5f);
    this.Get<CameraFollow>().StartMultiplayerStart();
    yield return new WaitForSeconds(0.6f);
    if (!this.m_IgnoreCharacterAnimator)
    {
      for (int index = 0; index < this.m_ActivePlayers.Length; ++index)
        this.StandPlayer(index);
    }
    this.m_IgnoreCharacterAnimator = false;
    yield return new WaitForSeconds(0.1f);
    // AddPlace measures finishing times from here, in unscaled time, so time scale changes do not
    // affect them.
    this.m_RaceStart = Time.unscaledTime;
    this.m_IntroPlaying = false;
    for (int i = 0; i < this.m_ActivePlayers.Length; ++i)
    {
      this.ReadyPlayer(i);
      this.DisablePlayerControls(i, 1.1f);
      GameObject player = this.GetPlayer(i);
      if (player != null)
      {
        CustomCharacterMotor motor = this.GetPlayer(i).GetComponent<CustomCharacterMotor>();
        if (motor != null)
        {
          motor.EnablePowerUpUse(true);
          motor.RunTo(motor.m_FinalStartPosition, false);
        }
      }
    }
    this.Get<HUD>().EnablePowerUpAction(true);
    this.Get<HUD>().EnableJump(true);
    this.Get<CameraFollow>().StopMultiplayerStart();
  }

  /// <summary>
  /// Single-player and endless intro: the rabbit and its chair animate and the idle characters act.
  /// Players stand after 1.1 s. The table runs out 0.4 s later, and players are readied 1 s after
  /// that. After one more second the camera follows the main player and the rabbit is hidden.
  /// </summary>
  private IEnumerator PlayIntroAnimation()
  {
    bool isLevel1Intro = !Defaults.IsLvl1IntroFallToChairDone();
    bool isEndless = this.Get<Levels>().IsPlayingEndless();
    this.m_Environment.transform.Find("Table/IntroFallParticle").gameObject.SetActive(isLevel1Intro);
    // On the first-level intro the fall-onto-chair flag on slot 0 is cleared at once.
    if (isLevel1Intro)
      this.SetAnimatorFallDownToChairFalse(0);
    // A cancel came in before this intro started, so the forced cancel path runs instead of the
    // animation.
    if (this.m_SkipIntro)
    {
      this.m_SkipIntro = false;
      this.StartCoroutine(this.CancelIntroAnimationOnLevelStart(true));
    }
    else
    {
      this.m_Environment.transform.Find("Rabit").GetComponent<Animator>().SetTrigger("StandUp");
      this.m_Environment.transform.Find("Rabit_Chair").GetComponent<Animator>().SetTrigger("Action");
      for (int index = 0; index < this.m_Players.Length; ++index)
      {
        if (!this.isActiveCharacter(this.m_Players[index].name))
          this.m_Environment.transform.Find(this.m_Players[index].name).GetComponent<Animator>().SetTrigger("Action");
      }
      yield return new WaitForSeconds(1.1f);
      if (!isEndless)
        this.Get<Sounds>().PlayNarration(Narrations.LevelStart, this.Get<DialogCharacterSelection>().GetCurrentCharacterID(), 0.5f);
      if (!this.m_IgnoreCharacterAnimator)
      {
        for (int index = 0; index < this.m_ActivePlayers.Length; ++index)
          this.StandPlayer(index);
      }
      this.m_IgnoreCharacterAnimator = false;
      yield return new WaitForSeconds(0.4f);
      this.m_Environment.transform.Find("Table/tabble_end_rigged").GetComponent<Animator>().SetTrigger("RunOut");
      if (this.Get<Levels>().isPlayingMultiplayer())
        this.Get<CameraFollow>().StartMultiplayerStart();
      yield return new WaitForSeconds(1f);
      this.m_IntroPlaying = false;
      for (int index = 0; index < this.m_ActivePlayers.Length; ++index)
      {
        this.ReadyPlayer(index);
        this.DisablePlayerControls(index, 1.1f);
      }
      yield return new WaitForSeconds(1f);
      // The camera follows the "LookTarget" child of the main player; that child must exist.
      this.Get<CameraFollow>().m_Target = this.GetMainPlayer().GetComponent<CustomCharacterMotor>().transform.Find("LookTarget");
      this.Get<HUD>().EnableSkipIntro(false);
      Transform rabbit = this.m_Environment.transform.Find("Rabit");
      if (isEndless)
        App.m_Instance.Get<Prefabs>().SpawnEffect(PrefabEffect.Default, rabbit.GetChild(0).position, 1f);
      rabbit.gameObject.SetActive(false);
      PsdkSingleton<PSDKWrapper>.Instance.AddBreadCrumb(this.Get<LevelGeneration>().GetLevelName(false) + "_Start -> LevelIntro");
    }
  }

  /// <summary>
  /// Matches by substring, so a spawned copy such as "Character_Alice(Clone)" counts as the prefab
  /// "Character_Alice".
  /// </summary>
  private bool isActiveCharacter(string name)
  {
    foreach (GameObject activePlayer in this.m_ActivePlayers)
    {
      if (activePlayer != null && activePlayer.name.Contains(name))
        return true;
    }
    return false;
  }

  private void SetAnimatorFallDownToChairFalse(int index)
  {
    this.GetPlayer(index).GetComponent<CustomCharacterMotor>().GetAnimator().SetBool("FallDownToChair", false);
  }

  /// <summary>
  /// Ends the intro early. With no intro started and force false, it only sets m_SkipIntro so that
  /// the next PlayIntroAnimation takes this path with force. Otherwise it stops any running intro,
  /// stands and readies all players, points the camera at the main player and hides the rabbit. The
  /// skip button is hidden in both cases.
  /// </summary>
  public IEnumerator CancelIntroAnimationOnLevelStart(bool force = false)
  {
    if (this.m_IntroCoroutine != null || force)
    {
      if (this.m_IntroCoroutine != null)
      {
        // The stopped coroutine never resumes, so this flag stays set until Reset or the next
        // intro clears it.
        this.m_IgnoreCharacterAnimator = true;
        this.StopCoroutine(this.m_IntroCoroutine);
      }
      for (int index = 0; index < this.m_Players.Length; ++index)
      {
        if (!this.isActiveCharacter(this.m_Players[index].name))
          this.m_Environment.transform.Find(this.m_Players[index].name).GetComponent<Animator>().SetTrigger("Action");
      }
      for (int index = 0; index < this.m_ActivePlayers.Length; ++index)
        this.StandPlayer(index);
      this.Get<CameraFollow>().m_Target = this.GetMainPlayer().GetComponent<CustomCharacterMotor>().transform.Find("LookTarget");
      if (this.Get<Levels>().isPlayingMultiplayer())
        this.Get<CameraFollow>().StopMultiplayerStart();
      yield return new WaitForSeconds(0.7f);
      // The environment is active by now, so its lights are reached here, unlike in Init.
      if (QualitySettings.GetQualityLevel() == 0)
      {
        Light[] lightArray = FindObjectsOfType(typeof (Light)) as Light[];
        Debug.Log("disable shadows in prefabs: " + lightArray.Length);
        foreach (Light light in lightArray)
          light.shadows = LightShadows.None;
      }
      this.m_IntroPlaying = false;
      for (int index = 0; index < this.m_ActivePlayers.Length; ++index)
        this.ReadyPlayer(index);
      Transform rabbit = this.m_Environment.transform.Find("Rabit");
      rabbit.gameObject.SetActive(false);
      App.m_Instance.Get<Prefabs>().SpawnEffect(PrefabEffect.Default, rabbit.GetChild(0).position, 1f);
      yield return new WaitForSeconds(1.1f);
    }
    else
      this.m_SkipIntro = true;
    this.Get<HUD>().EnableSkipIntro(false);
  }

  public int GetMaxPlayers()
  {
    return this.m_ActivePlayers.Length;
  }

  public bool IsPlayerReady(int index)
  {
    if (this.m_ActivePlayers[index] == null)
      return false;
    return this.m_ActivePlayers[index].GetComponent<CustomCharacterMotor>().IsReady();
  }

  public bool IsAnyPlayerBoosted()
  {
    for (int index = 0; index < this.m_ActivePlayers.Length; ++index)
    {
      if (this.m_ActivePlayers[index] != null && this.m_ActivePlayers[index].GetComponent<CustomCharacterMotor>().IsBoostedSize())
        return true;
    }
    return false;
  }

  /// <summary>
  /// Starts the intro scene. Each active player's scene copy is hidden, so the spawned player takes
  /// its place. In single player, when that player is not the first prefab, the scene Alice moves
  /// to the "AlicePosition_" marker named after that character. For example, "Character_Cat" uses
  /// "AlicePosition_Cat".
  /// </summary>
  public void ActivateIntroCharacters()
  {
    this.m_IntroPlaying = true;
    this.StartCoroutine(this.PlayIntroFallDownEffects());
    this.m_Environment.SetActive(true);
    bool multiplayer = this.Get<Levels>().isPlayingMultiplayer();
    for (int prefabIndex = 0; prefabIndex < this.m_Players.Length; ++prefabIndex)
    {
      for (int playerIndex = 0; playerIndex < this.m_ActivePlayers.Length; ++playerIndex)
      {
        GameObject activePlayer = this.m_ActivePlayers[playerIndex];
        if (!(activePlayer == null) && activePlayer.name.Contains(this.m_Players[prefabIndex].name))
        {
          // Spawned players carry the "(Clone)" suffix, which must be removed to find the matching
          // scene child.
          string name = activePlayer.name.Replace("(Clone)", string.Empty);
          GameObject sceneCharacter = this.m_Environment.transform.Find(name).gameObject;
          sceneCharacter.SetActive(false);
          if (prefabIndex > 0 && !multiplayer)
          {
            Transform alice = this.m_Environment.transform.Find("Character_Alice");
            alice.transform.position = this.m_Environment.transform.Find(name.Replace("Character_", "AlicePosition_")).position;
            alice.transform.eulerAngles = this.m_Environment.transform.Find(name.Replace("Character_", "AlicePosition_")).eulerAngles;
          }
        }
      }
    }
  }

  /// <summary>
  /// Sets which intro props are visible. Story levels show the table, characters and rabbit chair;
  /// endless shows the rabbit hole; multiplayer hides the rabbit. The rabbit and main player are
  /// pushed back into the hole for endless. About 5.7 s later the camera near plane is set to 3.5.
  /// </summary>
  private IEnumerator PlayIntroFallDownEffects()
  {
    bool isEndless = this.Get<Levels>().IsPlayingEndless();
    bool isMultiplayer = this.Get<Levels>().isPlayingMultiplayer();
    bool isLevel1Intro = !Defaults.IsLvl1IntroFallToChairDone();
    bool showTable = !isEndless && !isMultiplayer;
    bool showCharacters = !isEndless && !isMultiplayer;
    bool showRabbitChair = !isEndless && !isMultiplayer;
    bool showRabbitHole = isEndless;
    bool showRabbit = !isMultiplayer;
    this.m_Environment.transform.Find("rabbit_hole_endless").gameObject.SetActive(showRabbitHole);
    this.m_Environment.transform.Find("Table").gameObject.SetActive(showTable);
    this.m_Environment.transform.Find("Character_MadHatter").gameObject.SetActive(showCharacters);
    this.m_Environment.transform.Find("Character_Queen").gameObject.SetActive(showCharacters);
    this.m_Environment.transform.Find("Character_Cat").gameObject.SetActive(showCharacters);
    this.m_Environment.transform.Find("Character_Alice").gameObject.SetActive(showCharacters);
    this.m_Environment.transform.Find("Rabit_Chair").gameObject.SetActive(showRabbitChair);
    this.m_Environment.transform.Find("Rabit").gameObject.SetActive(showRabbit);
    // The near plane starts at 1 for endless and multiplayer and 3 otherwise.
    this.m_Camera.GetComponent<Camera>().nearClipPlane = isEndless || isMultiplayer ? 1f : 3f;
    this.m_Environment.transform.Find("Rabit").transform.localPosition = isEndless ? new Vector3(-1.12f, 0.098f, -8f) : new Vector3(-1.12f, 0.098f, 1.6f);
    if (isEndless)
      this.GetMainPlayer().GetComponent<CustomCharacterMotor>().transform.localPosition += this.m_CharacterInHoleZOffset;
    this.Get<CameraFollow>().GetComponent<TweenPosition>().enabled = isLevel1Intro;
    yield return new WaitForSeconds(0.7f);
    if (isLevel1Intro)
      this.Get<Sounds>().PlaySound(SoundClips.IntroEnd);
    // Unlike isLevel1Intro, these later checks read the intro-done flag again after the wait.
    if (!Defaults.IsLvl1IntroFallToChairDone())
      PsdkSingleton<PSDKWrapper>.Instance.AddBreadCrumb("App_1st_Launch -> AppIntroController:1stLevelStarted");
    this.m_Environment.transform.Find("Table/IntroFallParticle").gameObject.SetActive(!Defaults.IsLvl1IntroFallToChairDone());
    this.m_Environment.transform.Find("Table/OnTableGroup").GetComponent<TweenPosition>().enabled = !Defaults.IsLvl1IntroFallToChairDone();
    yield return new WaitForSeconds(0.5f);
    // Repeats the low-quality shadow pass now that the intro objects are active.
    if (QualitySettings.GetQualityLevel() == 0)
    {
      Light[] lightArray = FindObjectsOfType(typeof (Light)) as Light[];
      Debug.Log("disable shadows in prefabs: " + lightArray.Length);
      foreach (Light light in lightArray)
        light.shadows = LightShadows.None;
    }
    yield return new WaitForSeconds(4.5f);
    this.m_Camera.GetComponent<Camera>().nearClipPlane = 3.5f;
    if (!Defaults.IsLvl1IntroFallToChairDone())
      PsdkSingleton<PSDKWrapper>.Instance.ClearAllBreradCrumbs();
    // Only while shadows have not been turned off by preference, and only on level indices 0 to 3,
    // does the quality log start 1 s later.
    if (PlayerPrefs.GetInt("ShadowsDisabled", 0) == 0)
    {
      int levelIndex = App.m_Instance.Get<LevelGeneration>().GetLevelIndex();
      if (levelIndex == 0 || levelIndex == 1 || (levelIndex == 2 || levelIndex == 3))
      {
        yield return new WaitForSeconds(1f);
        QualitySettingsController.StartLog();
      }
    }
  }

  /// <summary>
  /// Resizes every GUI child except FADER and BANNER to the GUI height minus the banner height when
  /// value is true, or to the full height when false. The banner backdrop is shown only when value
  /// and andShowBannerBg are both true. Nothing happens unless objects named "MainCamera" and
  /// "GUICamera" both exist.
  /// </summary>
  public void ShrinkCameras(bool value, bool andShowBannerBg = true)
  {
    Debug.Log("ShrinkCameras: " + value + " : " + andShowBannerBg);
    Camera[] cameraArray = new Camera[2];
    GameObject mainCameraObject = GameObject.Find("MainCamera");
    GameObject guiCameraObject = GameObject.Find("GUICamera");
    if (!mainCameraObject || !guiCameraObject)
      return;
    cameraArray[1] = mainCameraObject.GetComponent<Camera>();
    cameraArray[0] = guiCameraObject.GetComponent<Camera>();
    Rect rect = this.m_GUI.GetComponent<RectTransform>().rect;
    // Converts screen pixels into units of a 1536-high reference. For example, on a 768-pixel
    // screen the scale is 2.
    float scale = 1536f / Screen.height;
    float bannerHeight;
    if (PSDKMgr.Instance != null && PSDKMgr.Instance.GetBannersService() != null)
    {
      bannerHeight = PSDKMgr.Instance.GetBannersService().GetAdHeight();
      Debug.Log("bannerHeight1: " + bannerHeight);
    }
    else
      bannerHeight = 100f;
    // For example, 50 units on a 320 dpi screen gives 100 pixels, which becomes 200 with a scale
    // of 2.
    bannerHeight = this.GetBannerHeight(bannerHeight) * scale;
    Debug.Log("bannerHeight2: " + bannerHeight);
    foreach (Transform transform in this.m_GUI.transform)
    {
      if (transform.name != "FADER" && transform.name != "BANNER")
        transform.GetComponent<RectTransform>().SetHeight(rect.height - (value ? bannerHeight : bannerHeight * 0.0f));
    }
    this.m_GUI.transform.Find("BANNER").gameObject.SetActive(value && andShowBannerBg);
    // The backdrop is 12 units taller than the banner itself.
    this.m_GUI.transform.Find("BANNER").GetComponent<RectTransform>().SetHeight((float) ((double) bannerHeight + 10.0 + 2.0));
  }

  /// <summary>
  /// Treats pix as density-independent units at the 160 dpi baseline and converts them to screen
  /// pixels.
  /// </summary>
  private float GetBannerHeight(float pix)
  {
    return pix * Screen.dpi / 160f;
  }
}
