// Stand-in for the PSDK service manager (TabTale.Plugins.PSDK.PSDKMgr) and its services: setup,
// ads (interstitial / more-apps / rewarded, shown at once and closed on the next frame), banners,
// game level data read from the shipped data file, analytics and crash breadcrumbs written to the
// log. Availability comes from PsdkStandIn. Not the real SDK.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace TabTale.Plugins.PSDK
{
	public class PSDKMgr : IPsdkServiceManager, IPsdkAppLifeCycleManager, IPsdkLocationManagerService,
		IPsdkBanners, IPsdkRewardedAds, IPsdkGameLevelData, IPsdkAnalytics, IPsdkCrashTool
	{
		public static PSDKMgr Instance { get; internal set; } = new PSDKMgr();

		private int m_AdsShowing;     // full-screen ads shown and not yet closed

		// --- service manager ---
		public bool Setup()
		{
			Debug.Log("PSDK stand-in: setup");
			PsdkStandIn.NextFrame(() => PsdkEventSystem.Instance.RaisePsdkReady());
			return true;
		}

		/// <summary>The back button closes a showing full-screen ad, as on a device.</summary>
		public bool OnBackPressed() { return m_AdsShowing > 0; }
		public void AppIsReady() { Debug.Log("PSDK stand-in: app is ready"); }
		public IPsdkAppLifeCycleManager GetAppLifecycleManager() { return this; }
		public IPsdkLocationManagerService GetLocationManagerService() { return this; }
		public IPsdkBanners GetBannersService() { return this; }
		public IPsdkRewardedAds GetRewardedAdsService() { return this; }
		public IPsdkGameLevelData GetGameLevelDataService() { return this; }
		public IPsdkAnalytics GetAnalyticsService() { return this; }
		public IPsdkCrashTool GetCrashMonitoringToolService() { return this; }

		void IPsdkAppLifeCycleManager.SetConfigParams(int a, int b, int c)
		{
			Debug.Log("PSDK stand-in: life cycle params " + a + ", " + b + ", " + c);
		}

		// --- locations (interstitial, sceneTransitions, sessionStart, moreApps) ---
		private static bool HasSource(string location)
		{
			switch (location)
			{
				case "interstitial":
				case "sceneTransitions":
				case "sessionStart":
					return PsdkStandIn.InterstitialsAvailable;
				case "moreApps":
					return PsdkStandIn.MoreAppsAvailable;
				default:
					return false;
			}
		}

		public long LocationStatus(string location)
		{
			return (long)(HasSource(location) ? LocationManagerAttribute.LOCATION_MGR_ATTR_SOURCE_EXIST : LocationManagerAttribute.LOCATION_MGR_ATTR_NO_SOURCE);
		}

		public void ReportLocation(string location) { Debug.Log("PSDK stand-in: report location " + location); }

		public bool IsLocationReady(string location) { return HasSource(location); }

		/// <summary>Shows at once (onShownEvent) and closes on the next frame (onClosedEvent).</summary>
		public long Show(string location)
		{
			long attributes = LocationStatus(location);
			if (attributes == (long)LocationManagerAttribute.LOCATION_MGR_ATTR_NO_SOURCE)
				return attributes;
			Debug.Log("PSDK stand-in: showing " + location);
			m_AdsShowing++;
			PsdkEventSystem.Instance.RaiseShown(location, attributes);
			PsdkStandIn.NextFrame(() =>
			{
				m_AdsShowing--;
				PsdkEventSystem.Instance.RaiseClosed(location, attributes);
			});
			return attributes;
		}

		// --- rewarded ads ---
		public bool IsAdReady() { return PsdkStandIn.RewardedAdsAvailable; }

		/// <summary>Shows at once and closes rewarded on the next frame.</summary>
		public bool ShowAd()
		{
			if (!IsAdReady())
				return false;
			Debug.Log("PSDK stand-in: showing rewarded ad");
			m_AdsShowing++;
			PsdkEventSystem.Instance.RaiseRewardedWillShow();
			PsdkStandIn.NextFrame(() =>
			{
				m_AdsShowing--;
				PsdkEventSystem.Instance.RaiseRewardedClosed(true);
			});
			return true;
		}

		// --- banners ---
		bool IPsdkBanners.Show()
		{
			Debug.Log("PSDK stand-in: banner shown");
			return true;
		}

		public void Hide() { Debug.Log("PSDK stand-in: banner hidden"); }

		/// <summary>Banner height in density-independent points (a standard phone banner).</summary>
		public float GetAdHeight() { return 50f; }

		// --- game level data: Data/GameLevelData.json next to the program ---
		/// <summary>The object under name: string values as strings, other values as raw JSON text; null if missing.</summary>
		public IDictionary<string, object> GetData(string name)
		{
			string path = Path.Combine(AppContext.BaseDirectory, "Data", "GameLevelData.json");
			if (!File.Exists(path))
				return null;
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
			{
				JsonElement set;
				if (doc.RootElement.ValueKind != JsonValueKind.Object || !doc.RootElement.TryGetProperty(name, out set) || set.ValueKind != JsonValueKind.Object)
					return null;
				Dictionary<string, object> data = new Dictionary<string, object>();
				foreach (JsonProperty p in set.EnumerateObject())
					data[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
				return data;
			}
		}

		// --- analytics and crash tool: written to the log ---
		private static string Format(IDictionary<string, string> parameters)
		{
			return parameters == null ? "" : string.Join(";", parameters.Select(p => p.Key + "=" + p.Value));
		}

		public void LogEvent(string eventName, IDictionary<string, string> parameters, bool timed = false)
		{
			Debug.Log("Analytics: " + (timed ? "start " : "") + eventName + " " + Format(parameters));
		}

		public void EndLogEvent(string eventName, IDictionary<string, string> parameters)
		{
			Debug.Log("Analytics: end " + eventName + " " + Format(parameters));
		}

		public void ReportPurchase(string price, string currencyIso, string productId)
		{
			Debug.Log("Analytics: purchase " + productId + " " + price + " " + currencyIso);
		}

		public void AddBreadCrumb(string message) { Debug.Log("Breadcrumb: " + message); }
		public void ClearAllBreradCrumbs() { Debug.Log("Breadcrumbs cleared"); }
	}
}
