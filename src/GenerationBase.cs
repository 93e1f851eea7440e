using UnityEngine;

public class GenerationBase : MainComponent {
    protected GenerationItemsSO m_Kingdom;
    
    protected int m_Difficulty;
    protected int m_LevelIndex;
    protected bool m_Generating;
    public MapGenerator m_Generator;
    public string m_LevelType = "Forest";
    public string m_LevelName = "Level1";

    //Time scale var:
    protected float m_CurrentTimeScale = 1;

    public override void Init() {
        // The level type must reach the generator before Initialize, and the kingdom is read only
        // after it.
        m_Generator.SetLevelType(m_LevelType);
        m_Generator.Initialize();
        m_Kingdom = m_Generator.GetKingdom();

    }

    public override void Reset() {
        m_Generating = false;
        m_Generator.Reset();
    }

    public virtual void Generate() {
    }

    /// <summary>
    /// Gives the track the look of a kingdom (0 to 4), as endless does: its level type and
    /// background, and the sky of the given level.
    /// </summary>
    protected void SetKingdomLook(int kingdom, int skyLevel) {
        m_LevelType = "Kingdom" + (kingdom + 1);
        m_Generator.AddBackground(m_LevelType, Get<Prefabs>().GetBackground(kingdom));
        Get<Prefabs>().ApplySky(skyLevel);
    }

    /// <summary>
    /// Builds the whole track of the chosen entry at once, with its meshes: its predefined
    /// sequence, or random platforms up to its distance when it has none.
    /// </summary>
    protected void AddWholeTrack() {
        GenerationLevelItem entry = m_Kingdom.m_Levels[m_Generator.m_DifficultyLevel];
        for (int i = 0; i < entry.m_PredefinedLevelSequence.Length; i++)
            m_Generator.AddSequencePlatform(i);
        if (entry.m_PredefinedLevelSequence.Length == 0) {
            while (m_Generator.GetPathDistance() < entry.m_LevelDistance) {
                float before = m_Generator.GetPathDistance();
                m_Generator.AddRandomPart();
                // A platform that adds no path length would never reach the distance.
                if (m_Generator.GetPathDistance() <= before)
                    break;
            }
        }
        m_Generator.AddGenerationMeshes();
    }

    public void SetLevel(GenerationItemsSO level) {
        m_Generator.SetKingdom(level);
    }

    public GenerationItemsSO GetLevel() {
        return m_Kingdom;
    }

    public void SetLevelIndex(int i) {
        m_LevelIndex = i;
    }

    public void SetDifficulty(int value) {
        m_Difficulty = value;
    }

    public int GetDifficulty() {
        return m_Difficulty;
    }

    public int GetLevelIndex() {
        return m_LevelIndex;
    }

    public string GetLevelName(bool ignoreMap=false) {
        string levelName = string.Empty;
        // Shows "Map" unless a level is loaded or the caller passes ignoreMap.
        if (App.m_Instance.m_LoadedLevel || ignoreMap) {
            if (Get<Levels>().IsPlayingEndless()) {
                levelName = "Endless";
            } else if (Get<Levels>().isPlayingMultiplayer()) {
                levelName = "Multiplayer";
            } else {
                // The number shown is one-based and comes from LevelGeneration, not from this
                // instance's m_LevelIndex.
                levelName = "Level_" + (Get<LevelGeneration>().GetLevelIndex() + 1);
            }
        } else {
            levelName = "Map";
        }
        return levelName;
    }

    public bool IsGenerating() {
        return m_Generating;
    }

    protected float GetRunDistance() {
        return Get<HUD>().GetDistance(Get<Prefabs>().GetMainPlayerId());
    }

    public void SetExactTimeScale(float time)
    {
        m_CurrentTimeScale = time;
        Time.timeScale = m_CurrentTimeScale;
    }
    public void SetTimeScale(float time)
    {
        // The tutorial may replace the requested scale, so GetTimeScale returns the value actually
        // applied.
        time = LevelTutorial.TrySetTimeScaleForTutorial(time);

        m_CurrentTimeScale = time;
        Time.timeScale = m_CurrentTimeScale;
    }

    public float GetTimeScale()
    {
        return m_CurrentTimeScale;
    }
}
