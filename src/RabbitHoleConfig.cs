/// <summary>
/// Endless level settings: a cooldown as a TimeSpan string and the level that unlocks it.
/// </summary>
public class RabbitHoleConfig
{
    public string id;
    public string CooldownTime;
    public int LevelToUnlock;
}
