/// <summary>
/// Holds gold store offers, read by index through the gold store getters.
/// </summary>
public class GoldStoreConfig
{
    public GoldStoreConfigItem[] GoldStoreItems;
}
