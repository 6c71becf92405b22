/*
 * Tests the Panda lobby, whose scroll area content is a horizontal carousel of four buttons: two
 * machines, a more-games button and a coming-soon button. The constructor starts the test server,
 * answers the gift request, registers the shared prefabs, and builds the lobby and Dwarf stage
 * prefabs with the same layout. Boot loads the lobby and runs two frames. The tests check how
 * buttons are scaled, faded and spaced by their distance from centre, swipe snapping,
 * press-to-centre then press-to-act, the collect button, and horizontal download progress.
 */
using System.Linq;
using MelriRia;
using TMPro;
using UnityEngine;
using Xunit;
using ButtonType = MelriRia.PandaSlotsLobbyMachineButton.ButtonType;

public class PandaLobbyTests : GameTest {
	/// <summary>
	/// The order matches the types array and the 300-unit starting positions, so Vikings starts at
	/// x = 0.
	/// </summary>
	private static readonly string[] names = { "Vikings", "Dwarf", "MoreGames", "ComingSoon" };
	private PandaSlotsLobbyGUI lobby;

	public PandaLobbyTests() {
		StartServer();
		server.SetAnswer("specialgift.php", "{\"isgift\": false}");
		Scenes.RegisterPrefabs();
		PandaStagePrefab("Lobby/stage", "Lobby");
		PandaStagePrefab("Dwarf/stage", "Dwarf");
	}

	/// <summary>
	/// The Panda lobby stage: a carousel (the scroll area's content) of two machines, the more-games
	/// button and a coming-soon button, laid out 300 apart around the focus frame at x = 0.
	/// </summary>
	private static void PandaStagePrefab(string resourcePath, string stageName) {
		EngineHost.Prefab(resourcePath, root => {
			PandaSlotsLobbyGUI gui = root.AddComponent<PandaSlotsLobbyGUI>();
			gui.openStoreButton = Scenes.Child(root, "store").AddComponent<tk2dUIItem>();
			gui.settingsButton = Scenes.Child(root, "settings").AddComponent<tk2dUIItem>();
			gui.balanceText = Scenes.Child(root, "balance").AddComponent<tk2dTextMesh>();
			gui.levelLabel = Scenes.Child(root, "level").AddComponent<tk2dTextMesh>();
			gui.levelProgress = Scenes.Child(root, "levelProgress").AddComponent<tk2dUIProgressBar>();
			gui.levelProgressLabel = Scenes.Child(root, "levelProgressLabel").AddComponent<tk2dTextMesh>();
			gui.leftArrow = Scenes.Child(root, "leftArrow");
			gui.leftArrow.AddComponent<ParticleSystem>();
			gui.rightArrow = Scenes.Child(root, "rightArrow");
			gui.rightArrow.AddComponent<ParticleSystem>();
			gui.focusObjectPlaceholder = Scenes.Child(root, "focus");
			// The focus frame and every button's enabled-state bounds are 200 by 300.
			EngineHost.SetBoundsSize(gui.focusObjectPlaceholder.AddComponent<SpriteRenderer>(), new Vector3(200, 300, 0));

			GameObject collect = Scenes.Child(root, "collect");
			PandaSlotsLobbyCollectButton collectButton = gui.collectButton = collect.AddComponent<PandaSlotsLobbyCollectButton>();
			collectButton.button = collect.AddComponent<tk2dUIItem>();
			collectButton.textMesh = collect.AddComponent<TextMeshPro>();
			collectButton.buttonGraphic = collect.AddComponent<tk2dSprite>();
			collectButton.collectSprite = Scenes.Child(collect, "collectSprite");

			gui.scrollableArea = Scenes.Child(root, "scroll").AddComponent<tk2dUIScrollableArea>();
			gui.scrollableArea.contentLength = 628;
			gui.PandaSlotsLobbyMachineButtonsHost = gui.scrollableArea.contentContainer = Scenes.Child(gui.scrollableArea.gameObject, "carousel");
			ButtonType[] types = { ButtonType.Machine, ButtonType.Machine, ButtonType.MoreGames, ButtonType.ComingSoon };
			for (int i = 0; i < names.Length; i++) {
				// Buttons start at 0, 300, 600 and 900, but the layout repacks them so that
				// neighbouring bounds are 30 apart.
				CarouselButton(gui.PandaSlotsLobbyMachineButtonsHost, names[i], types[i]).transform.localPosition = new Vector3(300 * i, 0, 0);
			}
			root.AddComponent<LobbyStage>().stageName = stageName;
		});
	}

	private static GameObject CarouselButton(GameObject host, string name, ButtonType type) {
		GameObject machine = Scenes.Child(host, name);
		if (type == ButtonType.Machine) {
			// Only machine buttons get download progress, and its group is their first child,
			// which the download test relies on.
			PandaSlotsLobbyStageDownloadProgress progress = machine.AddComponent<PandaSlotsLobbyStageDownloadProgress>();
			progress._stageDownloadGroup = Scenes.Child(machine, "download");
			progress._downloadingTextSprite = Scenes.Child(progress._stageDownloadGroup, "downloading").AddComponent<tk2dSprite>();
			progress._downloadProgressSprite = Scenes.Child(progress._stageDownloadGroup, "progress").AddComponent<tk2dClippedSprite>();
			progress._stageButton = Scenes.Child(machine, "graphic");
		}
		PandaSlotsLobbyMachineButton button = machine.AddComponent<PandaSlotsLobbyMachineButton>();
		button.machineName = name;
		button.buttonType = type;
		button.button = machine.AddComponent<tk2dUIItem>();
		button.enabledState = Scenes.Child(machine, "enabled");
		EngineHost.SetBoundsSize(button.enabledState.AddComponent<SpriteRenderer>(), new Vector3(200, 300, 0));
		button.glowingFrame = Scenes.Child(machine, "glow");
		button.glowingFrame.AddComponent<tk2dSprite>();
		button.buttonCenterPlaceholder = Scenes.Child(machine, "center");
		return machine;
	}

	private void Boot() {
		lobby = Scenes.Boot().GetComponent<PandaSlotsLobbyGUI>();
		EngineHost.Run(2);
	}

	private static PandaSlotsLobbyMachineButton Button(string name) {
		return GameObject.Find(name).GetComponent<PandaSlotsLobbyMachineButton>();
	}

	private static float X(string name) {
		return Button(name).transform.position.x;
	}

	[Fact]
	public void ButtonsScaleAndGlowByTheirDistanceToTheCentreAndArePackedWithAFixedGap() {
		Boot();
		// Ten more frames let the carousel settle before scales are read.
		EngineHost.Run(10);
		PandaSlotsLobbyMachineButton[] buttons = names.Select(Button).ToArray();
		Assert.Equal((1f, 1f), (buttons[0].transform.localScale.x, buttons[0].glowingFrame.GetComponent<tk2dSprite>().color.a));
		float distance = Vector2.Distance(buttons[1].transform.position, Vector3.zero);
		// A button at distance d from the centre has scale 1 - d/1024 and glow alpha 1 - d/256.
		// The centred button is at 1 for both.
		Assert.Equal(1 - distance / 1024, buttons[1].transform.localScale.x, 3);
		Assert.Equal(1 - distance / 256, buttons[1].glowingFrame.GetComponent<tk2dSprite>().color.a, 3);
		// The coming-soon button, furthest out, is at 0.6.
		Assert.Equal(0.6f, buttons[3].transform.localScale.x);
		for (int i = 1; i < buttons.Length; i++) {
			Assert.Equal(30, buttons[i].getBounds().min.x - buttons[i - 1].getBounds().max.x, 3);
			// Whatever their scale, every button's top edge stays at 150, half the 300 height.
			Assert.Equal(150, buttons[i].getBounds().max.y, 3);
		}
	}

	[Fact]
	public void ReleasingASwipeSnapsToTheNearestButton() {
		Boot();
		lobby.scrollableArea.SimulateSwipe(0.3f);
		EngineHost.Frame();
		// One frame after a swipe to 0.3, Dwarf is 1 to 30 units right of centre, and it reaches
		// exactly 0 within 10 frames.
		Assert.InRange(X("Dwarf"), 1, 30);
		EngineHost.Run(10);
		Assert.Equal(0, X("Dwarf"), 3);
	}

	[Fact]
	public void PressCentresItsMachineAPressOnTheCentredOnePlaysItAndTheScrollIsKept() {
		Boot();
		// Pressing an off-centre machine only centres it and loads no stage.
		Button("Dwarf").button.SimulateClick();
		EngineHost.Run(20);
		Assert.Equal(0, X("Dwarf"), 3);
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(TurboSlotsStageLoader)));

		lobby.scrollableArea.SimulateSwipe(0.3f);
		EngineHost.Run(10);
		// After a swipe the carousel snaps back to Dwarf, so this press is on the centred machine
		// and launches it.
		Button("Dwarf").button.SimulateClick();
		RunUntil(() => AppEnvironment.instance.getStageName() == "Dwarf");
		Assert.True(lobby == null);
		// The Dwarf stage has its own lobby GUI, and it takes over the 0.3 scroll value.
		Assert.Equal(0.3f, ((PandaSlotsLobbyGUI)UnityEngine.Object.FindObjectOfType(typeof(PandaSlotsLobbyGUI))).scrollableArea.Value);
	}

	[Fact]
	public void MoreGamesButtonOpensMoreGamesOnceCentredAndComingSoonDoesNothing() {
		Boot();
		// The more-games press needs an ad address, so the test waits for one first.
		RunUntil(() => AdManager.instance.adUrl != string.Empty);
		Button("MoreGames").button.SimulateClick();
		EngineHost.Run(20);
		Assert.Empty(EngineHost.OpenedUrls);
		Button("MoreGames").button.SimulateClick();
		Assert.Equal(new[] { "http://game-server.example/moregames.html" }, EngineHost.OpenedUrls);

		Button("ComingSoon").button.SimulateClick();
		EngineHost.Run(20);
		Assert.Equal(0, X("ComingSoon"), 3);
		// A centred coming-soon press opens nothing and loads no stage.
		Button("ComingSoon").button.SimulateClick();
		Assert.Single(EngineHost.OpenedUrls);
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(TurboSlotsStageLoader)));
	}

	[Fact]
	public void CollectButtonShowsCollectBonusThenTheTimeLeft() {
		Boot();
		EngineHost.Run(30);
		// After 30 frames the button reads "COLLECT BONUS".
		Assert.Equal("COLLECT BONUS", lobby.collectButton.textMesh.text);
		lobby.collectButton.button.SimulateClick();
		EngineHost.Run(90);
		// The collected bonus is counted into the balance, which shows "10,600" after 90 frames,
		// and the button is then disabled with a countdown.
		Assert.Equal("10,600", lobby.balanceText.text);
		Assert.StartsWith("02:59:", lobby.collectButton.textMesh.text);
		Assert.False(lobby.collectButton.button.enabled);
	}

	[Fact]
	public void MachineToDownloadFillsItsProgressHorizontally() {
		Boot();
		GameObject download = GameObject.Find("Vikings").transform.GetChild(0).gameObject;
		tk2dClippedSprite progress = download.GetComponentsInChildren<tk2dClippedSprite>(true)[0];
		Button("Vikings").button.SimulateClick();
		Assert.True(download.activeSelf);
		Assert.False(Button("Vikings").button.enabled);
		// The Panda bar fills by clip width from 0 to 1, while its height is already 1.
		Assert.Equal(0f, progress.ClipRect.width);
		RunUntil(() => !download.activeSelf);
		Assert.True(Button("Vikings").button.enabled);
		Assert.Equal((1f, 1f), (progress.ClipRect.width, progress.ClipRect.height));
	}
}
