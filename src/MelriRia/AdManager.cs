/*
 * Chooses and shows ads and promotional screens for the game, with most settings fetched from the
 * server. One component is created on demand through the static instance getter. On Awake it adds
 * one AdNetwork component per AdNetworkId to its own GameObject and relays their interstitial
 * events to its own callbacks. ShowInterstitial can refresh a placement's priority list from the
 * server first, then asks each listed network in turn with a pause between them. preFetchMoreGames
 * stores tile data and a background URL, which showMoreGames later loads as textures, falling back
 * to onCantOpenMoreGamesScreen when it cannot.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

namespace MelriRia
{
	public class AdManager : MonoBehaviour 
	{
		public enum AdNetworkId
		{
			Chartboost,
			MelriRia,
			AppLovin,
			UnityAds,
			AdMob
		}

		private static readonly string LOG_TAG = "AdService";
		public const string DEFAULT_AD_URL = "";
		public const bool DEFAULT_SD_DISPLAY_ADS = true;

		public const string OPEN_URL_ACTION_STRING = "openurl";
		public const string OPEN_CHARTBOOST_MORE_APPS_STRING = "openchartboostmoreapps";
		
		public enum MoreGamesAction
		{
			OPEN_URL_ACTION,
			OPEN_CHARTBOOST_MORE_APPS,
		}

		private IPlayer player;
		public Action onInterstitialShow;
		public Action onInterstitialClosed;
				
		// SALE PROMO
		private DateTime lastPromoTime = DateTime.MinValue;
		private string salePromoImageURL;
		private string resourceRequestTag = string.Empty;
		private List<MoreGamesTileData> mMoreGamesTilesList;
		private string mMoreGamesBGURL;
		/// <summary>
		/// Set by the first fallback call and cleared again at the start of each showMoreGames, so
		/// one press triggers at most one fallback.
		/// </summary>
		private bool isMoreGamesScreenOpening;

		#region NETWORK PRIORITY LISTS
		/// <summary>
		/// Default try order for each placement, used until getAdNetworksPriority replaces that
		/// placement's list. Placements missing here are added when the server answers for them.
		/// </summary>
		private Dictionary<string, List<AdNetworkId>> adNetworksPriorityDictionary = new Dictionary<string, List<AdNetworkId>>()
		{
			{ "Level Up", new List<AdNetworkId> { AdNetworkId.Chartboost, AdNetworkId.MelriRia, AdNetworkId.AppLovin, AdNetworkId.UnityAds, AdNetworkId.AdMob } },
			{ "NoMoreCoins", new List<AdNetworkId> { AdNetworkId.Chartboost, AdNetworkId.MelriRia, AdNetworkId.AppLovin, AdNetworkId.UnityAds, AdNetworkId.AdMob } },
			{ "Application UnPause", new List<AdNetworkId> { AdNetworkId.Chartboost, AdNetworkId.MelriRia, AdNetworkId.AppLovin, AdNetworkId.UnityAds, AdNetworkId.AdMob } },
			{ "pressed back with score '0'", new List<AdNetworkId> { AdNetworkId.Chartboost, AdNetworkId.MelriRia, AdNetworkId.AppLovin, AdNetworkId.UnityAds, AdNetworkId.AdMob } },
		};
		#endregion

		/// <summary>
		/// Filled once in RegisterAdNetworks with one component per id. Every lookup by AdNetworkId
		/// elsewhere relies on the id having been registered here.
		/// </summary>
		private Dictionary<AdNetworkId, AdNetwork> adNetworksDictionary = new Dictionary<AdNetworkId, AdNetwork>();
		public event Action<Texture2D, InterstitialData> onShowNetworkInterstital;
		public event Action<Texture2D> onSalePromoDisplay;

		#region SINGLETON
		private static AdManager _instance;
		/// <summary>
		/// Creates the manager on first access; _instance is assigned nowhere else, so this getter
		/// is the only way it gets set.
		/// </summary>
		public static AdManager instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = AdManager.Create();
				}
				
				return _instance;
			}
		}
		
		/// <summary>
		/// True before the first instance access, and after the component is destroyed, because
		/// Unity's overloaded == reports a destroyed object as null. Unlike instance, reading this
		/// never creates a manager.
		/// </summary>
		public static bool wasDestroyed
		{
			get
			{
				if (_instance == null)
				{
					return true;
				}
				return false;
			}
		}
		#endregion
		
		/// <summary>
		/// Counts the handlers attached to onSalePromoDisplay, giving 0 when none are attached.
		/// </summary>
		public int getNumberOfSubscribers()
		{
			if (onSalePromoDisplay == null)
			{
				return 0;
			}
			return onSalePromoDisplay.GetInvocationList().Length;
		}
		
		/// <summary>
		/// Stores the tag and forwards it to every network in adNetworksDictionary so they all send
		/// the same one.
		/// </summary>
		public void setResourceRequestTag(string resourceRequestTag)
		{
			this.resourceRequestTag = resourceRequestTag;
			foreach (AdNetwork adNetwork in adNetworksDictionary.Values)
			{
				adNetwork.SetResourceRequestTag(this.resourceRequestTag);
			}
		}
		
		/// <summary>
		/// Builds a new GameObject named with LOG_TAG and adds this component to it. That triggers
		/// Awake, which registers the networks.
		/// </summary>
		private static AdManager Create()
		{
			GameObject ad_manager_cont = new GameObject(LOG_TAG);
		    AdManager ad_manager = ad_manager_cont.AddComponent<AdManager>();
		    return ad_manager;
		}

		/// <summary>
		/// As with setResourceRequestTag, the player is kept for this manager's own server requests
		/// and also handed to each registered network.
		/// </summary>
		public void setPlayer(IPlayer player){
			this.player = player;
			foreach (AdNetwork adNetwork in adNetworksDictionary.Values)
			{
				adNetwork.SetPlayer(player);
			}
		}
		
		public void setSalePromoImageURL(string salePromoImageURL)
		{
			this.salePromoImageURL = salePromoImageURL;
		}


		#region Ads Text Info

		public string adUrl { get; private set; }

		public string AdAppID { get; private set; }

		public bool shouldDisplayAds { get; private set; }

		public MoreGamesAction moreGamesAction { get; private set; }

		#endregion

		#region Startup
		/// <summary>
		/// Sets the server-driven properties to their defaults before any reply arrives: ads on and
		/// an empty ad URL. moreGamesAction keeps the enum's first value, OPEN_URL_ACTION.
		/// </summary>
		void Awake()
		{
			adUrl = string.Empty;
			shouldDisplayAds = true;
			
			RegisterAdNetworks();
		}
		
		/// <summary>
		/// Registration order does not decide show order; the priority lists do. Only the MelriRia
		/// network is subscribed for onShowNetworkInterstitial, and its payload is forwarded
		/// unchanged.
		/// </summary>
		private void RegisterAdNetworks()
		{
			RegisterAdNetwork<ChartboostAdNetwork>(AdNetworkId.Chartboost);
			RegisterAdNetwork<MelriRiaAdNetwork>(AdNetworkId.MelriRia);
			RegisterAdNetwork<AppLovinAdNetwork>(AdNetworkId.AppLovin);
			RegisterAdNetwork<UnityAdsAdNetwork>(AdNetworkId.UnityAds);
			RegisterAdNetwork<AdMobAdNetwork>(AdNetworkId.AdMob);

			MelriRiaAdNetwork melriRiaAdNetwork = adNetworksDictionary[AdNetworkId.MelriRia] as MelriRiaAdNetwork;
			melriRiaAdNetwork.onShowNetworkInterstitial += OnShowNetworkInterstitial;
		}

		/// <summary>
		/// Adds T to this manager's GameObject and subscribes to its three interstitial events.
		/// Dictionary.Add throws if the same id is registered twice.
		/// </summary>
		private void RegisterAdNetwork<T>(AdNetworkId adNetworkId) where T : AdNetwork
		{
			AdNetwork adNetwork = gameObject.AddComponent<T>();
			adNetworksDictionary.Add(adNetworkId, adNetwork);

			adNetwork.onInterstitialShow += OnInterstitialShow;
			adNetwork.onInterstitialClosed += OnInterstitialClosed;
			adNetwork.onInterstitialLoadFailed += OnInterstitialLoadFailed;
		}

		void OnShowNetworkInterstitial(Texture2D texture, InterstitialData interstitialData)
		{
			if (onShowNetworkInterstital != null)
			{
				onShowNetworkInterstital(texture, interstitialData);
			}
		}
		
		
		/// <summary>
		/// Forwards to the parameterless public callback, dropping which network and placement
		/// fired it; OnInterstitialClosed does the same.
		/// </summary>
		void OnInterstitialShow(AdNetworkId adNetworkId, string placement)
		{
			if (onInterstitialShow != null)
			{
				onInterstitialShow();
			}
		}	
		
		void OnInterstitialClosed(AdNetworkId adNetworkId, string placement)
		{
			if (onInterstitialClosed != null)
			{
				onInterstitialClosed();
			}
		}	
		
		void OnInterstitialLoadFailed(AdNetworkId adNetworkId, string placement)
		{
		}

		void Start()
		{
		}


		/// <summary>
		/// Asks the server for the placement's network order and rebuilds that placement's list
		/// from the reply's adNetworks names, keeping their order. Enum.Parse is case-sensitive
		/// here, so "admob" is logged and skipped while "AdMob" is kept.
		/// </summary>
		public void getAdNetworksPriority(string placement, Action onCompletion)
		{
			Dictionary<string, string> parameters = new Dictionary<string, string>
			{
				{ "placement", placement }
			};

			ServerRequest serverRequest = Reporter.getStandardServerRequestWithParameters(player, parameters);
			
			serverRequest.sendRequest("getAdNetworksPriority.php", delegate(WWW www) {
					Debug.Log("getAdNetworksPriority:" + www.text);
					JSONObject jsonResult = new JSONObject(www.text, false);
					if(jsonResult && jsonResult.GetField("adNetworks")){
						if (!adNetworksPriorityDictionary.ContainsKey(placement))
						{
							adNetworksPriorityDictionary.Add(placement, new List<AdNetworkId>());
						}

						// The list is cleared before refilling, so an empty list or one of only unknown
						// names leaves this placement with no networks to try.
						adNetworksPriorityDictionary[placement].Clear();
						JSONObject adNetworksJsonObject = jsonResult.GetField("adNetworks");
						foreach(JSONObject network in adNetworksJsonObject.list)
						{
							try
							{
								adNetworksPriorityDictionary[placement].Add((AdNetworkId) Enum.Parse(typeof(AdNetworkId), network.str));
							}
							catch(ArgumentException)
							{
								Debug.LogError(string.Format("Failed converting the '{0}' string to AdNetworkId enum", network.str));
							}
						}
						
						// onCompletion only runs when the reply parses and has the adNetworks field.
						// When it doesn't, ShowInterstitial shows nothing and the list is kept.
						if (onCompletion != null)
						{
							onCompletion();
						}
					}
				});
		}

		/// <summary>
		/// Returns the stored list itself, which is null until a preFetchMoreGames reply has
		/// arrived.
		/// </summary>
		public List<MoreGamesTileData> getMoreGamesTilesList()
		{
			return mMoreGamesTilesList;
		}

		/// <summary>
		/// True only when prefetch stored at least one tile and a background URL. An empty tile
		/// list or a missing background sends showMoreGames straight to the fallback.
		/// </summary>
		private bool hasMoreGamesData()
		{
			if( mMoreGamesTilesList != null && mMoreGamesTilesList.Count>0 )
			{
				if(mMoreGamesBGURL != null)
				{
					return true;
				}
			}
			
			return false;
		}

		/// <summary>
		/// Fallback used when the more-games screen cannot be shown. The isMoreGamesScreenOpening
		/// flag lets only the first call through until showMoreGames clears it. So if the
		/// background and several tiles all fail, the press is reported and the URL or Chartboost
		/// screen opens just once.
		/// </summary>
		public void onCantOpenMoreGamesScreen()
		{
			if( !isMoreGamesScreenOpening )
			{
				isMoreGamesScreenOpening = true;
				reportMoreGamesPress("link",AdAppID);

				switch (instance.moreGamesAction)
				{
					case MoreGamesAction.OPEN_URL_ACTION:
						Tools.openUrl(instance.adUrl);
						break;
					case MoreGamesAction.OPEN_CHARTBOOST_MORE_APPS:
						// When Chartboost has nothing ready, the ad URL is opened instead. In both
						// cases a new cache is requested for the next press.
						if (ChartboostSDK.Chartboost.hasMoreApps(ChartboostSDK.CBLocation.Default))
						{
							ChartboostSDK.Chartboost.showMoreApps(ChartboostSDK.CBLocation.Default);
							Debug.Log("Chartboost show more apps called");
							AnalyticsManager.sharedManager().logEvent("Chartboost show more apps called");
						}
						else
						{
							Tools.openUrl(instance.adUrl);
						}
                        ChartboostSDK.Chartboost.cacheMoreApps(ChartboostSDK.CBLocation.Default);
						break;
					
					default:
	                    Tools.openUrl(instance.adUrl);
						break;
				}
			}
		}
		
		/// <summary>
		/// Loads the background and every tile texture in parallel and calls onMoreGamesLoaded once
		/// all have arrived. The background callback and each tile callback run the same check, so
		/// whichever finishes last makes the call. For example, with three tiles that all land
		/// first, tilesIndex reaches 3 while bgTexture is still null; the background's own callback
		/// then sees 3 == 3 and fires.
		/// </summary>
		public void showMoreGames(Action<Texture2D , List<Texture2D>> onMoreGamesLoaded)
		{
			isMoreGamesScreenOpening = false;
			AnalyticsManager.sharedManager().logEvent("More Games Pressed");
			AnalyticsManager.sharedManager().reportEvent("MORE_GAMES_OPENED", Reporter.makeStandardReport( player));
			if( hasMoreGamesData() )
			{
				LoadingManager.sharedManager().startLoading( 35, "loading...");

				Texture2D bgTexture = null;
				int tilesIndex = 0;
				// Pre-filled with nulls so each tile can be stored in its own slot, whatever order
				// the loads finish in.
				List<Texture2D> tilesTexture = new List<Texture2D>(getMoreGamesTilesList().Count);
				for( int i=0; i < getMoreGamesTilesList().Count;i++)
				{
					tilesTexture.Add(null);
				}


				CachingManager.instance.LoadImageFromCacheOrWeb(mMoreGamesBGURL, this, delegate(Texture2D texture, object sender) 
                {
					bgTexture = texture;
					if(tilesIndex == AdManager.instance.getMoreGamesTilesList().Count)
					{
						if(bgTexture != null)
						{
							LoadingManager.instance.stopLoading ();
							onMoreGamesLoaded(bgTexture, tilesTexture);
						}
					}
				}, delegate(object sender) {
					Debug.LogError("Could Not Download Background for More Games");
					LoadingManager.instance.stopLoading ();
					// Clearing the URL makes hasMoreGamesData false, so later presses go straight
					// to the fallback without retrying this background.
					mMoreGamesBGURL = null;
					onCantOpenMoreGamesScreen();
				});


				int index = 0;
				foreach(MoreGamesTileData tileData in instance.getMoreGamesTilesList())
				{
					// The tile's position is passed as the sender object and cast back in the
					// callback to find its slot in tilesTexture.
					CachingManager.instance.LoadImageFromCacheOrWeb(tileData.ImageURL,index, delegate(Texture2D texture, object sender) 
	                {
						int senderIndex = (int) sender;
						tilesTexture[senderIndex] = texture;
						tilesIndex++;
						if(tilesIndex == AdManager.instance.getMoreGamesTilesList().Count)
						{
							if(bgTexture != null)
							{
								LoadingManager.instance.stopLoading ();
								onMoreGamesLoaded(bgTexture, tilesTexture);
							}
						}
					}, delegate(object sender) {
						Debug.LogError("Could Not Download tile for More Games");
						LoadingManager.instance.stopLoading ();
						onCantOpenMoreGamesScreen();
					}
					);
					index++;
				}
			}
			else
			{
				onCantOpenMoreGamesScreen();
			}
		}

		/// <summary>
		/// Reports a more-games press with its source and target app id. Tile details are added
		/// only when a tile is given, with isWide written as "True" or "False" by bool.ToString.
		/// </summary>
		public void reportMoreGamesPress(string source,string app_id, MoreGamesTileData tileData = null)
		{
			Debug.Log("More Games app_id:"+app_id);

			Dictionary<string,string> param = new Dictionary<string, string>
			{
				{"source",source},
				{"to_app_id",app_id}
			};

			if( tileData != null )
			{
				param.Add("isWide",tileData.isWide.ToString());
				param.Add("tileIndex",tileData.index.ToString());				
			}

			AnalyticsManager.sharedManager().reportEvent("MORE_GAMES", Reporter.makeStandardReportWithParameters(player, param));
		}

		/// <summary>
		/// Fetches the more-games catalogue and warms the image cache for every tile and the
		/// background, passing no callbacks. The tile list and background URL are replaced only
		/// inside the reply handler. The list is replaced even when the reply has no
		/// more_games_data, which leaves it empty. A tile counts as wide only when its isWide
		/// string is exactly "1".
		/// </summary>
		public void preFetchMoreGames(Player player)
		{
			List<MoreGamesTileData> allTiles = new List<MoreGamesTileData>();

			ServerRequest serverRequest = Reporter.getStandardServerRequest(player);
			serverRequest.sendRequest("getmoregames.php", delegate(WWW www) {
				Debug.Log("getmoregames:" + www.text);
				JSONObject jsonResult = new JSONObject(www.text, false);
				if(jsonResult && jsonResult.GetField("more_games_data"))
				{
					JSONObject moreGameData = jsonResult.GetField("more_games_data");
					for(int i = 0; i < moreGameData.Count; i++)
					{					
						JSONObject moreGameObj = moreGameData[i];
						JSONObject gameImageUrl = moreGameObj.GetField("game_image_url");
						JSONObject gameUrl = moreGameObj.GetField("game_url");
						JSONObject isWide = moreGameObj.GetField("isWide");
						JSONObject app_id = moreGameObj.GetField("app_id");
						CachingManager.instance.LoadImageFromCacheOrWeb(gameImageUrl.str, null, null, null);
						MoreGamesTileData tileData = new MoreGamesTileData();
						tileData.GameURL = gameUrl.str;
						tileData.ImageURL = gameImageUrl.str;
						tileData.app_id = app_id.str;
						if( isWide.str.Equals("1"))
						{

							tileData.isWide = true;
						}
						
						allTiles.Add(tileData);
					}
				}

				JSONObject moreGamesBackground = jsonResult.GetField("more_games_background");
				if( moreGamesBackground != null )
				{
					if(moreGamesBackground[0] != null)
					{

						string bgURL = moreGamesBackground[0].str;
						if(bgURL != null)
						{
							CachingManager.instance.LoadImageFromCacheOrWeb(bgURL, this, null, null);
						}
					}
				}
				this.mMoreGamesTilesList = allTiles;
				// Only the first entry of more_games_background is used; when the field is absent
				// the URL becomes null.
				this.mMoreGamesBGURL = (moreGamesBackground != null && moreGamesBackground[0] != null) ? moreGamesBackground[0].str : null;

				});
		}

		
		#endregion

		#region Sliding Ad

		/// <summary>
		/// Always calls onCompletion, passing an AdData with its default values when the reply has
		/// no ads. Only the first ad is read. Its duration replaces the default only when it parses
		/// as a positive integer: "15" gives 15, while "0", "abc" or "-5" leave Duration_Sec
		/// unchanged.
		/// </summary>
		public void fetchSlidingAd(IPlayer player, Action<AdData> onCompletion)
		{
			AdData adData = new AdData();

			ServerRequest serverRequest = Reporter.getStandardServerRequest(player);
			serverRequest.sendRequest("getSlidingAd.php", delegate(WWW www) {
				Debug.Log("getSlidingAd:" + www.text);
				JSONObject jsonResult = new JSONObject(www.text, false);
				if(jsonResult != null)
				{
					JSONObject ads = jsonResult.GetField("ads");
					if(ads && ads.Count > 0)
					{
						JSONObject ad = ads[0];
						JSONObject adImageUrl = ad.GetField("ad_image_url");
						JSONObject adAdUrl = ad.GetField("ad_url");
						JSONObject duration = ad.GetField("ad_duration");

						adData.ImageURL = adImageUrl.str;
						adData.AdURL = adAdUrl.str;
						int value;
						int.TryParse(duration.str, out value);
						if(value > 0)
						{
							adData.Duration_Sec = value;
						}
					}
				}
	
				if (onCompletion != null)
				{
					onCompletion(adData);
				}	
			});
		}

		#endregion

		#region Ads URL
		/// <summary>
		/// Stores the ad URL, the more-games action and the app id from the reply, each only when
		/// its field is present. An action string other than OPEN_URL_ACTION_STRING or
		/// OPEN_CHARTBOOST_MORE_APPS_STRING leaves moreGamesAction as it was.
		/// </summary>
		public void LoadAdUrl(IPlayer player)
		{
			ServerRequest serverRequest = Reporter.getStandardServerRequest(player);
			serverRequest.sendRequest("getAdUrl.php", delegate(WWW www) {
					Debug.Log("getAdUrl:" + www.text);
					JSONObject jsonResult = new JSONObject(www.text, false);
					if(jsonResult){
					
					JSONObject adUrlJSONField = jsonResult.GetField("adUrl");
					if(adUrlJSONField)
					{
						adUrl = adUrlJSONField.str;
					}

					JSONObject actionJSONField = jsonResult.GetField("action");
					if (actionJSONField)
					{
						if (actionJSONField.str.Equals(OPEN_URL_ACTION_STRING))
						{
							moreGamesAction = MoreGamesAction.OPEN_URL_ACTION;	
						}
						else if (actionJSONField.str.Equals(OPEN_CHARTBOOST_MORE_APPS_STRING))
						{
							moreGamesAction = MoreGamesAction.OPEN_CHARTBOOST_MORE_APPS;
						}
					}

						JSONObject app_idField = jsonResult.GetField("app_id");
						if(app_idField)
						{
							AdAppID = app_idField.str;
						}
					}
				});

		}
		
		/// <summary>
		/// Updates shouldDisplayAds from the reply's boolean field. If the field is missing, the
		/// previous value stays, which is true as set in Awake.
		/// </summary>
		public void LoadShouldDisplayAds(IPlayer player)
		{
			ServerRequest serverRequest = Reporter.getStandardServerRequest(player);
			serverRequest.sendRequest("getShouldDisplayAds.php", delegate(WWW www) {
					Debug.Log("getShouldDisplayAds:" + www.text);
					JSONObject jsonResult = new JSONObject(www.text, false);
					if(jsonResult){
					JSONObject shouldDisplayAdsJSONField = jsonResult.GetField("shouldDisplayAds");
					if(shouldDisplayAdsJSONField)
					{
						shouldDisplayAds = shouldDisplayAdsJSONField.b;	
					}
				}
				});
		}
		#endregion

		/// <summary>
		/// Returns at once while shouldDisplayAds is false. With refreshPriorityList the show waits
		/// for the server's reply; without it the stored list is used straight away.
		/// </summary>
		public void ShowInterstitial(string placement, bool refreshPriorityList = true)
		{	
			if (! shouldDisplayAds)
			{
				return;
			}
			
			// Should we update network priority list from server
			if (refreshPriorityList)
			{
				getAdNetworksPriority(placement, delegate
				{
					// A copy of the dictionary is passed so that a later server refresh cannot
					// change it while the coroutine is walking it; the coroutine walks a copy of
					// the placement's list too.
					StartCoroutine(ShowInterstitialCoroutine(placement, new Dictionary<string, List<AdNetworkId>>(adNetworksPriorityDictionary)));
				});
			}
			else
			{
				StartCoroutine(ShowInterstitialCoroutine(placement, new Dictionary<string, List<AdNetworkId>>(adNetworksPriorityDictionary)));
			}
		}

		/// <summary>
		/// Asks each network in the placement's list, one after another, to show an interstitial.
		/// The placement must be a key in both the passed dictionary and
		/// VideoAdPlacements.livingTimePerNetwork, or the lookup throws.
		/// </summary>
		private IEnumerator ShowInterstitialCoroutine(string placement, Dictionary<string, List<AdNetworkId>> adNeworksPriortyByPlacement)
		{
			float interval = 0f;

			foreach (AdNetworkId adNetworkId in new List<AdNetworkId>(adNeworksPriortyByPlacement[placement]))
			{
				AdNetwork adNetwork = adNetworksDictionary[adNetworkId];
				adNetwork.ShowInterstitial(placement);

				// Each network gets the placement's living time, in 0.5 s steps, before the next
				// one is asked.
				interval = 0f;
				// The wait grows in 0.5 s steps until it reaches the living time, so a living time
				// of 1.2 waits 1.5 s: 0, 0.5 and 1.0 are below 1.2, and 1.5 is not.
				while (interval < VideoAdPlacements.livingTimePerNetwork[placement])
				{
					yield return new WaitForSeconds(0.5f);
					interval += 0.5f;
				}
			}
		}

		#region Sale Promo
		/// <summary>
		/// Shows the promo at most about once a day. Days counts whole days, so 23 h 59 min since
		/// the last promo gives 0 and nothing happens. lastPromoTime starts at DateTime.MinValue,
		/// so the first call passes. An already open SalePromoScreen also blocks a new load.
		/// </summary>
		public void openSalePromo()
		{
			if (DateTime.Now.Subtract(lastPromoTime).Days >= 1)
			{
				SalePromoScreen salePromoScreen = (SalePromoScreen) FindObjectOfType(typeof(SalePromoScreen));
				if (salePromoScreen)
				{
					Debug.Log("Trying to open sale promo: sale promo already open");
				}
				else
				{
					LoadPromoImageFromURL(salePromoImageURL);
				}
			}
		}

		/// <summary>
		/// lastPromoTime is set whenever the image loads, even when nothing is shown because no
		/// handler is attached or Time.timeScale is 0. A failed load leaves it unchanged, so the
		/// next call tries again.
		/// </summary>
		private void LoadPromoImageFromURL(string imageUrl)
		{
			Debug.Log("Start loading image: " + imageUrl);
			CachingManager.instance.LoadImageFromCacheOrWeb(imageUrl, this, delegate(Texture2D texture, object sender) {
					if (onSalePromoDisplay != null)
					{
						if (0f < Time.timeScale)
						{
							onSalePromoDisplay(texture);
						}
					}
					lastPromoTime = DateTime.Now;
				}, delegate(object sender) {
					Debug.LogError("Could not load Promo Image, Not Displaying");
				});
		}

		#endregion

		public void PauseShowingSlidingOffers()
		{
			// The cast depends on the MelriRia id mapping to MelriRiaAdNetwork, as registered in
			// RegisterAdNetworks.
			MelriRiaAdNetwork melriRiaAdNetwork = adNetworksDictionary[AdNetworkId.MelriRia] as MelriRiaAdNetwork;
			melriRiaAdNetwork.PauseShowingSlidingOffers();
		}

		public void ContinueShowingSlidingOffers()
		{
			MelriRiaAdNetwork melriRiaAdNetwork = adNetworksDictionary[AdNetworkId.MelriRia] as MelriRiaAdNetwork;
			melriRiaAdNetwork.ContinueShowingSlidingOffers();
		}

		void OnDisable()
		{
		}

	}
}
