using UnityEngine;

/// <summary>
/// Spins its object about its local up axis while enabled.
/// </summary>
public class Rotate : MonoBehaviour
{
    public float m_DegreesPerSecond = 180.0f;

    void Update()
    {
        transform.localRotation = transform.localRotation * Quaternion.Euler(0, m_DegreesPerSecond * Time.deltaTime, 0);
    }
}
