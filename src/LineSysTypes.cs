/*
 * Maps each LineTypes value, cast to int, to a component type, so entry order must follow the
 * enum.
 */
using UnityEngine;
using System;
public static class LineSysTypes
{
    public static Type[] m_Types = new Type[] { typeof(BaseDrawing), typeof(PathDrawing), typeof(ObjectDrawing),  typeof(ObjectDrawingOffset),typeof(BaseDrawing) };
}
