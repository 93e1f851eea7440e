/// <summary>
/// Holds the configured daily task entries that GetDailyTask searches by id.
/// </summary>
public class DailyTaskConfig
{
    public DailyTaskConfigItem[] DailyTaskItems;
}
