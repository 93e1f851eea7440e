// Stand-in for the PSDK's enums (TabTale.Plugins.PSDK): location show attributes (flags) and the
// app life-cycle resume state. Not the real SDK.
namespace TabTale.Plugins.PSDK
{
	[System.Flags]
	public enum LocationManagerAttribute : long
	{
		LOCATION_MGR_ATTR_NO_SOURCE = 0,
		LOCATION_MGR_ATTR_SOURCE_EXIST = 1,
		LOCATION_MGR_ATTR_HTML5_ACTIVE = 2,
	}

	public enum AppLifeCycleResumeState
	{
		ALCRS_NEW_SESSION,
	}
}
