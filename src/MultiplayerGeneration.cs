using UnityEngine;

/// <summary>
/// Builds the multiplayer race track in the kingdom the vote picked: its look, background and sky
/// come from the kingdom, its platforms from Prefabs.m_MultiplayerLevel.
/// </summary>
public class MultiplayerGeneration : GenerationBase
{
    int m_KingdomIndex;

    /// <summary>
    /// Nothing to prepare before a race is chosen; Generate initialises the generator.
    /// </summary>
    public override void Init()
    {
    }

    /// <summary>
    /// Kingdom index of the race, 0 to 4 as in endless (the vote offers 0, 1 and 4).
    /// </summary>
    public void SetKingdom(int kingdom)
    {
        m_KingdomIndex = kingdom;
    }

    public int GetKingdom()
    {
        return m_KingdomIndex;
    }

    /// <summary>
    /// The whole race track is built at once, with the look and the sky of the kingdom's first level.
    /// </summary>
    public override void Generate()
    {
        SetKingdomLook(m_KingdomIndex, m_KingdomIndex * 10);
        // m_LevelType must be set first, because base.Init passes it to the generator.
        base.Init();
        AddWholeTrack();
        m_Generating = true;
    }
}
