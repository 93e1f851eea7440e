using System;

/// <summary>
/// Tells whether the daily tasks are due for a new pick.
/// </summary>
public static class NewDay
{
    /// <summary>
    /// True when today's calendar date differs from the date the daily tasks were last picked.
    /// </summary>
    public static bool IsNewDay()
    {
        return App.m_Instance.Get<Defaults>().GetRecievedDailyQuestTime().Date != DateTime.Now.Date;
    }
}
