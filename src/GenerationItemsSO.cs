using UnityEngine;

/// <summary>
/// Definition of a level, race track or endless run: its entries per difficulty step, its base speed
/// and difficulty, and the share of the level's coins, in percent, that earns each finish star.
/// </summary>
public class GenerationItemsSO : ScriptableObject
{
    public GenerationLevelItem[] m_Levels = new GenerationLevelItem[0];
    public float m_Speed = 1;
    public int m_Difficulty;
    public float m_1StarPercent;
    public float m_2StarPercent;
    public float m_3StarPercent;

    public float Get1StarPercent()
    {
        return m_1StarPercent;
    }

    public float Get2StarPercent()
    {
        return m_2StarPercent;
    }

    public float Get3StarPercent()
    {
        return m_3StarPercent;
    }
}
