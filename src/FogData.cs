/*
 * Serializable Unity settings record grouping a sky material, fog color, integer start and end
 * values, and a blur flag; the name field is hidden from the Inspector yet still serialized.
 */
using UnityEngine;

[System.Serializable]
public class FogData
{
    [HideInInspector]
    public string name = "Sky settings";
    public Material m_SkyMaterial;
    public Color m_FogColor;
    public int m_Start;
    public int m_End;
    public bool m_Blurred;
}
