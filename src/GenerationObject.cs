using UnityEngine;

/// <summary>
/// Base of every object placed on a generated track. Its public fields are per-instance settings
/// that MapGenerator and ObjectDrawing copy from the template point onto each placed copy.
/// </summary>
public class GenerationObject : MonoBehaviour
{
    /// <summary>
    /// Readies a spawned or pooled copy after its settings were copied; subclasses reset their state
    /// here.
    /// </summary>
    public virtual void Init()
    {
    }
}
