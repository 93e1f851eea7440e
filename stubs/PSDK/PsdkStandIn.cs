// Stand-in switches for the PSDK stand-in (TabTale.Plugins.PSDK): only a test sets them; the
// defaults answer like an online device with ads ready. Also runs the stand-in's next-frame events
// on a small component of its own. Not part of the real SDK.
using System;
using System.Collections;
using UnityEngine;

namespace TabTale.Plugins.PSDK
{
	public static class PsdkStandIn
	{
		public static bool RewardedAdsAvailable = true;
		public static bool InterstitialsAvailable = true;
		public static bool MoreAppsAvailable = true;

		private static PsdkStandInRunner s_Runner;

		/// <summary>Back to the defaults: switches on, no subscribers, no pending events, a fresh manager.</summary>
		public static void Reset()
		{
			RewardedAdsAvailable = InterstitialsAvailable = MoreAppsAvailable = true;
			PsdkEventSystem.Instance = new PsdkEventSystem();
			PSDKMgr.Instance = new PSDKMgr();
			if (s_Runner != null)
				UnityEngine.Object.Destroy(s_Runner.gameObject);
			s_Runner = null;
		}

		/// <summary>Runs the action on the next frame (coroutine on the stand-in's own object).</summary>
		internal static void NextFrame(Action action)
		{
			if (s_Runner == null)
			{
				GameObject go = new GameObject("PsdkStandIn");
				UnityEngine.Object.DontDestroyOnLoad(go);
				s_Runner = go.AddComponent<PsdkStandInRunner>();
			}
			s_Runner.StartCoroutine(Later(action));
		}

		private static IEnumerator Later(Action action)
		{
			yield return null;
			action();
		}
	}

	/// <summary>Carries the stand-in's next-frame coroutines.</summary>
	internal class PsdkStandInRunner : MonoBehaviour { }
}
