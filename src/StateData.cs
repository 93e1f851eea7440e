/*
 * The whole saved player state, stored as JSON under PlayerPrefs key "Data"; its lists start empty
 * so that records can be appended.
 */
using System.Collections.Generic;

public class StateData
{
    public Currency[] Currencies;

    public RabbitHoleState RabbitHole;

    public List<ItemStateItems> Items = new List<ItemStateItems> ();

    public List<LevelsStateData> Levels = new List<LevelsStateData>();

	public LivesAndConfigState LivesAndConfig;

    public PowerUpState PowerUpState;

	public DailyTaskState DailyTask;

    /// <summary>
    /// Holds NavigationOrder values stored as ints.
    /// </summary>
    public List<int> TutorialNavigationCompleted = new List<int>();
}
