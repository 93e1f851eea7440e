/*
 * Builds an endless track piece by piece as the player runs. Generate picks a random kingdom look,
 * loads the endless level data, applies its first entry's difficulty and speed, adds one part and
 * turns generation on. Each frame, Update adds a part while the run is within 150 of the path end,
 * and calls DeletePlatforms when the run passes 300 beyond a cleanup mark. AddPart moves through
 * the entries by path distance, playing each entry's predefined sequence before random platforms.
 */
using UnityEngine;

public class EndlessGeneration : GenerationBase
{
    //Path vars
    GenerationItemsSO m_Level;
    public int m_SequenceIndex;
    public int m_DifficultyIndex;
    public int m_PlatformDificulty;
    public float m_CurrentPathDistance;
    float m_DistanceToIncreaseDifficulty;
    public float m_GeneratedDistance;
    public float m_Addidtion;
    float m_ForwardDistance = 150;
    float m_BackwardDistance = 300;


    public override void Init()
    {
    }

    public override void Reset()
    {
        m_DifficultyIndex = 0;
        m_SequenceIndex = 0;
        m_DistanceToIncreaseDifficulty = 0;
        m_GeneratedDistance = 0;
        m_Generating = false;
    }

    public override void Generate()
    {
        var kingdom = Random.Range(0, 5);
        // Random.Range with ints excludes the upper bound, so kingdom is 0 to 4 and the type is
        // Kingdom1 to Kingdom5.
        m_LevelType = "Kingdom" + (kingdom + 1);
        m_Generator.AddBackground(m_LevelType, Get<Prefabs>().GetBackground(kingdom));
        Get<Prefabs>().ApplySky(kingdom * 10);
        m_Level = Get<Prefabs>().m_EndlessLevel;
        SetDifficulty(m_Level.m_Levels[m_DifficultyIndex].m_PlatformDificulty);
        SetTimeScale(m_Level.m_Levels[m_DifficultyIndex].m_PlaftformSpeed);
        base.Init();
        AddPart();
        m_Generating = true;

    }
    void Update()
    {
        if (!m_Generating)
            return;
        if (GetRunDistance() + m_ForwardDistance > m_Generator.GetPathDistance())
        {
            var before = m_Generator.GetPathDistance();
            AddPart();
            // Records the length of the part just added, so the next cleanup mark sits that much
            // further ahead.
            m_Addidtion = m_Generator.GetPathDistance() - before;
        }

        if (GetRunDistance() - m_BackwardDistance > m_GeneratedDistance)
        {
            // Example: run 500 and last addition 20 give a mark of 220, so the next cleanup comes
            // once the run passes 520.
            m_GeneratedDistance = GetRunDistance() - m_BackwardDistance + m_Addidtion;
            m_Generator.DeletePlatforms();

        }
    }

    void AddPart()
    {
        //Add new platforms to level
        m_CurrentPathDistance = m_Generator.GetPathDistance();
        // The threshold is cumulative: with entry distances 100 and 200, the switch happens past
        // 100, then past 300. The length check keeps the last entry in use for good.
        if (m_DifficultyIndex < m_Level.m_Levels.Length - 1 && m_CurrentPathDistance > m_Level.m_Levels[m_DifficultyIndex].m_LevelDistance + m_DistanceToIncreaseDifficulty)
        {
            m_DistanceToIncreaseDifficulty += m_Level.m_Levels[m_DifficultyIndex].m_LevelDistance;
            m_DifficultyIndex++;
            m_SequenceIndex = 0;
            SetTimeScale(m_Level.m_Levels[m_DifficultyIndex].m_PlaftformSpeed);
            SetDifficulty(m_Level.m_Levels[m_DifficultyIndex].m_PlatformDificulty);
        }
        // The index was reset on each switch, so every entry starts its own sequence from the
        // beginning.
        if (m_SequenceIndex < m_Level.m_Levels[m_DifficultyIndex].m_PredefinedLevelSequence.Length)
        {
            m_Generator.AddSequencePlatformAtLevel(m_SequenceIndex, m_DifficultyIndex);
            m_SequenceIndex++;
        }
        else
        {
            m_Generator.AddRandomPlatformAtLevel(m_DifficultyIndex);
        }
    }
}
