using UnityEngine;

/// <summary>
/// Blur post-effect of the camera: it renders while the component is enabled. Init turns it on and
/// Reset turns it off.
/// </summary>
public class CameraBlur : MonoBehaviour
{
    /// <summary>
    /// Set while the iOS post-effect path drives the camera; callers clear it before turning the
    /// blur on or off.
    /// </summary>
    public bool m_UseIOSPostEffects;

    public void Init()
    {
        enabled = true;
    }

    public void Reset()
    {
        enabled = false;
    }
}
