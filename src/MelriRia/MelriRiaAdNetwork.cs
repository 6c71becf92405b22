/*
 * Serves the game's own interstitial and sliding ads. ShowInterstitial asks the server for one ad
 * for a placement, downloads its image through the cache and raises onShowNetworkInterstitial for
 * a listener to draw it, updating the placement's display status and the base class callbacks
 * along the way. Separately, a coroutine started in Start wakes every 120 seconds and, while
 * sliding offers are enabled, fetches a sliding ad through AdManager, loads its image and shows an
 * IconSlider prefab for the ad's duration. Pause and Continue only toggle the flag the timer
 * reads, so the timer itself keeps running.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


namespace MelriRia
{
    public class MelriRiaAdNetwork : AdNetwork {
        /// <summary>
        /// Seconds between sliding ad attempts; the first attempt comes 120 seconds after Start.
        /// </summary>
        private const int AdRequestDelayTime_sec = 120;
        private bool showSlidingOffers = false;
        /// <summary>
        /// Hands the ad from displaySliderAd to displaySliderAdRutine, which reads it when the
        /// image has loaded rather than when the load started.
        /// </summary>
        private AdData currentSlidingData;

        public event Action<Texture2D, InterstitialData> onShowNetworkInterstitial;

        public MelriRiaAdNetwork()
        {
        }

        void Awake() {
            // The id passed to every onInterstitialShow and onInterstitialLoadFailed call from
            // this network.
            this.adNetworkId = AdManager.AdNetworkId.MelriRia;
        }

        void Start() {
            StartShowingSlidingOffers();
        }

        void Update() {
        }

        public override void ShowInterstitial(string placement)
        {
            base.ShowInterstitial(placement);
            // The request is asynchronous, so the called report at the end of this method runs
            // before either callback.
            fetchInterstitial(this.player,
                              placement,
                              delegate(InterstitialData ad)
                              {
                // An ad with no image URL counts as a failed load.
                if (!string.IsNullOrEmpty(ad.ImageURL))
                {
                    this.displayAd (ad);
                    InterstitialDisplayStatus displayStatus;
                    // displayStatus refers to the dictionary's own entry, since the indexer result
                    // is assigned to directly below, so setting the flag updates the placement's
                    // status. The lookup throws if the placement has no entry.
                    displayStatus = this.interstitialsStatusDictionary[placement];
                    // Marked displayed as soon as the ad data arrives, before the image load in
                    // displayAd has finished or been found to fail.
                    displayStatus.interstitialDisplayed = true;
                    
                    this.onInterstitialShow(this.adNetworkId, this.lastInterstitialPlacement);
                }
                else
                {
                    this.interstitialsStatusDictionary[placement].interstitialLoadFailed = true;
                    this.onInterstitialLoadFailed(this.adNetworkId, this.lastInterstitialPlacement);
                }
            }, delegate(InterstitialData obj) {
                InterstitialDisplayStatus displayStatus = this.interstitialsStatusDictionary[placement];
                displayStatus.interstitialLoadFailed = true;
                this.onInterstitialLoadFailed(this.adNetworkId, this.lastInterstitialPlacement);
            });

            InterstitialManager.sharedManager().reportInterstitialCalled(player, placement, InterstitialManager.InterstitialSource.MELRIRIA);
        }

        /// <summary>
        /// Builds the standard server request plus the placement field, and resolves to exactly one
        /// of the two callbacks when both are given.
        /// </summary>
        public void fetchInterstitial(IPlayer player,
                                      string placement,
                                      Action<InterstitialData> onSuccess,
                                      Action<InterstitialData> onFailure)
        {
            InterstitialData ad = new InterstitialData();
            Dictionary <string, string> adParameters = new Dictionary<string, string>(){
                {"placement", placement}
            };
            ServerRequest adRequest;
            adRequest = Reporter.getStandardServerRequestWithParameters(player,
                                                                        adParameters);
            adRequest.sendRequest("getinterstitial.php",
                                  delegate(WWW request)
                                  {
                Debug.Log("getinterstitial:" + request.text);
                JSONObject obj = new JSONObject(request.text);
                // The constructor always returns an object, so this check never skips; missing
                // element fields would throw on the next member access.
                if (obj != null) {
                    JSONObject data = obj.GetField("interstitials");
                    // Only the first element of "interstitials" is used. An empty array, or a reply
                    // without it, goes to onFailure; if onFailure is null, execution falls through
                    // and onSuccess gets an ad with no fields set.
                    if (data && data.Count > 0) {
                        JSONObject element = data[0];
                        JSONObject image_url_data = element.GetField("interstitial_image_url");
                        JSONObject ad_url_data = element.GetField("ad_url");
                        JSONObject to_app_id = element.GetField("to_app_id");
                        ad.ImageURL = image_url_data.str;
                        ad.AdURL = ad_url_data.str;
                        ad.placement = placement;
                        ad.to_app_id = to_app_id.str;
                    } else {
                        if (onFailure != null) {
                            ad.placement = placement;
                            onFailure(ad);
                            return;
                        }
                    }
                }
                if (onSuccess != null) {
                    onSuccess(ad);
                }
            },
               delegate(WWW request)
               {
                // On a transport failure the ad carries only its placement.
                if (onFailure != null) {
                    ad.placement = placement;
                    onFailure(ad);
                }
            });
            
        }

        void displayAd(InterstitialData ad) {
            Debug.Log("loading image: " + ad.ImageURL);
            CachingManager.instance.LoadImageFromCacheOrWeb(
                ad.ImageURL,
                this,
                delegate(Texture2D texture, object sender) {
                    // A timeScale of 0, as in a paused game, drops the ad with no retry and no
                    // failure callback.
                    if (Time.timeScale > 0) {
                        if (onShowNetworkInterstitial != null) {
                            onShowNetworkInterstitial(texture, ad);
                        }
                    }
                },
                delegate(object sender) {
                    // Only logged; the placement stays marked as displayed.
                    Debug.LogError("Could not load Interstitial Image, Not Displaying");
                }
            );
        }

        #region Sliding Ad management
        void StartShowingSlidingOffers() {
            this.showSlidingOffers = true;
            // Started once from Start; the loop below never ends on its own.
            StartCoroutine(this.SlidingAdAppearanceTimer());
        }

        public void PauseShowingSlidingOffers() {
            // Only the flag changes; the timer keeps ticking and skips ads while the flag is
            // false.
            this.showSlidingOffers = false;
        }

        public void ContinueShowingSlidingOffers() {
            this.showSlidingOffers = true;
        }

        void StopShowingSlidingOffers() {
            this.showSlidingOffers = false;
            StopCoroutine(this.SlidingAdAppearanceTimer());
        }

        IEnumerator SlidingAdAppearanceTimer() 
        {
            while (true)
            {
                // Waits before the first check, so ads come at 120, 240, 360 seconds and so on,
                // each only if the flag is true at that tick.
                yield return new WaitForSeconds(AdRequestDelayTime_sec);
                if (this.showSlidingOffers)
                {
                    ShowSlidingAd();
                }
            }
        }
        void ShowSlidingAd() {
            Debug.Log("Sliding ad called");
            AdManager.instance.fetchSlidingAd(player, onSlidingIconReceived);
            // Reported when the fetch starts, whether or not an ad is later shown.
            InterstitialManager.sharedManager().reportSlidingAdCalled(player);
        }

        void onSlidingIconReceived(AdData slidingData) {
            // An empty or missing image URL shows nothing and sends no shown report for this tick.
            if (!string.IsNullOrEmpty(slidingData.ImageURL))
            {
                displaySliderAd(slidingData);
            }
        }

        void displaySliderAd(AdData ad) {
            Debug.Log("loading image for slider: " + ad.ImageURL);
            // Stored before the image load so the display routine can read it once the texture
            // arrives.
            this.currentSlidingData = ad;
            CachingManager.instance.LoadImageFromCacheOrWeb(
                ad.ImageURL,
                this,
                delegate(Texture2D texture, object sender) {
                    StartCoroutine(this.displaySliderAdRutine(texture, sender));
                },
                delegate(object sender) {
                    Debug.LogError("Could not load Sliding Ad Image, Not Displaying");
                }
            );
        }

        IEnumerator displaySliderAdRutine(Texture2D texture, object sender) 
        {
            AdData ad = this.currentSlidingData;
            GameObject adPrefab = ResourceManager.sharedManager.LoadPrefab("IconSlider");
            GameObject slideAd = (GameObject)Instantiate(adPrefab);
            AdSlider slider = slideAd.GetComponent<AdSlider>();
            slider.loadAd(texture, ad, onSlidingAdClicked);
            // The slider is shown before the shown report is sent and before the wait begins.
            slider.ShowSlider(2.0f);

            InterstitialManager.sharedManager().reportSlidingAdShown(player, ad.Duration_Sec);

            // Stays for at least 2.5 seconds, counted from the ShowSlider call: a Duration_Sec of
            // 0 gives 2.5 seconds, one of 10 gives 10.
            yield return new WaitForSeconds(Mathf.Max(2.5f, ad.Duration_Sec));
            slider.hideSlider(2.0f);
        }

        /// <summary>
        /// Given to the slider as its click callback; it only reports the click.
        /// </summary>
        void onSlidingAdClicked() {
            InterstitialManager.sharedManager().reportSlidingAdClicked(player);
        }
        #endregion
    }
}
