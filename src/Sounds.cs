/*
 * Plays the game's sound effects and music after checking the stored sound and music switches, and
 * finds each clip by its enum value in the Prefabs arrays. Effects play as temporary clip-at-point
 * sources or as pooled audio shot objects, and footsteps use one dedicated source. Music
 * alternates between two sources, which Update crossfades each frame through FadeMusicVolume. Init
 * must run before any music or step playback because it assigns those sources.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class Sounds : MainComponent
{
    #region Private 

    /// <summary>
    /// Holds the looping falling narration started by PlayNarration so that StopNarration can stop
    /// and recycle it. It is null when none is playing.
    /// </summary>
    private AudioSource m_FallingSound;
    /// <summary>
    /// While this is set, PlayMusic fades new music in to 0.01 instead of 0.5.
    /// </summary>
    public bool m_MusicSilenced;
    /// <summary>
    /// These hold the volume FadeMusicVolume last gave each music source, and it moves them toward
    /// the target fields below every frame.
    /// </summary>
    private float m_MusicSourceVolume, m_MusicSource2Volume;
    private float m_MusicSourceTargetVolume, m_MusicSource2TargetVolume;
    private AudioSource m_StepsSource;
    private AudioSource m_MusicSource;
    private AudioSource m_MusicSource2;
    #endregion

    #region Vars

    private float m_Volume = 0.5f;

    /// <summary>
    /// Pitch for coin pickup sounds: PlayCollect raises it, and Update sets it back to 1 once
    /// m_PitchTimer has run out.
    /// </summary>
    private float m_Pitch = 1.0f;
    private float m_PitchTimer;

    #endregion

    #region Basic

    public override void Init()

    {
        // The object needs at least three AudioSources, taken in component order as the music
        // source, the steps source and the second music source.
        AudioSource[] sources = GetComponents<AudioSource>();

        m_MusicSource = sources[0];
        m_StepsSource = sources[1];
        m_MusicSource2 = sources[2];
        if (Defaults.IsLvl1IntroFallToChairDone())
        {
            PlayMusic(MusicClips.MenuMusic);
        }  
        
    }

    public void Update()

    {
        // PlayCollect sets this timer to 0.5 s. The pitch therefore climbs during a quick run of
        // pickups and drops back to 1 after half a second without one.
        if (m_PitchTimer > 0)
        {
            m_PitchTimer -= Time.deltaTime;

        }
        else
        {
            m_PitchTimer = 0;
            m_Pitch = 1.0f;
        }
        FadeMusicVolume(ref m_MusicSourceVolume, ref m_MusicSourceTargetVolume, m_MusicSource);        
        FadeMusicVolume(ref m_MusicSource2Volume, ref m_MusicSource2TargetVolume, m_MusicSource2);
    }
    #endregion

    #region GetClips

    /// <summary>
    /// The enum value is used directly as the array index, so the SoundClips order must match the
    /// m_SoundClips array in Prefabs.
    /// </summary>
    public AudioClip GetClip(SoundClips clip)
    {
        return Get<Prefabs>().m_SoundClips[(int) clip];
    }

    public AudioClip GetClipMusic(MusicClips clip)
    {
        return Get<Prefabs>().m_MusicClips[(int)clip];
    }

    #endregion
    #region Narrators 
    /// <summary>
    /// Only the main player's hits are voiced, and each of the three exclamations is equally
    /// likely.
    /// </summary>
    public void PlayOuch(GameObject player)
    {
        if(player != Get<Prefabs>().GetMainPlayer())
        {
            return;
        }
        switch(UnityEngine.Random.Range(0,3))
        {
            case 0:
                PlaySound(SoundClips.Ooch);
                break;
            case 1:
                PlaySound(SoundClips.Oooh);
                break;
            case 2:
                PlaySound(SoundClips.Oops);
                break;
        }
    }
    /// <summary>
    /// Maps a character id to the short name used in SoundClips enum names, then picks at random
    /// among the names that contain both it and the narration's name. Rabbit narrations use the
    /// rabbit's name whatever the character. If no name matches, the list is empty and indexing it
    /// throws.
    /// </summary>
    public SoundClips GetClip(Narrations narration, string currentCharacter)
    {
        string currentCharString = "";
        switch(currentCharacter)
        {
            case "Character_Alice":
                currentCharString = "Alice";
                break;
            case "Character_Cat":
                currentCharString = "Cat";
                break;
            case "Character_Queen":
                currentCharString = "Queen";
                break;
            case "Character_MadHatter":
                currentCharString = "Hatter";
                break;
        }

        if(narration == Narrations.Rabbit_RunsAway || narration == Narrations.Rabbit_LevelWin)
        {
            currentCharString = "Rabbit";
        }
        
        string[] narrations = Enum.GetNames(typeof(SoundClips));
        List< string> validNarrations = new List<string>();
        for(int i = 0; i < narrations.Length; i++)
        {
            if(narrations[i].Contains(narration.ToString()) && narrations[i].Contains(currentCharString))
            {
                validNarrations.Add(narrations[i]);
            }
        }
        string selectedNarration = validNarrations[UnityEngine.Random.Range(0,validNarrations.Count)];
        return (SoundClips) Enum.Parse (typeof(SoundClips), selectedNarration);

    }
    
    public void PlayNarration(Narrations narration, string currentCharacter, float delay = 0)
    {
        var sound = GetClip(narration, currentCharacter);

        // Falling narration loops on a pooled source so that it can be stopped later, and in
        // multiplayer it is not played at all. Other narrations go through the delayed PlaySound
        // path.
        if(narration == Narrations.Falling)
        {
            if (Get<Levels>().isPlayingMultiplayer() == false)
            {
                m_FallingSound = PlaySoundWithObject(sound, true);
            }
        }
        else
        {
            PlaySound(sound,delay);
        }
    }
    public void PlayNarrationFor(Narrations narration, CustomCharacterMotor motor, float delay = 0)
    {

        var sound = GetClip(narration, motor.GetCharacterId());
        PlaySoundAt(sound, motor.transform.position, delay);
    }

    /// <summary>
    /// Only the falling narration can be stopped. Looping is switched off before its source goes
    /// back to the pool.
    /// </summary>
    public void StopNarration(Narrations narration)

    {

        if(narration == Narrations.Falling)
        {

            if (m_FallingSound)
            {
                m_FallingSound.Stop();
                m_FallingSound.loop = false;
                m_FallingSound.Recycle();
                m_FallingSound = null;
            }
        }
    }

    #endregion

    #region Positional Audio

    /// <summary>
    /// Places the transform at the player-relative point from calcOffset, not at the given world
    /// position.
    /// </summary>
    public void PositionAudio(Transform transform,Vector3 position)

    {
        transform.position = calcOffset(position);        
    }

    public void PlaySoundAt(SoundClips clip, Vector3 position, float delay = 0)

    {
        if(!IsSoundsEnabled())
        {
            return;
        }

        AudioClip audioClip = Get<Prefabs>().m_SoundClips[(int) clip];

        if (audioClip != null)
        {

            // From the base volume of 0.5, hit sounds play at 0.35, and runaway, special animation
            // and praise clips play at 1.5.
            float customVolume = m_Volume;            

            if (clip == SoundClips.PlayerGetHit)
            {
                customVolume = m_Volume * 0.7f;
            }            

            if (clip.ToString().Contains("RunsAway") || clip.ToString().Contains("SpecialAnimation") || clip == SoundClips.Wow 
                || clip == SoundClips.Nice || clip == SoundClips.Fantastic || clip == SoundClips.WellDone)
            {
                customVolume =  m_Volume * 3.0f;
            } 

            // A delay of up to 0.05 s is ignored and the clip plays at once. The position is
            // computed now, so a delayed clip plays where the source was relative to the player
            // when this was called.
            if (delay > 0.05f)
            {
                StartCoroutine(delayedPlay(audioClip, calcOffset(position), customVolume, delay));
            
            }
            else
            {
                AudioSource.PlayClipAtPoint(audioClip, calcOffset(position), customVolume);
            }
        }


    }

    IEnumerator delayedPlay (AudioClip clip, Vector3 position, float customVolume, float delay)

    {
        yield return new WaitForSeconds(delay);
        AudioSource.PlayClipAtPoint(clip, position, customVolume);
    }

    #endregion
    #region PositionlessAudio

    /// <summary>
    /// Plays unpositioned at the world origin, using the same volume rules as PlaySoundAt.
    /// </summary>
    public void PlaySound(SoundClips clip)

    {
        if(!IsSoundsEnabled())
        {
            return;
        }
        AudioClip audioClip = Get<Prefabs>().m_SoundClips[(int) clip];

        if (audioClip != null)
        {

            float customVolume = m_Volume;

            if (clip == SoundClips.PlayerGetHit)
            {
                customVolume = m_Volume * 0.7f;
            }

            if (clip.ToString().Contains("RunsAway") || clip.ToString().Contains("SpecialAnimation") || clip == SoundClips.Wow 
                || clip == SoundClips.Nice || clip == SoundClips.Fantastic || clip == SoundClips.WellDone)
            {
                customVolume =  m_Volume * 3.0f;
            }

            AudioSource.PlayClipAtPoint(audioClip, Vector3.zero, customVolume);
        }
    }
    
  
    public void PlayMusic(MusicClips clip, float delay)

    {
        StartCoroutine(PlayMusicDelayed(clip,delay));
    }

  


    /// <summary>
    /// Goes through PlayDelayed, which may drop the clip once the delay has passed.
    /// </summary>
    public void PlaySound(SoundClips clip, float delay)

    {
        StartCoroutine(PlayDelayed(clip,delay));
    }

    public void PlayRandomSoundAt(List<SoundClips> clips, Vector3 position )

    {
        if(!IsSoundsEnabled())
        {
            return;
        }
        // Any member of the list, the last one included (the int Range upper bound is exclusive).
        int randomIndex = UnityEngine.Random.Range(0, clips.Count);
     
        PlaySoundAt(clips[randomIndex], position, 0);
    }


    /// <summary>
    /// With an empty list, Range returns 0 and indexing the list throws.
    /// </summary>
    public void PlayRandomSound(List<SoundClips> clips)

    {
        if(!IsSoundsEnabled())
        {
            return;
        }
        int randomIndex = UnityEngine.Random.Range(0, clips.Count);
        PlaySound(clips[randomIndex]);
    }
    #endregion

    #region Sound Objects
    /// <summary>
    /// Spawns a pooled audio shot and starts it. This method never recycles the shot, so the caller
    /// must keep the returned source, as StopNarration does for the falling sound. It returns null
    /// when sounds are off or the clip slot is empty.
    /// </summary>
    public AudioSource PlaySoundWithObject(SoundClips sound, bool loop = false  )

    {
        if(!IsSoundsEnabled())
        {
            return null;
        }
        AudioClip audioClip = Get<Prefabs>().m_SoundClips[(int) sound];

        if (audioClip != null)
        {
            AudioSource shot = Get<Prefabs>().m_AudioShot.Spawn().GetComponent<AudioSource>();
           
            shot.clip = audioClip;
            if (loop)
            {
                shot.loop = true;
            }
            shot.Play();
            return shot;
        }
        return null;
    }

    #endregion

    #region PlayerActions
    /// <summary>
    /// Turns a world position into a point relative to the main player. It swaps x and z, drops the
    /// height, scales the offset by 0.2 and then adds 1 to z; a sound at the player plus (10, 0, 5)
    /// becomes (1, 0, 3).
    /// </summary>
    private Vector3 calcOffset(Vector3 position)
    {

        var diff = position - Get<Prefabs>().GetMainPlayer().transform.position;

        diff = new Vector3(diff.z, 0, diff.x);
        diff *= 0.2f;
        diff.z += 1;
        return diff;
    }

    /// <summary>
    /// Uses the double coin clip when the collecting motor's multiplier is not 1. When the given
    /// object has no motor, the main player's motor decides.
    /// </summary>
    public void PlayCollect(GameObject player)

    {
        if (!IsSoundsEnabled())
        {
            return;
        }

        bool defaultMultiplier = true;
        CustomCharacterMotor motor = player.GetComponent<CustomCharacterMotor>();
        if(motor == null)
        {
            motor = Get<Prefabs>().GetMainPlayer().GetComponent<CustomCharacterMotor>();
        }
        // A multiplier other than 1 selects the DoubleCoinSound clip.
        defaultMultiplier = (motor.m_CoinMultiplier == 1);

        // In multiplayer, another player's pickup plays positionally and leaves the shared pitch
        // unchanged.
        if (Get<Levels>().isPlayingMultiplayer() && player != App.m_Instance.Get<Prefabs>().GetMainPlayer())
        {
            PlaySoundAt(defaultMultiplier ? SoundClips.PlayerCollect : SoundClips.DoubleCoinSound, player.transform.position);
				return;
		}

        AudioClip audioClip = Get<Prefabs>().m_SoundClips[defaultMultiplier ? (int)SoundClips.PlayerCollect : (int)SoundClips.DoubleCoinSound];

        if (audioClip != null)
        {

            // Pitch rises by 0.05 per pickup while it is below 1.5, so ten quick pickups take it
            // from 1.0 to about 1.5.
            if (m_Pitch < 1.5f)
            {
                m_Pitch += 0.05f;
            }

            AudioSource shot = Get<Prefabs>().m_AudioShot.Spawn().GetComponent<AudioSource>();          

            shot.clip = audioClip;
            shot.pitch = m_Pitch;
            shot.Play();
            // The shot goes back to the pool once the clip's length has passed.
            StartCoroutine(RecycleDelay(shot.gameObject, audioClip.length));
            m_PitchTimer = 0.5f;
        }

    }

    public void PlaySteps(GameObject player)

    {
        if (!IsSoundsEnabled())
        {
            return;
        }

        if (player != Get<Prefabs>().GetMainPlayer())
        {
            return;
        }
        int clipIndex = 0;
        // An upper bound one past the start makes Range always return PlayerBigStep1.
        if (Get<Prefabs>().GetMainPlayer().GetComponent<CustomCharacterMotor>().IsBoostedSize())
        {
            clipIndex = UnityEngine.Random.Range((int)SoundClips.PlayerBigStep1, (int)SoundClips.PlayerBigStep1+1);
        }
        else
        {
            // Picks one of the seven step clips starting at PlaterStep1, which must be consecutive in
            // the enum.
            clipIndex = UnityEngine.Random.Range((int)SoundClips.PlaterStep1, (int)SoundClips.PlaterStep1+7);
        }

        AudioClip audioClip = Get<Prefabs>().m_SoundClips[clipIndex];

        // A new step is skipped while the previous one is still playing, so steps never overlap on
        // the single steps source.
        if (audioClip != null && !m_StepsSource.isPlaying)
        {
            m_StepsSource.clip = audioClip;
            m_StepsSource.Play();
        }
    }

    #endregion
  
    #region Delayed Music Play


    IEnumerator PlayMusicDelayed(MusicClips clip, float delay)
    {
        yield return new WaitForSeconds(delay);
        PlayMusic(clip);
    }

    public void PlayMusic(MusicClips clip)
    {
        if (!IsMusicEnabled())
        {
            return;
        }

        // Menu music is not started while a level is loaded and the finish dialog is open, unless
        // the multiplayer finish dialog is open as well.
        if (!Get<DialogFinishMultiplayer>().IsOpened() && clip == MusicClips.MenuMusic && App.m_Instance && App.m_Instance.m_LoadedLevel
           && Get<DialogFinish>().IsOpened())
        {
            return;
        }
        AudioClip audioClip = Get<Prefabs>().m_MusicClips[(int)clip];

        // A clip that is already on either source is not restarted.
        if (audioClip != null && m_MusicSource.clip != audioClip && m_MusicSource2.clip != audioClip)
        {

            // A source is free only after its fade reached zero and FadeMusicVolume cleared its
            // clip. While the first source holds a clip, new music always goes to the second
            // source, and whichever source does not get the new clip fades to 0.
            if (m_MusicSource.clip == null)
            {
                m_MusicSource.clip = audioClip;

                if(m_MusicSilenced)
                {
                    m_MusicSourceTargetVolume = 0.01f;
                }
                else
				{
					m_MusicSourceTargetVolume = 0.5f;
				}
				m_MusicSource2TargetVolume = 0f;
				
				if(clip == MusicClips.FailedMusic || clip == MusicClips.FinishMusic)
				{
					m_MusicSource.PlayOneShot(audioClip);
				}
				else
				{
					m_MusicSource.Play();
				}
			}
			else
			{
				m_MusicSource2.clip = audioClip;
				
				if(m_MusicSilenced)
				{
					m_MusicSource2TargetVolume = 0.01f;
				}
				else
				{
					m_MusicSource2TargetVolume = 0.5f;
				}
				m_MusicSourceTargetVolume = 0f;
				
				if(clip == MusicClips.FailedMusic || clip == MusicClips.FinishMusic)
				{
					m_MusicSource2.PlayOneShot(audioClip);
				}
				else
				{
					m_MusicSource2.Play();
				}
			}
		}
	}
	
	/// <summary>
	/// With the default of 0, both sources fade out and lose their clips once silent, so the next
	/// PlayMusic call starts on the first source.
	/// </summary>
	public void SilenceMusic(float volume = 0)
	{
		m_MusicSource2TargetVolume = volume;
		m_MusicSourceTargetVolume = volume;
	}
	


    /// <summary>
    /// After the delay, a Stuck clip is dropped if the main player is running again. The coin bar
    /// sound is dropped if a level is loaded while the finish dialog is closed.
    /// </summary>
    IEnumerator PlayDelayed(SoundClips clip, float delay)

    {
        yield return new WaitForSeconds(delay);

        if (clip.ToString().Contains("Stuck") && Get<Prefabs>().GetMainPlayer().GetComponent<CustomCharacterMotor>().m_CharacterNowRunning == true)
        {
            yield break;
        }
        if (clip == SoundClips.CoinsBarRising && App.m_Instance.m_LoadedLevel && !Get<DialogFinish>().IsOpened())
        {
            yield break;
        }
        PlaySound(clip);
    }

    #endregion
    /// <summary>
    /// Only stores the switch, which IsSoundsEnabled reads before each effect plays.
    /// </summary>
    public void EnableSounds(bool value)
    {
        Defaults.m_StateData.LivesAndConfig.SoundsEnabled = value;
    }
    #region Music

    /// <summary>
    /// The clips stay assigned, and EnableMusic relies on this to resume both sources with Play.
    /// </summary>
    public void StopMusic()

    {
        m_MusicSource.Stop();
        m_MusicSource2.Stop();
    }

    public void EnableMusic(bool value)
    {
        Debug.Log("EnableMusic: " + value);
        Defaults.m_StateData.LivesAndConfig.MusicEnabled = value;

        // This request runs before the sources are stopped or restarted, and when music was just
        // disabled it returns at once.
        PlayMusic(MusicClips.MenuMusic);
        if (!value)
        {            
            m_MusicSource2.Stop();
            m_MusicSource.Stop();
        }
        else
        {            
            m_MusicSource2.Play();
            m_MusicSource.Play();
        }
    }

    #endregion
    
    /// <summary>
    /// Sounds count as enabled until config data has been loaded.
    /// </summary>
    public static bool IsSoundsEnabled()
    {
        if (Defaults.m_StateData.LivesAndConfig == null)
        {
            return true;
        }
        return Defaults.m_StateData.LivesAndConfig.SoundsEnabled;
    }

    public static bool IsMusicEnabled()
    {
        if (Defaults.m_StateData.LivesAndConfig == null)
        {
            return true;
        }
        return Defaults.m_StateData.LivesAndConfig.MusicEnabled;
    }
       

    IEnumerator RecycleDelay(GameObject g, float delay )
    {
        yield return new WaitForSeconds(delay);
        g.Recycle();
    }


   /// <summary>
   /// Moves the volume toward the target by 1/1.5 per second, so a fade from 0 to 0.5 takes about
   /// 0.75 s. When a source reaches 0 its clip is cleared, which frees it for PlayMusic. The
   /// optional callback runs on the frame the target is reached.
   /// </summary>
   void FadeMusicVolume (ref float current, ref float target,AudioSource source, VoidDelegate enddelegate = null)
    {
        if (target != current)
        {
            current = Mathf.MoveTowards(current, target, Time.deltaTime / 1.5f);
            source.volume = current;
            if (target == current)
            {
                if(target == 0)
                {
                    source.clip = null;
                }
                if(enddelegate != null)
                {
                    enddelegate();
                }
            }
        }
    }

    
}
