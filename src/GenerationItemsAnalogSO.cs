using UnityEngine;

/// <summary>
/// Variants of track objects per level type, so one platform layout can be dressed for each
/// kingdom.
/// </summary>
public class GenerationItemsAnalogSO : ScriptableObject
{
    public GenerationItemAnalog[] m_Analogs = new GenerationItemAnalog[0];

    /// <summary>
    /// The variant of source for levelType, or source itself when none is listed.
    /// </summary>
    public GameObject GetAnalog(GameObject source, string levelType)
    {
        for (int i = 0; i < m_Analogs.Length; i++)
        {
            if (m_Analogs[i].m_Source == source && m_Analogs[i].m_LevelType == levelType && m_Analogs[i].m_Analog != null)
                return m_Analogs[i].m_Analog;
        }
        return source;
    }
}
