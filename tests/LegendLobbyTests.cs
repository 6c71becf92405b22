/*
 * Tests the Legend lobby against a local test server. The constructor starts the server, answers
 * the gift request, registers the shared prefabs, and builds the lobby and Dwarf stage prefabs
 * with the same layout. Boot loads the lobby and runs two frames, and each test then drives it
 * with clicks, frames and forced animator states. The tests cover level markers and scroll focus,
 * the locked-machine popup, stage downloads that succeed or fail, launching a machine and coming
 * back, the collect panel, and the airship.
 */
using System.Collections.Generic;
using System.Linq;
using GamePath;
using MelriRia;
using MelriRia.GUI;
using UnityEngine;
using Xunit;

public class LegendLobbyTests : GameTest {
	/// <summary>
	/// This is null until Boot runs.
	/// </summary>
	private LegendSlotsLobbyGUI lobby;

	public LegendLobbyTests() {
		StartServer();
		// The lobby's gift request gets an answer with isgift set to false.
		server.SetAnswer("specialgift.php", "{\"isgift\": false}");
		Scenes.RegisterPrefabs();
		LegendStagePrefab("Lobby/stage", "Lobby");
		// The Dwarf stage reuses the lobby layout, so loading Dwarf and coming back both build a
		// LegendSlotsLobbyGUI.
		LegendStagePrefab("Dwarf/stage", "Dwarf");
	}

	// The Legend lobby stage: a panel per machine (Pharaoh locked by level, Dwarf built in, Vikings
	// to download), each with its button, gate, download bar and level marker; collect panel, airship.
	private static GameObject LegendStagePrefab(string path, string stageName) {
		return EngineHost.Prefab(path, root => {
			LegendSlotsLobbyGUI gui = root.AddComponent<LegendSlotsLobbyGUI>();
			gui.openStoreButton = Scenes.Child(root, "store").AddComponent<tk2dUIItem>();
			gui.settingsButton = Scenes.Child(root, "settings").AddComponent<tk2dUIItem>();
			gui.moreGamesButton = Scenes.Child(root, "moreGames").AddComponent<tk2dUIItem>();
			gui.balanceText = Scenes.Child(root, "balance").AddComponent<tk2dTextMesh>();
			gui.levelLabel = Scenes.Child(root, "level").AddComponent<tk2dTextMesh>();
			gui.levelProgress = Scenes.Child(root, "levelProgress").AddComponent<tk2dUIProgressBar>();
			gui.levelProgressLabel = Scenes.Child(root, "levelProgressLabel").AddComponent<tk2dTextMesh>();
			gui.scrollableArea = Scenes.Child(root, "scroll").AddComponent<tk2dUIScrollableArea>();
			GameObject collect = Scenes.Child(root, "collectPanel");
			collect.AddComponent<SpriteRenderer>();
			gui.collectButton = collect.AddComponent<tk2dUIItem>();
			gui.collectPanel = collect.AddComponent<LegendSlotsLobbyCollectPanel>();
			gui.collectPanel._collectText = Scenes.Child(collect, "text").AddComponent<tk2dTextMesh>();
			gui.collectPanel._collectText.text = "COLLECT";
			gui.collectPanel._collectTimeText = Scenes.Child(collect, "time").AddComponent<tk2dTextMesh>();
			// Popups are registered under each stage's own path, so the two stage prefabs don't
			// share them.
			gui._machineLockedPopupPrefab = EngineHost.Prefab(path + "/MachineLockedPopup", popup => {
				popup.AddComponent<Animator>();
				popup.AddComponent<LegendSlotsLobbyMachineLockedPopup>()._textMesh = popup.AddComponent<tk2dTextMesh>();
			});
			gui._downloadFailedPopupPrefab = EngineHost.Prefab(path + "/DownloadFailedPopup",
				popup => popup.AddComponent<LobbyDownloadFailedPopup>().closeButton = popup.AddComponent<tk2dUIItem>());
			GameObject tick = EngineHost.Prefab(path + "/tick", t => t.AddComponent<tk2dSprite>());
			// Each machine gets a scroll focus value, and the scroll test expects Vikings' 0.5
			// once it is the last machine reached.
			gui.machinePanels = new[] { ("Pharaoh", 0.9f), ("Dwarf", 0.1f), ("Vikings", 0.5f) }
				.Select(machine => Panel(root, machine.Item1, machine.Item2, tick)).ToArray();
			GameObject airship = Scenes.Child(root, "airship");
			airship.AddComponent<SpriteRenderer>();
			airship.AddComponent<tk2dSprite>();
			LegendSlotsLobbyMoreGamesAirship ship = airship.AddComponent<LegendSlotsLobbyMoreGamesAirship>();
			ship._leftParticlesGroup = Scenes.Child(airship, "left");
			ship._rightParticlesGroup = Scenes.Child(airship, "right");
			// Tests wait for AppEnvironment to report this name as the current stage.
			root.AddComponent<LobbyStage>().stageName = stageName;
		});
	}

	private static LegendSlotsLobbyMachinePanel Panel(GameObject root, string name, float focus, GameObject tick) {
		GameObject panel = Scenes.Child(root, name);
		LegendSlotsLobbyMachinePanel machine = panel.AddComponent<LegendSlotsLobbyMachinePanel>();
		machine._scrollAreaFocusPosition = focus;
		machine._backPanel = Scenes.Child(panel, "gate");
		machine._backPanel.AddComponent<Animator>();
		machine._machineTitleText = Scenes.Child(panel, "title").AddComponent<tk2dSprite>();
		GameObject button = Scenes.Child(panel, "button");
		button.AddComponent<Animator>();
		button.AddComponent<SpriteRenderer>();
		machine._machineButton = button.AddComponent<PandaSlotsLobbyMachineButton>();
		machine._machineButton.machineName = name;
		machine._machineButton.button = button.AddComponent<tk2dUIItem>();
		LegendSlotsLobbyStageDownloadProgress progress = panel.AddComponent<LegendSlotsLobbyStageDownloadProgress>();
		progress._downloadingTextSprite = Scenes.Child(panel, "downloading").AddComponent<tk2dSprite>();
		progress._downloadProgressSprite = Scenes.Child(panel, "progress").AddComponent<tk2dClippedSprite>();
		// The marker path is 10 right then 10 up, 20 units in all. Tick i sits i/10 of the way
		// along it, so tick 7 is at 14: past the corner, at (10, 4, 0).
		panel.AddComponent<GoDummyPath>().nodes = new List<Vector3> { new Vector3(0, 0, 0), new Vector3(10, 0, 0), new Vector3(10, 10, 0) };
		LegendSlotsLobbyLevelMarker marker = panel.AddComponent<LegendSlotsLobbyLevelMarker>();
		// With 10 ticks, the first test's expected fills are counted out of 10.
		marker._numOfMarkerTicks = 10;
		marker._markerTickPrefab = tick;
		marker._markerTicksGroup = Scenes.Child(panel, "ticks");
		return machine;
	}

	private void Boot() {
		lobby = Scenes.Boot().GetComponent<LegendSlotsLobbyGUI>();
		// Two frames let the booted lobby finish its start-up before a test checks it.
		EngineHost.Run(2);
	}

	private LegendSlotsLobbyMachinePanel Panel(string name) {
		return lobby.machinePanels.First(panel => panel.MachineName == name);
	}

	private tk2dUIItem Button(string name) {
		return Panel(name)._machineButton.button;
	}

	private GameObject Ticks(string name) {
		return Panel(name).GetComponent<LegendSlotsLobbyLevelMarker>()._markerTicksGroup;
	}

	private static T Find<T>() where T : Object {
		// This finds the first loaded object of the type, or null when there is none, which is
		// what the popup and loader checks rely on.
		return (T)Object.FindObjectOfType(typeof(T));
	}

	[Fact]
	public void MarkersFillBetweenTheSortedLevelsAndTheScrollFocusesTheLastMachineReached() {
		// Adding 4 levels takes the player to level 5, the level the expected fills below are
		// worked from.
		new Player().addLevel(4);
		Boot();
		string[] Sprites(string name) => Ticks(name).GetComponentsInChildren<tk2dSprite>().Select(s => s.spriteName).ToArray();
		// Sorted Dwarf 1, Vikings 1, Pharaoh 10: Vikings spans 1 to 10, so level 5 fills 4 of 10.
		Assert.Equal(Enumerable.Repeat("point_step_filled", 4).Concat(Enumerable.Repeat("point_step_bg", 6)), Sprites("Vikings"));
		// Pharaoh needs level 10 and is past the player, so none of its ticks are filled.
		Assert.DoesNotContain("point_step_filled", Sprites("Pharaoh"));
		Assert.Equal(new Vector3(10, 4, 0), Ticks("Vikings").transform.GetChild(7).position);
		// 0.5 is Vikings' focus value, the last sorted machine at or below level 5.
		Assert.Equal(0.5f, lobby.scrollableArea.Value);
	}

	[Fact]
	public void LockedPanelIsGreyAndItsPressShowsTheTimedPopupThenWorksAgain() {
		Boot();
		// A locked machine's button is grey at half alpha and its title is grey and opaque, while
		// a reachable one keeps a white title.
		Assert.Equal(new Color(0.67f, 0.67f, 0.67f, 0.5f), Panel("Pharaoh")._machineButton.GetComponent<SpriteRenderer>().color);
		Assert.Equal(new Color(0.67f, 0.67f, 0.67f, 1f), Panel("Pharaoh")._machineTitleText.color);
		Assert.Equal(Color.white, Panel("Dwarf")._machineTitleText.color);
		Button("Pharaoh").SimulateClick();
		LegendSlotsLobbyMachineLockedPopup popup = Find<LegendSlotsLobbyMachineLockedPopup>();
		Assert.Equal("LEVEL 10\nREQUIRED TO PLAY", popup._textMesh.text);
		// The button stays disabled while its popup is up.
		Assert.False(Button("Pharaoh").enabled);
		// Without any further input, the popup pops out and then pops back in by itself within 50
		// frames.
		EngineHost.Run(50);
		Assert.Equal(new[] { "PopOutTrigger", "PopInTrigger" }, popup.GetComponent<Animator>().triggers);
		// The popup is destroyed only when its pop-in animation event arrives, and only then does
		// the button work again.
		EngineHost.SendAnimationEvent(popup.gameObject, "PopInAnimationCompletedEvent");
		EngineHost.Frame();
		Assert.True(popup == null);
		Assert.True(Button("Pharaoh").enabled);
		// The button's animator gets no trigger, so pressing a locked machine doesn't start a
		// launch.
		Assert.Empty(Panel("Pharaoh")._machineButton.GetComponent<Animator>().triggers);
	}

	[Fact]
	public void DownloadShowsItsProgressOnItsOwnPanelUntilComplete() {
		Boot();
		LegendSlotsLobbyStageDownloadProgress progress = Panel("Vikings").GetComponent<LegendSlotsLobbyStageDownloadProgress>();
		Button("Vikings").SimulateClick();
		Assert.True(progress._downloadingTextSprite.gameObject.activeSelf);
		// The Legend bar fills by clip height, from 0 at the start to 1 when done.
		Assert.Equal(0f, progress._downloadProgressSprite.ClipRect.height);
		Assert.False(Button("Vikings").enabled);
		// Only the pressed machine's panel shows the downloading sprite.
		Assert.False(Panel("Dwarf").GetComponent<LegendSlotsLobbyStageDownloadProgress>()._downloadingTextSprite.gameObject.activeSelf);
		RunUntil(() => !progress._downloadingTextSprite.gameObject.activeSelf);
		Assert.Equal(1f, progress._downloadProgressSprite.ClipRect.height);
		Assert.True(Button("Vikings").enabled);
		// A finished download makes the stage available to the resource manager.
		Assert.True(ResourceManager.sharedManager.isStageAvailable("Vikings"));
	}

	[Fact]
	public void FailedDownloadBlocksTheLobbyUntilThePopupIsPressed() {
		// The update answer points at a file the test server has no answer for, so the download
		// fails.
		server.SetAnswer("getupdates.php", "{\"url\": \"http://game-server.example/missing.php\"}");
		Boot();
		Button("Vikings").SimulateClick();
		RunUntil(() => Find<LobbyDownloadFailedPopup>() != null);
		LobbyDownloadFailedPopup popup = Find<LobbyDownloadFailedPopup>();
		// While the failure popup is up, the other buttons and the scroll area are all disabled.
		Assert.False(Button("Dwarf").enabled || lobby.scrollableArea.enabled);
		popup.closeButton.SimulateClick();
		EngineHost.Frame();
		Assert.True(popup == null);
		Assert.True(Button("Dwarf").enabled && Button("Vikings").enabled && lobby.scrollableArea.enabled);
		// Closing the popup also hides the failed panel's downloading sprite.
		Assert.False(Panel("Vikings").GetComponent<LegendSlotsLobbyStageDownloadProgress>()._downloadingTextSprite.gameObject.activeSelf);
	}

	[Fact]
	public void LaunchClosesTheIconAndGateBeforeTheStageLoadsAndComingBackRestoresTheScroll() {
		Boot();
		// The scroll value set before launching is checked again after coming back.
		lobby.scrollableArea.Value = 0.3f;
		Button("Dwarf").SimulateClick();
		Animator icon = Panel("Dwarf")._machineButton.GetComponent<Animator>();
		Animator gate = Panel("Dwarf")._backPanel.GetComponent<Animator>();
		Assert.Equal(new[] { "CloseIconTrigger" }, icon.triggers);
		// The icon is hidden only once its animator reaches Idle after ClosingIcon, and only then
		// is the gate trigger sent.
		icon.SetStateForHost("ClosingIcon", 0);
		EngineHost.Run(5);
		Assert.True(icon.gameObject.activeSelf);
		icon.SetStateForHost("Idle", 0);
		EngineHost.Run(5);
		Assert.False(icon.gameObject.activeSelf);
		Assert.Equal(new[] { "CloseGateTrigger" }, gate.triggers);
		// No stage loader exists until the gate animator reaches GateClosed.
		gate.SetStateForHost("ClosingGate", 0);
		EngineHost.Run(5);
		Assert.Null(Find<TurboSlotsStageLoader>());
		gate.SetStateForHost("GateClosed", 0);
		EngineHost.Run(2);
		Assert.NotNull(Find<TurboSlotsStageLoader>());
		RunUntil(() => AppEnvironment.instance.getStageName() == "Dwarf");
		// The lobby is loaded back from Dwarf by hand, and the new lobby restores the 0.3 scroll.
		LoadingManager.sharedManager().LoadStage("Dwarf", "Lobby", StageOpenTriggerType.OpenedFromAnotherStage);
		RunUntil(() => AppEnvironment.instance.getStageName() == "Lobby");
		EngineHost.Frame();
		Assert.Equal(0.3f, Find<LegendSlotsLobbyGUI>().scrollableArea.Value);
	}

	[Fact]
	public void CollectPanelSlidesUpThenShowsTheTimeLeftAndSlidesAway() {
		Boot();
		GameObject panel = lobby.collectPanel.gameObject;
		Assert.True(panel.activeSelf);
		// In 60 frames the panel slides up to y = 61.
		EngineHost.Run(60);
		Assert.Equal(61f, panel.transform.position.y);
		lobby.collectButton.SimulateClick();
		EngineHost.Run(31);
		// After collecting, the panel swaps its text for a countdown just under three hours.
		Assert.StartsWith("02:59:", lobby.collectPanel._collectTimeText.text);
		Assert.True(lobby.collectPanel._collectTimeText.gameObject.activeSelf && !lobby.collectPanel._collectText.gameObject.activeSelf);
		EngineHost.Run(150);
		Assert.True(panel.activeSelf);
		// The panel stays up for 150 more frames and is hidden within the next 90, back at y = -1.
		EngineHost.Run(90);
		Assert.False(panel.activeSelf);
		Assert.Equal(-1f, panel.transform.position.y);
	}

	[Fact]
	public void AirshipCrossesTheLobbyAndBackRocking() {
		Boot();
		LegendSlotsLobbyMoreGamesAirship ship = Find<LegendSlotsLobbyMoreGamesAirship>();
		List<float> angles = new List<float>();
		List<float> xs = new List<float>();
		for (int i = 0; i < 150; i++) {
			// Each frame is 0.5 s long, so the loop covers 75 s.
			EngineHost.Frame(0.5f);
			float z = ship.transform.localEulerAngles.z;
			// Euler z runs from 0 to 360, so tilts above 180 are mapped to negatives. For example,
			// 355 becomes -5, which keeps the rocking range near ±5.
			angles.Add(z > 180 ? z - 360 : z);
			xs.Add(ship.transform.position.x);
			if (i == 30 || i == 100) {
				// At frame 30 the ship uses the left sprite with left particles, and at frame 100
				// the right sprite with right particles.
				Assert.Equal(i == 30 ? ("airship_left", true, false) : ("airship_right", false, true),
					(ship.GetComponent<tk2dSprite>().spriteName, ship._leftParticlesGroup.activeSelf, ship._rightParticlesGroup.activeSelf));
			}
		}
		// The ship is at the right edge, 1025, at frame 18. It then reaches -1 and flies back to
		// 1025.
		Assert.Equal(1025f, xs[18]);
		Assert.Equal(-1f, xs.Min(), 2);
		Assert.Equal(1025f, xs.Skip(xs.IndexOf(xs.Min())).Max(), 2);
		Assert.InRange(angles.Min(), -5.01f, -4.9f);
		Assert.InRange(angles.Max(), 4.9f, 5.01f);
	}
}
