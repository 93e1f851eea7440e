/// <summary>
/// Saved per-level result: stars, score, MatchStatus stored as an int, and gold earned.
/// </summary>
public class LevelsStateData
{
    public int id;
    public int stars;
    public int score;
    public int status;

    public Currency currenciesEarned;
}
