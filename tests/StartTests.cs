/*
 * Boots the game into its lobby stage against the test server, checking the startup requests, the
 * special gift, session events and stage replacement. LifecycleTests then covers pause, resume and
 * the Android back key. Requests counts the hits on one endpoint, and TriggerOf reads the stage's
 * private open trigger by reflection. StartGame waits until the first ad network and gift requests
 * are in and the lobby shows its balance.
 */
using System;
using System.Linq;
using System.Reflection;
using MelriRia;
using UnityEngine;
using Xunit;

/// <summary>
/// The game booted into the Turbo lobby, as the example boots it.
/// </summary>
public class StartTests : GameTest {
	private readonly LobbyStage stage;
	private readonly TurboSlotsLobbyGUI lobby;

	public StartTests() {
		StartServer();
		Scenes.RegisterPrefabs();
		stage = Scenes.Boot();
		lobby = stage.GetComponent<TurboSlotsLobbyGUI>();
	}

	private int Requests(string endpoint) {
		return server.Received.Count(request => request.path == "/" + endpoint);
	}

	private static StageOpenTriggerType TriggerOf(AbstractStage stage) {
		return (StageOpenTriggerType)typeof(AbstractStage).GetField("openTriggerType", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(stage);
	}

	private void StartGame() {
		RunUntil(() => Requests("getAdNetworksPriority.php") == 1 && Requests("specialgift.php") == 1 && lobby.balanceText.text == "35,000");
	}

	[Fact]
	public void GameStartsWithThePlayerInTheSceneStageAndItsServices() {
		int gifts = 0;
		EngineHost.Frame();
		// The gift handler is attached after one frame and still sees exactly one gift. A fresh
		// Player then reads back the gift's extra level.
		AppEnvironment.instance.onSpecialGift += (coins, levels) => gifts++;
		StartGame();

		Assert.Equal("Lobby", AppEnvironment.instance.getStageName());
		Assert.Equal(StageOpenTriggerType.OnApplicationLaunch, TriggerOf(stage));
		Assert.Equal(1, gifts);
		Assert.Equal(GameData.INITIAL_LEVEL + 1, new Player().getLevel());
		RunUntil(() => Requests("getcoinstore.php") == 1 && Requests("getAdUrl.php") == 1 && Requests("getShouldDisplayAds.php") == 1);
		// The ad network request made at start carries the Application UnPause placement.
		Assert.Equal("Application UnPause", LastForm("getAdNetworksPriority.php")["placement"]);
		Assert.Equal(5, UniRate.Instance.eventsUntilPrompt);
		Assert.Equal(GameConfig.data.FB_APP_ID, FB.AppId);
		RunUntil(() => server.Received.Any(request => request.path == "/reportevent.php" && request.form["event_tag"] == "SESSION_START"));
		Assert.Equal("Lobby", LastForm("reportevent.php")["stage_name"]);
		Assert.NotNull(GameObject.Find("collectComponent"));
	}

	[Fact]
	public void ReplacingTheStageSwapsItAndUnloadsTheOldOnesResources() {
		StartGame();
		// Clicking the Vikings lobby item downloads that stage, and the replacement waits until it
		// is available.
		GameObject.Find("Vikings").GetComponent<tk2dUIItem>().SimulateClick();
		RunUntil(() => ResourceManager.sharedManager.isStageAvailable("Vikings"));

		AppEnvironment.instance.ReplaceStage("Vikings", StageOpenTriggerType.OpenedFromAnotherStage);
		EngineHost.Frame();
		Assert.Equal("Vikings", AppEnvironment.instance.getStageName());
		// The old stage's object has been destroyed, so Unity's == reports it as null.
		Assert.True(stage == null);
		LobbyStage vikings = (LobbyStage)UnityEngine.Object.FindObjectOfType(typeof(LobbyStage));
		Assert.Equal(StageOpenTriggerType.OpenedFromAnotherStage, TriggerOf(vikings));

		bool replaced = false;
		// By the time the callback has run, the Vikings resources must be unloaded and its stage
		// destroyed.
		AppEnvironment.instance.ReplaceStageAsync("Dwarf", StageOpenTriggerType.OpenedFromAnotherStage, () => replaced = true);
		RunUntil(() => replaced);
		Assert.Equal("Dwarf", AppEnvironment.instance.getStageName());
		Assert.False(ResourceManager.sharedManager.isStageAvailable("Vikings"));
		Assert.True(vikings == null);
	}
}

public class LifecycleTests : GameTest {
	public LifecycleTests() {
		StartServer();
		// The answer holds no gift. The constructor waits until the three start requests are in.
		server.SetAnswer("specialgift.php", "{\"isgift\": false}");
		Scenes.RegisterPrefabs();
		Scenes.Boot();
		RunUntil(() => Received("specialgift.php") && Received("getcoinstore.php") && Received("getAdNetworksPriority.php"));
	}

	private int Requests(string endpoint) {
		return server.Received.Count(request => request.path == "/" + endpoint);
	}

	[Fact]
	public void PauseEndsTheSessionAndResumeAfterFiveMinutesReloadsSaleAndInterstitial() {
		Assert.True(AppEnvironment.instance.canCollect());
		// Pausing closes the analytics session and schedules a single notification 3 hours out.
		EngineHost.ApplicationPause(true);
		Assert.False(FlurryAgent.SessionOpen);
		Assert.Single(ELANManager.Scheduled);
		Assert.Equal(3 * 3600, ELANManager.Scheduled[0].delay);

		EngineHost.ApplicationPause(false);
		// A resume right away checks the gift again, but reloads neither the coin store nor the ad
		// network priority.
		RunUntil(() => Requests("specialgift.php") == 2);
		Assert.True(FlurryAgent.SessionOpen);
		Assert.Equal((1, 1), (Requests("getcoinstore.php"), Requests("getAdNetworksPriority.php")));

		EngineHost.ApplicationPause(true);
		// The private quit time is moved 5 minutes back by reflection, so this resume is long
		// enough to reload all three.
		typeof(AppEnvironment).GetField("lastApplicationQuitTime", BindingFlags.NonPublic | BindingFlags.Instance)
			.SetValue(AppEnvironment.instance, DateTime.Now.AddMinutes(-5));
		EngineHost.ApplicationPause(false);
		RunUntil(() => Requests("specialgift.php") == 3 && Requests("getcoinstore.php") == 2 && Requests("getAdNetworksPriority.php") == 2);
	}

	[Fact]
	public void BackKeyOnAndroidAsksToExitAndNoResumes() {
		EngineHost.Platform = RuntimePlatform.Android;
		// Escape on Android opens the exit dialog, stops time, and requests an ad with a back
		// placement naming score 0.
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Frame();
		Dialog exit = (Dialog)UnityEngine.Object.FindObjectOfType(typeof(Dialog));
		Assert.Equal(("Are you sure you want to exit?", "Yes", "No"), (exit.messageText.text, exit.button1Text.text, exit.button2Text.text));
		Assert.Equal(0f, Time.timeScale);
		RunUntil(() => LastForm("getAdNetworksPriority.php")["placement"] == "pressed back with score '0'");

		EngineHost.Frame();
		// Answering No closes the dialog and restores time without quitting.
		exit.button2.SimulateClick();
		EngineHost.Frame();
		Assert.Equal(1f, Time.timeScale);
		Assert.False(EngineHost.QuitCalled);
		Assert.True(exit == null);
	}
}
