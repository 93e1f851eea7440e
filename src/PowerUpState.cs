/// <summary>
/// Saved power-up levels, one entry per character id, indexed by PowerUps value.
/// </summary>
public class PowerUpState
{
    public PowerUpStateLevel[] Levels;
}
