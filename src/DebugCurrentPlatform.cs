using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Knows which track segment the main runner is on, so a fail can name it in analytics. In endless
/// mode it keeps the history of the platforms added, each with the path distance where it ends.
/// </summary>
public class DebugCurrentPlatform : MonoBehaviour
{
    public static DebugCurrentPlatform m_Instance;
    /// <summary>
    /// Position in the history of the segment the main runner is on.
    /// </summary>
    public int index;

    List<string> m_SegmentNames = new List<string>();
    List<float> m_SegmentEnds = new List<float>();
    /// <summary>
    /// Path length built before the history starts: the opening part of the run.
    /// </summary>
    float m_HistoryStart;

    void Awake()
    {
        m_Instance = this;
    }

    /// <summary>
    /// Starts a new run, after the track's opening part was generated: the previous history is
    /// dropped.
    /// </summary>
    public void Init()
    {
        m_SegmentNames.Clear();
        m_SegmentEnds.Clear();
        m_HistoryStart = App.m_Instance.Get<EndlessGeneration>().m_Generator.GetPathDistance();
    }

    public void AddEndlessSegmentToHistory(LineHolder platform)
    {
        m_SegmentNames.Add(platform.name);
        m_SegmentEnds.Add(App.m_Instance.Get<EndlessGeneration>().m_Generator.GetPathDistance());
    }

    /// <summary>
    /// The endless platform the runner is on; on a story level, a race or the opening part of a run,
    /// the level's name.
    /// </summary>
    public string GetCurrentSegmentName()
    {
        float distance = App.m_Instance.Get<HUD>().GetDistance(App.m_Instance.Get<Prefabs>().GetMainPlayerId());
        if (!App.m_Instance.Get<Levels>().IsPlayingEndless())
            return App.m_Instance.Get<LevelGeneration>().GetLevelName(true);
        // Moves on past the segments whose end the runner has passed.
        while (index < m_SegmentEnds.Count - 1 && distance > m_SegmentEnds[index])
            index++;
        if (index >= m_SegmentNames.Count || distance <= m_HistoryStart)
            return App.m_Instance.Get<LevelGeneration>().GetLevelName(true);
        return m_SegmentNames[index];
    }
}
