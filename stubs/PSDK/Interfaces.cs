// Stand-in for the PSDK's service interfaces (TabTale.Plugins.PSDK): only the members src calls.
// Not the real SDK.
using System.Collections.Generic;

namespace TabTale.Plugins.PSDK
{
	public interface IPsdkServiceManager
	{
		bool Setup();
		bool OnBackPressed();
		void AppIsReady();
		IPsdkLocationManagerService GetLocationManagerService();
		IPsdkBanners GetBannersService();
		IPsdkRewardedAds GetRewardedAdsService();
		IPsdkGameLevelData GetGameLevelDataService();
	}

	public interface IPsdkAppLifeCycleManager
	{
		void SetConfigParams(int a, int b, int c);
	}

	public interface IPsdkLocationManagerService
	{
		long LocationStatus(string location);
		void ReportLocation(string location);
		long Show(string location);
		bool IsLocationReady(string location);
	}

	public interface IPsdkBanners
	{
		bool Show();
		void Hide();
		float GetAdHeight();
	}

	public interface IPsdkRewardedAds
	{
		bool IsAdReady();
		bool ShowAd();
	}

	public interface IPsdkGameLevelData
	{
		IDictionary<string, object> GetData(string name);
	}

	public interface IPsdkAnalytics
	{
		void LogEvent(string eventName, IDictionary<string, string> parameters, bool timed = false);
		void EndLogEvent(string eventName, IDictionary<string, string> parameters);
		void ReportPurchase(string price, string currencyIso, string productId);
	}

	public interface IPsdkCrashTool
	{
		void AddBreadCrumb(string message);
		void ClearAllBreradCrumbs();
	}
}
