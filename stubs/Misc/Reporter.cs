// Stand-in for the in-game log viewer's Reporter: only its "show" switch, which stays off.
public static class Reporter
{
	public static bool show = false;
}
