// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api), an ads service that is not rebuilt:
// an ad loads at once; Show opens it, rewards it (reward video only) and closes it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public class AdFailedToLoadEventArgs : EventArgs { }
	public class CustomNativeEventArgs : EventArgs { }
	public class Reward : EventArgs { }

	public class AdRequest
	{
		AdRequest() { }
		public class Builder
		{
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class InterstitialAd
	{
		readonly string m_strAdUnitId;
		bool m_bLoaded;
		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdClosed;
		public InterstitialAd(string adUnitId) { m_strAdUnitId = adUnitId; }
		/// <summary>
		/// The request is ignored and OnAdLoaded fires before LoadAd returns, unlike the SDK, which
		/// loads over the network and reports later; OnAdFailedToLoad is never raised here.
		/// </summary>
		public void LoadAd(AdRequest request)
		{
			m_bLoaded = true;
			if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
		}
		public bool IsLoaded() { return m_bLoaded; }
		public void Show()
		{
			if (!m_bLoaded) return;
			m_bLoaded = false;
			Debug.Log("Interstitial ad shown (" + m_strAdUnitId + ")");
			if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
			if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
		}
		public void Destroy() { m_bLoaded = false; }
	}

	public class RewardBasedVideoAd
	{
		static RewardBasedVideoAd s_instance = new RewardBasedVideoAd();
		static RewardBasedVideoAd() { Engine.Resetting += () => s_instance = new RewardBasedVideoAd(); }
		bool m_bLoaded;
		string m_strAdUnitId;
		public static RewardBasedVideoAd Instance { get { return s_instance; } }
		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<Reward> OnAdRewarded;
		public event EventHandler<EventArgs> OnAdClosed;
		public void LoadAd(AdRequest request, string adUnitId)
		{
			m_strAdUnitId = adUnitId;
			m_bLoaded = true;
			if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
		}
		public bool IsLoaded() { return m_bLoaded; }
		public void Show()
		{
			if (!m_bLoaded) return;
			m_bLoaded = false;
			Debug.Log("Reward video shown (" + m_strAdUnitId + ")");
			if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
			// Opening, reward and closing all fire inside Show, with an empty Reward.
			if (OnAdRewarded != null) OnAdRewarded(this, new Reward());
			if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
		}
	}
}
