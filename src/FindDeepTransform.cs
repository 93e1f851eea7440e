using UnityEngine;

/// <summary>
/// Finds a descendant by name at any depth.
/// </summary>
public static class FindDeepTransform
{
    /// <summary>
    /// Depth-first search below root, inactive children included; null when no descendant has the
    /// name.
    /// </summary>
    public static Transform FindDeep(this Transform root, string name)
    {
        foreach (Transform child in root)
        {
            if (child.name == name)
                return child;
            Transform found = child.FindDeep(name);
            if (found != null)
                return found;
        }
        return null;
    }
}
