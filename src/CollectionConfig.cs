/// <summary>
/// Holds the collection entries in one array, which stays null until assigned.
/// </summary>
public class CollectionConfig {
	public CollectionConfigItem[] CollectionItems;
}
