/// <summary>
/// One gem store offer: diamonds granted, price text, and ribbon and discount display data.
/// </summary>
public class GemStoreConfigItem
{
    public string id;
    public int DiamondCount;
    public string Price;
    public int RibbonType;
    public int DiscountType;
    public string RibbonText;
    public string DiscountText;
}
