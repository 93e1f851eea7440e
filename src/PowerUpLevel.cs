/// <summary>
/// One power-up tier: its level number, gold and diamond costs, and extra duration.
/// </summary>
public class PowerUpLevel
{
    public int Level;
    public Currency Costs;
    public Currency AlternativeCosts;
    public float DurationPlus;
}
