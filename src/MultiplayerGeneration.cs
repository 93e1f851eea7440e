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
    /// The whole track is built at once: the entry's predefined sequence, or random platforms up to
    /// its distance when it has none.
    /// </summary>
    public override void Generate()
    {
        m_LevelType = "Kingdom" + (m_KingdomIndex + 1);
        m_Generator.AddBackground(m_LevelType, Get<Prefabs>().GetBackground(m_KingdomIndex));
        Get<Prefabs>().ApplySky(m_KingdomIndex * 10);
        // m_LevelType must be set first, because base.Init passes it to the generator.
        base.Init();

        AddWholeTrack();
        m_Generator.AddGenerationMeshes();
        m_Generating = true;
    }
}
