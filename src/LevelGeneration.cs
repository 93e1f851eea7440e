using UnityEngine;

/// <summary>
/// Builds a whole story level at once from the level DialogWorldSelection hands it, and tells the
/// HUD how many coins the level holds.
/// </summary>
public class LevelGeneration : GenerationBase
{
    /// <summary>
    /// Nothing to prepare before a level is chosen; Generate initialises the generator.
    /// </summary>
    public override void Init()
    {
    }

    /// <summary>
    /// Ten story levels share a kingdom, as they share a sky in Prefabs.ApplySky, and levels from
    /// 50 on reuse the kingdoms of levels 0 to 49. The generator's entry plays its predefined
    /// sequence; an entry without one is built from random platforms up to its distance.
    /// </summary>
    public override void Generate()
    {
        m_LevelName = "Level" + (m_LevelIndex + 1);
        m_Generator.SetLevelName(m_LevelName);
        SetKingdomLook((m_LevelIndex % 50) / 10, m_LevelIndex);
        // m_LevelType must be set first, because base.Init passes it to the generator.
        base.Init();
        AddWholeTrack();

        Get<HUD>().SetLevelCoinCount(CountLevelCoins());
        m_Generating = true;
    }

    /// <summary>
    /// Coins the runner can still collect on the generated track: active and not yet collected.
    /// Coins of unchosen variations and of objects recycled by difficulty are inactive and not
    /// counted.
    /// </summary>
    int CountLevelCoins()
    {
        int count = 0;
        foreach (CollectableCoin coin in m_Generator.GetComponentsInChildren<CollectableCoin>())
        {
            if (!coin.m_Collected)
                count++;
        }
        return count;
    }
}
