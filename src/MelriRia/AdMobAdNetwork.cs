/*
 * Runs AdMob interstitials as an AdNetwork. ShowInterstitial reports the request, builds a fresh
 * ad for the placement's ad unit, wires its events and starts loading. The load handlers record
 * the result in the placement's status and raise the inherited show or load-failed events, showing
 * the ad as soon as it has loaded. The placement is kept in a field because the handlers receive
 * only a sender and arguments.
 */
using System;
using GoogleMobileAds.Api;

namespace MelriRia
{
	public class AdMobAdNetwork:AdNetwork{

		private InterstitialAd interstitial;
		private string placement;

		/// <summary>
		/// Sets the id that every event raised by this network carries.
		/// </summary>
		private void Awake () {	
			adNetworkId = AdManager.AdNetworkId.AdMob;
		}

		private void Start()
		{			
		}

		private void Update () 
		{

		}

		public override void ShowInterstitial(string placement)
		{
			InterstitialManager.sharedManager().reportInterstitialCalled(player, placement, InterstitialManager.InterstitialSource.ADMOB);

			base.ShowInterstitial(placement);

			// The previous ad is released before its replacement is built.
			if (interstitial != null)
			{
				interstitial.Destroy();
			}
			interstitial = new InterstitialAd(GameConfig.data.getAdMobAdUnitId(placement));
			this.placement = placement;

			this.interstitial.AdLoaded += HandleInterstitialLoaded;
			this.interstitial.AdFailedToLoad += HandleInterstitialFailedToLoad;
			this.interstitial.AdOpened += HandleInterstitialOpened;
			this.interstitial.AdClosing += HandleInterstitialClosing;
			this.interstitial.AdClosed += HandleInterstitialClosed;
			this.interstitial.AdLeftApplication += HandleInterstitialLeftApplication;

			AdRequest request = new AdRequest.Builder().Build();
			this.interstitial.LoadAd(request);
		}

		/// <summary>
		/// IsLoaded is checked again before showing. The placement's entry must already be in
		/// interstitialsStatusDictionary, or the lookup throws.
		/// </summary>
		private void HandleInterstitialLoaded(object sender, EventArgs args)
		{
			UnityEngine.Debug.Log("HandleInterstitialLoaded");

			if(interstitial.IsLoaded())
			{
				InterstitialDisplayStatus status = interstitialsStatusDictionary[placement];
				status.interstitialDisplayed = true;

				InterstitialManager.sharedManager().reportInterstitialShown(player, placement, InterstitialManager.InterstitialSource.ADMOB);
				onInterstitialShow(adNetworkId, placement);
				interstitial.Show();
			}
		}

		/// <summary>
		/// Marks the placement's load as failed and notifies listeners. No retry happens here;
		/// moving on to the next network is left to AdManager's timed loop.
		/// </summary>
		private void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
		{
			UnityEngine.Debug.Log("HandleInterstitialFailedToLoad");

			InterstitialDisplayStatus status = interstitialsStatusDictionary[placement];
			status.interstitialLoadFailed = true;
			onInterstitialLoadFailed(adNetworkId, placement);
		}

		private void HandleInterstitialOpened(object sender, EventArgs args)
		{
			UnityEngine.Debug.Log("HandleInterstitialOpened");
		}

		private void HandleInterstitialClosing(object sender, EventArgs args)
		{
			UnityEngine.Debug.Log("HandleInterstitialClosing");
		}
		
		private void HandleInterstitialClosed(object sender, EventArgs args)
		{
			UnityEngine.Debug.Log("HandleInterstitialClosed");

			if (interstitial != null)
			{
				interstitial.Destroy();
			}
		}
		
		private void HandleInterstitialLeftApplication(object sender, EventArgs args)
		{
			UnityEngine.Debug.Log("HandleInterstitialLeftApplication");
		}
	}
}
