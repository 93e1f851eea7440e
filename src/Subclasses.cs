/// <summary>
/// Plain data records nested inside the config sections; each only holds public fields, and arrays
/// stay null until assigned.
/// </summary>
public class CollectionConfigItem {
	public int CollectionID;
	public Currency TradePrice;
	public string[] ItemNames;
}

public class LevelData {
	public int id;
	public string FinishStarPercents;
}

public class PowerUpConfigItems  {
	public string id;
	public int BaseDuration;
	public PowerUpLevel[] PowerLevels;
}

public class PowerUpStateLevel {

	public string id;
	public int[] CharLevels;
}
