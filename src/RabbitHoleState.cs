/// <summary>
/// Saved endless-level records and the last play time in "yyyy MM dd HH mm ss" form.
/// </summary>
public class RabbitHoleState
{
    public string LastPlayed;
    public int CoinRecord;
    public int DistanceRecord;
    public int ScoreRecord;
}
