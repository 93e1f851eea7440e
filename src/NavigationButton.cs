/// <summary>
/// Navigation places that carry a notification badge.
/// </summary>
public static class NavigationButton
{
    /// <summary>
    /// Indexes the badge lists of Notifications; COUNT is the number of badges in each list.
    /// </summary>
    public enum Type
    {
        CHARACTER,
        POWER_UP,
        COLLECTION,
        DAILY_TASK,
        MORE_APPS,
        COUNT
    }
}
