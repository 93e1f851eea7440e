/// <summary>
/// Gathers every configuration section into one object, each section a public field read directly
/// by callers, with no logic or defaults here.
/// </summary>
public class ConfigData {
	public CollectionConfig Collections;
	public DailyTaskConfig DailyTasks;
	public GemStoreConfig GemStore;
	public GoldStoreConfig GoldStore;
	public ItemConfig Items;
	public LevelConfig LevelsConfiguration;
	public LevelFailConfig LevelFail;
	public LivesConfig Lives;
	public RabbitHoleConfig RabbitHole;
	public SurprizeBoxConfig SurprizeBox;
	public PowerUpConfig PowerUp;
	public RandomWords LetterCollecting;
}
