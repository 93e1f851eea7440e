using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Small extensions used by track generation and GUI layout.
/// </summary>
public static class ExtensionMethods
{
    /// <summary>
    /// Swings t about pivot by rot; its rotation turns with it.
    /// </summary>
    public static void RotateAroundPoint(this Transform t, Transform pivot, Quaternion rot)
    {
        t.position = t.position.RotateAroundPoint(pivot.position, rot);
        t.rotation = rot * t.rotation;
    }

    public static Vector3 RotateAroundPoint(this Vector3 point, Vector3 pivot, Quaternion rot)
    {
        return rot * (point - pivot) + pivot;
    }

    /// <summary>
    /// The world positions of the transforms, in order.
    /// </summary>
    public static List<Vector3> TransformListToVectorList(this List<Transform> transforms)
    {
        List<Vector3> positions = new List<Vector3>();
        for (int i = 0; i < transforms.Count; i++)
        {
            positions.Add(transforms[i].position);
        }
        return positions;
    }

    /// <summary>
    /// Sets the rect's height whatever its anchors, keeping its width.
    /// </summary>
    public static void SetHeight(this RectTransform rt, float height)
    {
        rt.sizeDelta = new Vector2(rt.sizeDelta.x, rt.sizeDelta.y + height - rt.rect.height);
    }
}
