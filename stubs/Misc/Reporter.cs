// Stand-in for the in-game log viewer's Reporter: only its "show" switch, off until the host's `overlay` command
// sets it, as the viewer's gesture would.
public static class Reporter
{
	public static bool show = false;
}
