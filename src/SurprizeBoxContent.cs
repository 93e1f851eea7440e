/// <summary>
/// What a surprise box holds. Names equal the config ids and the outcome child names. The box rolls
/// CollectionItem through Diamonds in this order; Currency lies outside that range.
/// </summary>
public enum SurprizeBoxContent
{
    CollectionItem,
    CharacterCurrency,
    Gold,
    Diamonds,
    Currency
}
