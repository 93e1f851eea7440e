using UnityEngine;

/// <summary>
/// One entry of GenerationItemsSO.m_Levels: the platforms of a difficulty step, the order they are
/// played in, and the step's difficulty, speed and distance.
/// </summary>
[System.Serializable]
public class GenerationLevelItem
{
    public int m_PlatformDificulty;
    public float m_PlaftformSpeed = 1;
    /// <summary>
    /// Path length this entry runs for: in endless the distance before the next step, in a level or
    /// race without a predefined sequence the length built from random platforms.
    /// </summary>
    public float m_LevelDistance;
    /// <summary>
    /// Indexes into m_LevelPlatforms, played in order; -1 picks a random platform.
    /// </summary>
    public int[] m_PredefinedLevelSequence = new int[0];
    public LineHolder[] m_LevelPlatforms = new LineHolder[0];
}
