// Stand-in for the Google Mobile Ads Unity plug-in (GoogleMobileAds.Api), written from the game's calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	/// <summary>
	/// Settings and records of the ads stand-in. Ads load at once and, when shown, open, play, reward and
	/// close. The environment gives the start values once, at first use: HEXA_ADS = fill (default) |
	/// nofill (every load fails with "No fill") | skip (rewarded videos close without a reward).
	/// </summary>
	public static class AdsStandIn
	{
		private static bool loaded;
		private static bool noFill;
		private static bool skipReward;

		public static bool NoFill { get { Load(); return noFill; } set { Load(); noFill = value; } }

		public static bool SkipReward { get { Load(); return skipReward; } set { Load(); skipReward = value; } }

		/// <summary>Each ad shown, as "rewarded:UNIT" or "interstitial:UNIT", in order.</summary>
		public static readonly List<string> Shown = new List<string>();

		/// <summary>Each load asked, as "rewarded:UNIT" or "interstitial:UNIT", in order.</summary>
		public static readonly List<string> Loads = new List<string>();

		public static void Reset()
		{
			loaded = false;
			Shown.Clear();
			Loads.Clear();
			RewardBasedVideoAd.ResetInstance();
		}

		private static void Load()
		{
			if (loaded)
			{
				return;
			}
			loaded = true;
			string mode = (Environment.GetEnvironmentVariable("HEXA_ADS") ?? string.Empty).Trim().ToLowerInvariant();
			noFill = mode == "nofill";
			skipReward = mode == "skip";
		}
	}

	public class MobileAds
	{
		/// <summary>
		/// Does nothing in this stub, unlike the plug-in, which starts the Mobile Ads SDK.
		/// </summary>
		public static void Initialize(string appId)
		{
		}

		/// <summary>
		/// Ignored in this stub; the plug-in passes the setting on to the iOS SDK.
		/// </summary>
		public static void SetiOSAppPauseOnBackground(bool pause)
		{
		}
	}

	public class AdRequest
	{
		private AdRequest()
		{
		}

		internal bool ChildDirected { get; private set; }

		public class Builder
		{
			private bool childDirected;

			public Builder()
			{
			}

			public Builder TagForChildDirectedTreatment(bool tagForChildDirectedTreatment)
			{
				childDirected = tagForChildDirectedTreatment;
				return this;
			}

			public AdRequest Build()
			{
				return new AdRequest { ChildDirected = childDirected };
			}
		}
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message { get; set; }
	}

	public class Reward : EventArgs
	{
	}

	public class RewardBasedVideoAd
	{
		private static RewardBasedVideoAd instance;
		private bool isLoaded;
		private bool loading;
		private string unitId;

		private RewardBasedVideoAd()
		{
		}

		public static RewardBasedVideoAd Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new RewardBasedVideoAd();
				}
				return instance;
			}
		}

		internal static void ResetInstance()
		{
			instance = null;
		}

		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdStarted;
		public event EventHandler<Reward> OnAdRewarded;
		public event EventHandler<EventArgs> OnAdClosed;
		/// <summary>
		/// Never raised by this stub; the plug-in raises it when a tap on the ad leaves the app.
		/// </summary>
		public event EventHandler<EventArgs> OnAdLeavingApplication;

		/// <summary>
		/// The request is ignored here, unlike the plug-in, which sends it with the load. This stub
		/// never reaches a network and answers through EngineLoop.Post, with a fill or, when
		/// AdsStandIn.NoFill is set, with "No fill".
		/// </summary>
		public void LoadAd(AdRequest request, string adUnitId)
		{
			unitId = adUnitId;
			AdsStandIn.Loads.Add("rewarded:" + adUnitId);
			if (loading || isLoaded)
			{
				return;
			}
			loading = true;
			EngineLoop.Post(() =>
			{
				loading = false;
				if (AdsStandIn.NoFill)
				{
					OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No fill" });
					return;
				}
				isLoaded = true;
				OnAdLoaded?.Invoke(this, EventArgs.Empty);
			});
		}

		public bool IsLoaded()
		{
			return isLoaded;
		}

		public void Show()
		{
			if (!isLoaded)
			{
				return;
			}
			isLoaded = false;
			AdsStandIn.Shown.Add("rewarded:" + unitId);
			bool rewarded = !AdsStandIn.SkipReward;
			EngineLoop.Post(() =>
			{
				OnAdOpening?.Invoke(this, EventArgs.Empty);
				OnAdStarted?.Invoke(this, EventArgs.Empty);
				EngineLoop.Post(() =>
				{
					if (rewarded)
					{
						OnAdRewarded?.Invoke(this, new Reward());
					}
					OnAdClosed?.Invoke(this, EventArgs.Empty);
				});
			});
		}
	}

	public class InterstitialAd
	{
		private readonly string unitId;
		private bool isLoaded;
		private bool destroyed;

		public InterstitialAd(string adUnitId)
		{
			unitId = adUnitId;
		}

		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<EventArgs> OnAdLeavingApplication;

		public void LoadAd(AdRequest request)
		{
			AdsStandIn.Loads.Add("interstitial:" + unitId);
			EngineLoop.Post(() =>
			{
				if (destroyed)
				{
					return;
				}
				if (AdsStandIn.NoFill)
				{
					OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No fill" });
					return;
				}
				isLoaded = true;
				OnAdLoaded?.Invoke(this, EventArgs.Empty);
			});
		}

		public bool IsLoaded()
		{
			return isLoaded && !destroyed;
		}

		public void Show()
		{
			if (!IsLoaded())
			{
				return;
			}
			isLoaded = false;
			AdsStandIn.Shown.Add("interstitial:" + unitId);
			EngineLoop.Post(() =>
			{
				OnAdOpening?.Invoke(this, EventArgs.Empty);
				EngineLoop.Post(() => OnAdClosed?.Invoke(this, EventArgs.Empty));
			});
		}

		public void Destroy()
		{
			destroyed = true;
			isLoaded = false;
		}
	}
}
