/// <summary>
/// Kind of a LineHolder part. The value indexes LineSysTypes.m_Types: START and END are plain
/// BaseDrawing slots, PATH a PathDrawing, OBJECT an ObjectDrawing, OBJECT_OFFSET an ObjectDrawingOffset.
/// </summary>
public enum LineTypes
{
    START,
    PATH,
    OBJECT,
    OBJECT_OFFSET,
    END
}
