using UnityEngine;

/// <summary>
/// Reads and writes a component's public field by name, through reflection.
/// </summary>
public static class ParameterHelper
{
    /// <summary>
    /// The field's value, or null when the component is missing or has no such field.
    /// </summary>
    public static object GetField(this Component c, string fieldName)
    {
        if (c == null)
            return null;
        System.Reflection.FieldInfo field = c.GetType().GetField(fieldName);
        return field != null ? field.GetValue(c) : null;
    }

    /// <summary>
    /// Does nothing when the component is missing or has no such field.
    /// </summary>
    public static void SetField(this Component c, string fieldName, object value)
    {
        if (c == null)
            return;
        System.Reflection.FieldInfo field = c.GetType().GetField(fieldName);
        if (field != null)
            field.SetValue(c, value);
    }
}
