/*
 * Exercises the Turbo slots lobby against the test server. Each test boots the lobby, advances
 * frames through EngineHost, and then checks what the GUI shows or does. The constructor prepares
 * the server answers and prefabs before anything boots, and Boot must run before the lobby field
 * is read. Input comes from simulated clicks, and RunUntil waits on conditions. Timing assertions
 * therefore depend on frame counts rather than on wall-clock time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MelriRia;
using UnityEngine;
using Xunit;

public class TurboLobbyTests : GameTest {
	/// <summary>
	/// Set by Boot. After the lobby stage is replaced it compares equal to null.
	/// </summary>
	private TurboSlotsLobbyGUI lobby;

	public TurboLobbyTests() {
		StartServer();
		// Answers the special gift request with no gift before any test boots the lobby.
		server.SetAnswer("specialgift.php", "{\"isgift\": false}");
		Scenes.RegisterPrefabs();
	}

	private void Boot() {
		lobby = Scenes.Boot().GetComponent<TurboSlotsLobbyGUI>();
		// Two frames let the booted lobby run its start-up before the tests read its fields.
		EngineHost.Run(2);
	}

	private tk2dUIItem Machine(string name) {
		return GameObject.Find(name).GetComponent<tk2dUIItem>();
	}

	[Fact]
	public void BalanceCountsUpAndLevelAndProgressShow() {
		new Player().addScore(500);
		Boot();
		List<string> shown = new List<string>();
		// One balance sample is taken per frame. Most samples must differ from the final 10,000,
		// and sample 10 must be lower than sample 20, so the figure has to climb over time rather
		// than jump.
		for (int i = 0; i < 35; i++) {
			shown.Add(lobby.balanceText.text);
			EngineHost.Frame();
		}
		Assert.Equal("10,000", lobby.balanceText.text);
		Assert.True(shown.Count(text => text != "10,000") > 20);
		Assert.True(long.Parse(shown[10].Replace(",", "")) < long.Parse(shown[20].Replace(",", "")));
		// 500 points against a 1,000-point level gives the label 500/1,000 and the bar 0.5.
		Assert.Equal(("1", "500/1,000"), (lobby.levelLabel.text, lobby.levelProgressLabel.text));
		Assert.Equal(0.5f, lobby.levelProgress.Value);
	}

	[Fact]
	public void CollectButtonShowsTheTimeLeftUntilItCanCollect() {
		// The collect date is one hour ahead. After 30 frames the countdown reads just under an
		// hour, so only its 00:59: prefix is checked.
		new Player().setNextCollectDate(DateTime.Now.AddHours(1));
		Boot();
		EngineHost.Run(30);
		Assert.StartsWith("00:59:", lobby.collectButton.textMesh.text);
		Assert.False(lobby.collectButton.button.enabled);
		Assert.False(lobby.collectButton.collectSprite.activeSelf);
	}

	[Fact]
	public void CollectGivesTheLevelsBonusOnceWithFlyingCoinsAndSchedulesTheReminder() {
		Boot();
		EngineHost.Run(30);
		// With no next collect date set, collecting is available from the start.
		Assert.True(lobby.collectButton.collectSprite.activeSelf);
		lobby.collectButton.button.SimulateClick();
		EngineHost.Frame();
		Assert.NotNull(GameObject.Find("Coin"));
		// This second click comes while the coins are still flying and must not pay again. The
		// balance ends at 10,600, which is one bonus of 600 over the starting 10,000.
		lobby.collectButton.button.SimulateClick();
		EngineHost.Run(90);

		Assert.Equal("10,600", lobby.balanceText.text);
		// The lower bound of 2.9 hours leaves room for time passing while the frames run.
		Assert.InRange((new Player().getNextCollectDate() - DateTime.Now).TotalHours, 2.9, 3);
		Assert.Single(ELANManager.Scheduled);
		Assert.False(lobby.collectButton.button.enabled);
		EngineHost.Run(30);
		// The flying coins are removed once their animation has played out.
		Assert.Null(GameObject.Find("Coin"));
	}

	[Fact]
	public void LockedMachineShowsItsLevelAndWorksAgainAfterThePopup() {
		Boot();
		Machine("Pharaoh").SimulateClick();
		TurboSlotsLobbyMachineLockedPopup popup = (TurboSlotsLobbyMachineLockedPopup)UnityEngine.Object.FindObjectOfType(typeof(TurboSlotsLobbyMachineLockedPopup));
		Assert.Equal("LEVEL 10", popup._textMesh.text);
		Assert.False(Machine("Pharaoh").enabled);
		EngineHost.Run(50);
		Assert.Equal(new[] { "PopOutTrigger", "PopInTrigger" }, popup.GetComponent<Animator>().triggers);
		EngineHost.SendAnimationEvent(popup.gameObject, "PopInAnimationCompletedEvent");
		EngineHost.Frame();
		// Unity's overloaded == reports a destroyed object as null even though the reference is
		// still set, so Assert.Null would fail here.
		Assert.True(popup == null);
		Assert.True(Machine("Pharaoh").enabled);
	}

	[Fact]
	public void MachineToDownloadShowsItsProgressAndIsPlayableOnceDownloaded() {
		Boot();
		// The machine's first child is its download overlay.
		GameObject download = GameObject.Find("Vikings").transform.GetChild(0).gameObject;
		Machine("Vikings").SimulateClick();
		Assert.True(download.activeSelf);
		Assert.False(Machine("Vikings").enabled);
		RunUntil(() => !download.activeSelf);
		Assert.True(Machine("Vikings").enabled);
		Assert.True(ResourceManager.sharedManager.isStageAvailable("Vikings"));
		// A clip height of 1 means the progress sprite is shown in full.
		Assert.Equal(1f, download.GetComponentsInChildren<tk2dClippedSprite>(true)[0].ClipRect.height);
	}

	[Fact]
	public void FailedDownloadShowsThePopupUntilPressedAndCanBeRetried() {
		// The update answer points at a bundle that does not exist, so the download fails.
		server.SetAnswer("getupdates.php", "{\"url\": \"http://game-server.example/missing.php\"}");
		Boot();
		Machine("Vikings").SimulateClick();
		RunUntil(() => UnityEngine.Object.FindObjectOfType(typeof(LobbyDownloadFailedPopup)) != null);
		LobbyDownloadFailedPopup popup = (LobbyDownloadFailedPopup)UnityEngine.Object.FindObjectOfType(typeof(LobbyDownloadFailedPopup));
		Assert.False(Machine("Vikings").enabled);
		popup.closeButton.SimulateClick();
		EngineHost.Frame();
		Assert.True(popup == null);
		Assert.True(Machine("Vikings").enabled);

		server.SetAnswer("getupdates.php", "{\"url\": \"http://game-server.example/bundles/{stage}.unity3d\"}");
		Machine("Vikings").SimulateClick();
		RunUntil(() => ResourceManager.sharedManager.isStageAvailable("Vikings"));
		// Each click asks for updates again, which is why there are two requests in total.
		Assert.Equal(2, server.Received.Count(request => request.path == "/getupdates.php"));
	}

	[Fact]
	public void AvailableMachineIsLoadedBehindTheClosedDoorsAndTheScrollIsKept() {
		Boot();
		lobby.scrollableArea.Value = 0.5f;
		Machine("Dwarf").SimulateClick();
		TurboSlotsStageLoader loader = (TurboSlotsStageLoader)UnityEngine.Object.FindObjectOfType(typeof(TurboSlotsStageLoader));
		// The right door starts 10 units open. Sixteen frames later both doors are closed.
		Assert.Equal(new Vector3(10, 0, 0), loader.RightDoor.transform.localPosition);
		EngineHost.Run(16);
		Assert.Equal(new Vector3(0, 0, 0), loader.RightDoor.transform.localPosition);
		Assert.Equal(new Vector3(0, 0, -1), loader.LeftDoor.transform.localPosition);

		// The stage switch happens behind the closed doors, and the old lobby object is destroyed.
		RunUntil(() => AppEnvironment.instance.getStageName() == "Dwarf");
		Assert.True(lobby == null);
		LobbyStage dwarf = (LobbyStage)UnityEngine.Object.FindObjectOfType(typeof(LobbyStage));
		// openTriggerType is a non-public field of AbstractStage, so it is read through
		// reflection.
		Assert.Equal(StageOpenTriggerType.OpenedFromAnotherStage,
			typeof(AbstractStage).GetField("openTriggerType", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dwarf));
		Assert.Equal(0.5f, dwarf.GetComponent<TurboSlotsLobbyGUI>().scrollableArea.Value);
		// The loader removes itself once the new stage is showing.
		RunUntil(() => loader == null);
	}
}
