using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps the transforms of the colliders its trigger overlaps.
/// </summary>
public class HelperColliders : MonoBehaviour
{
    public List<Transform> m_Colliders = new List<Transform>();

    void OnTriggerEnter(Collider c)
    {
        if (!m_Colliders.Contains(c.transform))
            m_Colliders.Add(c.transform);
    }

    void OnTriggerExit(Collider c)
    {
        m_Colliders.Remove(c.transform);
    }
}
