/// <summary>
/// Status of a story level as DialogFinish writes it into LevelsStateData.status. The values are
/// shared with LevelMenuState, which reads the same int.
/// </summary>
public enum MatchStatus
{
    Locked = 0,
    Ready = 1,
    Won = 2
}
