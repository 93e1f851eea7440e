/// <summary>
/// Holds gem store offers, read by index through the gem store getters.
/// </summary>
public class GemStoreConfig
{
    public GemStoreConfigItem[] GemStoreItems;
}
