/// <summary>
/// Wraps the item entries in one array, null until something assigns it.
/// </summary>
public class ItemConfig {
	public ItemConfigItem[] Items;
}
