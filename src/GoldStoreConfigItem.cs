/// <summary>
/// One gold store offer: the coins granted and their price in diamonds.
/// </summary>
public class GoldStoreConfigItem
{
    public string id;
    public int CoinCount;
    public int DiamondsPrice;
}
