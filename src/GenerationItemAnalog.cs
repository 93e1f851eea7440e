using UnityEngine;

/// <summary>
/// One entry of GenerationItemsAnalogSO: the object that replaces m_Source on tracks of m_LevelType.
/// </summary>
[System.Serializable]
public class GenerationItemAnalog
{
    public GameObject m_Source;
    public string m_LevelType;
    public GameObject m_Analog;
}
