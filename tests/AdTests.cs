/*
 * Tests the ad manager against the test server: each test starts the server, sets up the resource
 * manager and a LoadingScreen prefab, and gives a new Player to the AdManager singleton. Tests
 * advance the game frame by frame through EngineHost. They check results through the form fields
 * the server received, mostly the event tags sent to the reporting endpoint, and through the URLs
 * the game opened.
 */
using System.Collections.Generic;
using System.Linq;
using MelriRia;
using UnityEngine;
using Xunit;

public class AdTests : GameTest {
	private readonly Player player;
	private readonly AdManager ads;

	public AdTests() {
		StartServer();
		Scenes.ResourceManager();
		EngineHost.Prefab("LoadingScreen", root => root.AddComponent<LoadingScreen>());
		player = new Player();
		ads = AdManager.instance;
		ads.setPlayer(player);
	}

	/// <summary>
	/// Collects, in arrival order, the given form field from every reportevent.php request whose
	/// event_tag matches; a request that lacks the field makes the dictionary indexer throw
	/// KeyNotFoundException.
	/// </summary>
	private List<string> Reports(string eventTag, string field) {
		return server.Received.Where(request => request.path == "/reportevent.php" && request.form["event_tag"] == eventTag)
			.Select(request => request.form[field]).ToList();
	}

	[Fact]
	public void AdSettingsComeFromTheServerAndAdsOffShowNothing() {
		server.SetAnswer("getShouldDisplayAds.php", "{\"shouldDisplayAds\": false}");
		ads.LoadAdUrl(player);
		ads.LoadShouldDisplayAds(player);
		// Both loads finish in the background, so frames run until the ad flag reads false and the
		// ad URL is no longer empty.
		RunUntil(() => !ads.shouldDisplayAds && ads.adUrl != string.Empty);
		Assert.Equal("http://game-server.example/moregames.html", ads.adUrl);
		Assert.Equal(AdManager.MoreGamesAction.OPEN_URL_ACTION, ads.moreGamesAction);
		Assert.Equal("slots_moregames", ads.AdAppID);

		ads.ShowInterstitial("Level Up", true);
		EngineHost.Run(10);
		// With ads off, showing an interstitial must not even ask the server for the network
		// order.
		Assert.False(Received("getAdNetworksPriority.php"));
	}

	[Fact]
	public void InterstitialAsksTheNetworksInTheServersOrderAndOwnAdShowsItsImage() {
		// Four names come back; the test expects the first two to be called in this order, then
		// the game's own MelriRia network to show its ad, and no call for Nowhere.
		server.SetAnswer("getAdNetworksPriority.php", "{\"adNetworks\": [\"AppLovin\", \"UnityAds\", \"MelriRia\", \"Nowhere\"]}");
		Texture2D shown = null;
		InterstitialData shownAd = null;
		ads.onShowNetworkInterstital += (texture, ad) => (shown, shownAd) = (texture, ad);
		int showCount = 0;
		ads.onInterstitialShow += () => showCount++;

		ads.ShowInterstitial("Level Up", true);
		// The server answers while the game's clock stands still; each network has 3 s.
		System.Func<bool> answered = () => Object.FindObjectOfType(typeof(ServerRequest)) == null;
		EngineHost.RunUntil(answered, 10f, 0f);
		EngineHost.Run(150);
		EngineHost.RunUntil(answered, 10f, 0f);
		// At this point exactly the first two networks have been called, in the server's order;
		// the game's own network is only expected later.
		Assert.Equal(new[] { "APPLOVIN", "UNITYADS" }, Reports("INTERSTITIAL_CALLED", "source"));
		RunUntil(() => shown != null);

		// The placement passed to ShowInterstitial is sent along with the priority request.
		Assert.Equal("Level Up", LastForm("getAdNetworksPriority.php")["placement"]);
		Assert.Equal(new[] { "APPLOVIN", "UNITYADS", "MELRIRIA" }, Reports("INTERSTITIAL_CALLED", "source"));
		// A width of 64 shows that real PNG bytes arrived, because non-PNG data leaves a texture
		// at 8x8.
		Assert.Equal(64, shown.width);
		Assert.Equal(("Level Up", "othergame1"), (shownAd.placement, shownAd.to_app_id));
		Assert.Equal(1, showCount);

		string failed = null;
		ads.GetComponent<MelriRiaAdNetwork>().onInterstitialLoadFailed += (network, placement) => failed = placement;
		// The next ad request gets an error, so the game's own network must report a load failure
		// that names the new placement.
		server.SetAnswer("getinterstitial.php", "{\"error\": \"no ads\"}");
		ads.ShowInterstitial("NoMoreCoins", false);
		RunUntil(() => failed != null);
		Assert.Equal("NoMoreCoins", failed);
	}

	[Fact]
	public void MoreGamesLoadTheBackgroundAndTilesOrFallBackToTheAdUrl() {
		ads.LoadAdUrl(player);
		RunUntil(() => ads.adUrl != string.Empty);
		ads.showMoreGames((background, tiles) => { });
		// Before any tiles are prefetched, asking for more games falls back to opening the ad URL.
		Assert.Equal(new[] { "http://game-server.example/moregames.html" }, EngineHost.OpenedUrls);

		ads.preFetchMoreGames(player);
		RunUntil(() => ads.getMoreGamesTilesList() != null);
		Assert.True(ads.getMoreGamesTilesList()[0].isWide);
		Texture2D loadedBackground = null;
		List<Texture2D> loadedTiles = null;
		ads.showMoreGames((background, tiles) => (loadedBackground, loadedTiles) = (background, tiles));
		RunUntil(() => loadedBackground != null);
		// After the prefetch, the callback gets the background and three non-null tiles, and no
		// loading screen is left behind.
		Assert.Equal(3, loadedTiles.Count(tile => tile != null));
		Assert.True(Object.FindObjectOfType(typeof(LoadingScreen)) == null);
		RunUntil(() => Reports("MORE_GAMES_OPENED", "event_tag").Count == 2);
	}

	[Fact]
	public void SlidingOfferSlidesInAndItsPressOpensTheAd() {
		// The test never creates the slider itself: after 120 frames of one second each, the game
		// is expected to spawn it from this prefab.
		EngineHost.Prefab("IconSlider", root => {
			root.AddComponent<AdSlider>();
			root.AddComponent<SpriteRenderer>();
			root.AddComponent<tk2dUIItem>();
		});
		EngineHost.Run(120, 1f);
		RunUntil(() => Object.FindObjectOfType(typeof(AdSlider)) != null);
		AdSlider slider = (AdSlider)Object.FindObjectOfType(typeof(AdSlider));
		RunUntil(() => Reports("SLIDING_OFFER_SHOWN", "duration_sec").Count == 1);

		slider.GetComponent<tk2dUIItem>().SimulateClick();
		Assert.Equal("http://game-server.example/apps/othergame4.html", EngineHost.OpenedUrls.Single());
		RunUntil(() => Reports("SLIDING_OFFER_CLICKED", "event_tag").Count == 1);
		// The offer is reported as shown for 8 seconds.
		Assert.Equal(new[] { "8" }, Reports("SLIDING_OFFER_SHOWN", "duration_sec"));
		Assert.Single(Reports("SLIDING_OFFER_CALLED", "event_tag"));
		// Twelve more seconds pass and the slider must be gone; Unity's overloaded == makes a
		// destroyed object compare equal to null.
		EngineHost.Run(12, 1f);
		Assert.True(slider == null);
	}

	[Fact]
	public void SalePromoIsShownAtMostOnceADay() {
		int promos = 0;
		ads.onSalePromoDisplay += texture => promos++;
		ads.setSalePromoImageURL("http://game-server.example/images/sale_promo.png");
		ads.openSalePromo();
		RunUntil(() => promos == 1);
		// A second open on the same day shows nothing: the count stays at 1 after ten more frames.
		ads.openSalePromo();
		EngineHost.Run(10);
		Assert.Equal(1, promos);
	}
}
