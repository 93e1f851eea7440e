// Stand-in for the PSDK's event hub (TabTale.Plugins.PSDK.PsdkEventSystem): the events src
// subscribes to. The stand-in services raise the ones a real device would (ready, shown/closed,
// rewarded will-show/closed); the rest exist for subscription only. Not the real SDK.
using System;
using UnityEngine;

#pragma warning disable 67 // events that nothing in this stand-in raises
namespace TabTale.Plugins.PSDK
{
	public class PsdkEventSystem
	{
		public static PsdkEventSystem Instance { get; internal set; } = new PsdkEventSystem();

		public event Action onPsdkReady;
		public event Action<AppLifeCycleResumeState> onResumeEvent;
		public event Action<bool> onRewardedAdDidClosedWithResultEvent;
		public event Action onRewardedAdWillShowEvent;
		public event Action onRewardedAdIsReadyEvent;
		public event Action onRewardedAdIsNotReadyEvent;
		public event Action<string, long> onLocationLoadedEvent;
		public event Action<string, string> onLocationFailedEvent;
		public event Action<string, long> onShownEvent;
		public event Action<string, long> onClosedEvent;
		public event Action onConfigurationLoadedEvent;
		public event Action<AudioClip> onPlaySoundEvent;
		public event Action onStartAnimationEndedEvent;
		public event Action onConfigurationReady;
		public event Action onYouTubeLoad;
		public event Action onYouTubeError;
		public event Action onYouTubeClose;
		public event Action<string, string, bool> onYouTubeImageDownload;
		public event Action onBannerConfigurationUpdateEvent;
		public event Action onBannerFailedEvent;
		public event Action onBannerShownEvent;
		public event Action onBannerCloseEvent;
		public event Action onBannerWillDisplayEvent;
		public event Action onBannerHiddenEvent;
		public event Action onSplashAdded;
		public event Action onSplashRemoved;

		internal void RaisePsdkReady() { if (onPsdkReady != null) onPsdkReady(); }
		internal void RaiseShown(string location, long attributes) { if (onShownEvent != null) onShownEvent(location, attributes); }
		internal void RaiseClosed(string location, long attributes) { if (onClosedEvent != null) onClosedEvent(location, attributes); }
		internal void RaiseRewardedWillShow() { if (onRewardedAdWillShowEvent != null) onRewardedAdWillShowEvent(); }
		internal void RaiseRewardedClosed(bool rewarded) { if (onRewardedAdDidClosedWithResultEvent != null) onRewardedAdDidClosedWithResultEvent(rewarded); }
	}
}
