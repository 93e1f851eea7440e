/*
 * Saved daily task progress: a last-received time string and four value lists, selected by index 0
 * to 3.
 */
using System.Collections.Generic;

public class DailyTaskState
{
	public string LastPlayed;

	public List<int> Task0 = new List<int> ();
	public List<int> Task1 = new List<int> ();
	public List<int> Task2 = new List<int> ();
	public List<int> Task3 = new List<int> ();
}
