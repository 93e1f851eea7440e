/// <summary>
/// Status of a story level as the map reads LevelsStateData.status: Available equals
/// MatchStatus.Ready and Finished equals MatchStatus.Won.
/// </summary>
public enum LevelMenuState
{
    Available = (int)MatchStatus.Ready,
    Finished = (int)MatchStatus.Won
}
