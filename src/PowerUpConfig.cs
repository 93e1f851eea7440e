/// <summary>
/// Holds power-up definitions, each found by the id "&lt;charID&gt;_&lt;power-up name&gt;".
/// </summary>
public class PowerUpConfig
{
    public PowerUpConfigItems[] PowerUpItems;
}
