/// <summary>
/// Direction a LineHolder platform runs in.
/// </summary>
public enum LineDirections
{
    STRAIGHT
}
