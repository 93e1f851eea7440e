/*
 * Saved lives and audio settings; the fail time uses the "yyyy MM dd HH mm ss" format.
 */
using UnityEngine;

public class LivesAndConfigState
{
    public string LastLevelFailedTime;
    public int CurrentHealth;
    public bool SoundsEnabled;
    public bool MusicEnabled;
}
