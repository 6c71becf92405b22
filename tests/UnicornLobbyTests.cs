/*
 * Tests the Unicorn lobby using a stage prefab built in code. The constructor registers the
 * default prefabs and then builds the lobby and Dwarf stages with StagePrefab, so loading Dwarf
 * brings up another Unicorn lobby. Each test boots the lobby, advances frames, and reads back
 * machine positions, the theme images behind the wipe, the play button and the download overlay.
 * Shown and WipePosition read the wipe's state: the newest image under a texture spot and the
 * shader's progress value.
 */
using MelriRia;
using UnityEngine;
using Xunit;
using static Scenes;

public class UnicornLobbyTests : GameTest {
	private UnicornSlotsLobbyGUI lobby;

	public UnicornLobbyTests() {
		StartServer();
		server.SetAnswer("specialgift.php", "{\"isgift\": false}");
		RegisterPrefabs();
		// These registrations come after RegisterPrefabs, so the lobby and Dwarf stages get the
		// Unicorn layout built below.
		StagePrefab(LOBBY);
		StagePrefab("Dwarf");
	}

	/// <summary>
	/// The Unicorn lobby stage: a vertical list of machines (Pharaoh locked by level, Dwarf built
	/// in, Vikings to download, then the more-games entry) 10 apart, scrolled past the golden frame
	/// at the origin, and the wipe that shows the theme image of the machine in the frame.
	/// </summary>
	private static void StagePrefab(string stageName) {
		// The stage prefab lives at <name>/stage, and its nested prefabs (the download overlay and
		// the theme images) are registered under that path as well.
		string path = stageName + "/stage";
		EngineHost.Prefab(path, root => {
			UnicornSlotsLobbyGUI gui = root.AddComponent<UnicornSlotsLobbyGUI>();
			gui.openStoreButton = Child(root, "store").AddComponent<tk2dUIItem>();
			gui.settingsButton = Child(root, "settings").AddComponent<tk2dUIItem>();
			gui.playButton = Child(root, "play").AddComponent<tk2dUIItem>();
			gui.balanceText = Child(root, "balance").AddComponent<tk2dTextMesh>();
			gui.levelLabel = Child(root, "level").AddComponent<tk2dTextMesh>();
			gui.levelProgress = Child(root, "levelProgress").AddComponent<tk2dUIProgressBar>();
			gui.levelProgressLabel = Child(root, "levelProgressLabel").AddComponent<tk2dTextMesh>();
			gui.goldenFrame = Child(root, "goldenFrame");
			gui.scrollableArea = Child(root, "scroll").AddComponent<tk2dUIScrollableArea>();
			// There are 30 units of vertical content with machines 10 apart, so bringing machine i
			// to the frame takes scroll value 10i/30. For example, Dwarf (i = 1) sits at the frame
			// at 1/3.
			gui.scrollableArea.vertical = true;
			gui.scrollableArea.contentLength = 30;
			// One object serves as both the scroll content and the machine host, so scrolling
			// moves the machine buttons.
			gui.scrollableArea.contentContainer = gui.TurboSlotsLobbyMachineButtonsHost = Child(gui.scrollableArea.gameObject, "machines");

			GameObject collect = Child(root, "collect");
			gui.collectButton = collect.AddComponent<UnicornSlotsLobbyCollectButton>();
			gui.collectButton.button = collect.AddComponent<tk2dUIItem>();
			gui.collectButton.textMesh = collect.AddComponent<tk2dTextMesh>();
			gui.collectButton.buttonGraphic = collect.AddComponent<tk2dSprite>();
			gui.collectButton.collectSprite = Child(collect, "collectSprite");
			gui.collectButton.collectSprite.AddComponent<SpriteRenderer>();

			GameObject wipe = Child(root, "wipe");
			wipe.AddComponent<SpriteRenderer>();
			gui.wipeAnimator = wipe.AddComponent<WipeAnimator>();
			gui.wipeAnimator.textureSpot1 = Child(root, "spot1");
			gui.wipeAnimator.textureSpot2 = Child(root, "spot2");
			// Two 512 by 512 render textures without a depth buffer. After the first swipe, the
			// wipe test expects the second one to be bound to the material's _tex0.
			gui.wipeAnimator.themeRenderTexture1 = new RenderTexture(512, 512, 0);
			gui.wipeAnimator.themeRenderTexture2 = new RenderTexture(512, 512, 0);

			gui.stageDownloadPrefab = EngineHost.Prefab(path + "/StageDownload", overlay => {
				UnicornSlotsLobbyStageDownload download = overlay.AddComponent<UnicornSlotsLobbyStageDownload>();
				download._stageDownloadGroup = Child(overlay, "download");
				download._downloadingTextSprite = Child(download._stageDownloadGroup, "downloading").AddComponent<tk2dSprite>();
				download._downloadProgressSprite = Child(download._stageDownloadGroup, "progress").AddComponent<tk2dClippedSprite>();
				download.fadeLayer = Child(download._stageDownloadGroup, "fade").AddComponent<SpriteRenderer>();
				// The fade layer starts fully transparent. The overlay test expects alpha 0.5
				// sixteen frames after play is pressed.
				download.fadeLayer.color = new Color(0, 0, 0, 0);
			});
			string[] machines = { "Pharaoh", "Dwarf", "Vikings", "MoreGames" };
			for (int i = 0; i < machines.Length; i++) {
				GameObject machine = Child(gui.TurboSlotsLobbyMachineButtonsHost, machines[i]);
				machine.transform.localPosition = new Vector3(0, -10 * i, 0);
				UnicornSlotsLobbyMachineButton button = machine.AddComponent<UnicornSlotsLobbyMachineButton>();
				button.machineName = machines[i];
				// Only the last entry, MoreGames, is not a stage.
				button.machineType = i < 3 ? UnicornSlotsLobbyMachineButtonTypes.Stage : UnicornSlotsLobbyMachineButtonTypes.MoreGames;
				button.button = machine.AddComponent<tk2dUIItem>();
				button.levelLabel = machine.AddComponent<tk2dTextMesh>();
				button.enabledState = Child(machine, "enabled");
				button.disabledState = Child(machine, "disabled");
				// Theme images are registered per machine as <name>Open and <name>Locked. Unity
				// gives their instances a (Clone) suffix, and the tests look them up by that name.
				button.bigThemeOpenPrefab = EngineHost.Prefab(path + "/" + machines[i] + "Open");
				button.bigThemeLockedPrefab = EngineHost.Prefab(path + "/" + machines[i] + "Locked",
					image => Child(image, "text").AddComponent<tk2dTextMesh>());
			}
			root.AddComponent<LobbyStage>().stageName = stageName;
		});
	}

	private void Boot() {
		lobby = Scenes.Boot().GetComponent<UnicornSlotsLobbyGUI>();
		EngineHost.Run(2);
	}

	private static tk2dUIItem Machine(string name) {
		return GameObject.Find(name).GetComponent<tk2dUIItem>();
	}

	/// <summary>
	/// The newest image under a texture spot is its last child, so that child's name tells which
	/// machine the spot currently shows.
	/// </summary>
	private static string Shown(GameObject spot) {
		return spot.transform.GetChild(spot.transform.childCount - 1).name;
	}

	private float WipePosition() {
		// The tests expect 0.2 here at boot and again once a wipe has settled.
		return lobby.wipeAnimator.GetComponent<SpriteRenderer>().material.GetFloat("_progress");
	}

	[Fact]
	public void MachineNearestTheFrameIsWipedInTheFirstAtOnce() {
		Boot();
		// At boot, Pharaoh is the machine at the frame. Its image is already in spot two and the
		// wipe rests at 0.2, with no wipe animation.
		Assert.Equal("PharaohLocked(Clone)", Shown(lobby.wipeAnimator.textureSpot2));
		Assert.Equal(0.2f, WipePosition());

		// A swipe of 0.3 ends with Dwarf exactly at the frame, so the list settles on the nearest
		// machine. Dwarf's image goes into spot one and the wipe moves partway toward it.
		lobby.scrollableArea.SimulateSwipe(0.3f);
		EngineHost.Frame();
		Assert.Equal(0f, GameObject.Find("Dwarf").transform.position.y, 4);
		Assert.Equal("DwarfOpen(Clone)", Shown(lobby.wipeAnimator.textureSpot1));
		Assert.InRange(WipePosition(), 0.6f, 0.7f);
		Assert.Same(lobby.wipeAnimator.themeRenderTexture2, lobby.wipeAnimator.GetComponent<SpriteRenderer>().material.GetTexture("_tex0"));

		// The next swipe puts Vikings into spot two, so the two spots take turns, and the Pharaoh
		// image is destroyed. Fifteen frames later the wipe is back at rest.
		lobby.scrollableArea.SimulateSwipe(0.6f);
		EngineHost.Run(2);
		Assert.Equal("VikingsOpen(Clone)", Shown(lobby.wipeAnimator.textureSpot2));
		Assert.Null(GameObject.Find("PharaohLocked(Clone)"));
		EngineHost.Run(15);
		// For floats, the last argument of Assert.Equal is the number of decimal places compared.
		Assert.Equal(0.2f, WipePosition(), 4);
	}

	[Fact]
	public void LockedMachineShowsItsLevelAndHidesThePlayButton() {
		Boot();
		// A locked machine at the frame hides the play button and shows its disabled state.
		Assert.Equal("THIS MACHINE UNLOCKS AT LEVEL 10", GameObject.Find("PharaohLocked(Clone)").GetComponentInChildren<tk2dTextMesh>().text);
		Assert.False(lobby.playButton.gameObject.activeSelf);
		Assert.True(GameObject.Find("Pharaoh").GetComponent<UnicornSlotsLobbyMachineButton>().disabledState.activeSelf);

		// Pressing an open machine brings the play button back at once, before any frame runs.
		Machine("Dwarf").SimulateClick();
		Assert.True(lobby.playButton.gameObject.activeSelf);
	}

	[Fact]
	public void PressScrollsItsMachineToTheFramePlayLoadsItAndTheLobbyComesBackThere() {
		Boot();
		Machine("Dwarf").SimulateClick();
		// Eight frames in, Dwarf is on its way from -10 to 0. After 16 frames it is at the frame.
		EngineHost.Run(8);
		Assert.InRange(GameObject.Find("Dwarf").transform.position.y, -9.9f, -0.1f);
		EngineHost.Run(8);
		Assert.Equal(0f, GameObject.Find("Dwarf").transform.position.y, 4);

		lobby.playButton.SimulateClick();
		RunUntil(() => AppEnvironment.instance.getStageName() == "Dwarf");
		Assert.True(lobby == null);
		// The loaded Dwarf stage is another Unicorn lobby. Its scroll value is 1/3, which puts
		// Dwarf back at the frame.
		UnicornSlotsLobbyGUI dwarf = (UnicornSlotsLobbyGUI)Object.FindObjectOfType(typeof(UnicornSlotsLobbyGUI));
		Assert.Equal(1f / 3, dwarf.scrollableArea.Value, 4);
	}

	[Fact]
	public void PlayOnTheMoreGamesEntryOpensMoreGames() {
		Boot();
		// Play on this entry opens a URL, so the test first waits until the ad manager has one.
		RunUntil(() => AdManager.instance.adUrl != string.Empty);
		Machine("MoreGames").SimulateClick();
		// Sixteen frames let the scroll bring the entry to the frame before play is pressed.
		EngineHost.Run(16);
		lobby.playButton.SimulateClick();
		Assert.Equal(new[] { "http://game-server.example/moregames.html" }, EngineHost.OpenedUrls);
	}

	[Fact]
	public void DownloadOverlayFadesInAndShowsTheProgress() {
		Boot();
		Machine("Vikings").SimulateClick();
		EngineHost.Run(16);
		lobby.playButton.SimulateClick();
		UnicornSlotsLobbyStageDownload overlay = (UnicornSlotsLobbyStageDownload)Object.FindObjectOfType(typeof(UnicornSlotsLobbyStageDownload));
		Assert.True(overlay._stageDownloadGroup.activeSelf);
		// Progress starts empty at clip height 0 and reaches 1 when the download is done.
		Assert.Equal(0f, overlay._downloadProgressSprite.ClipRect.height);
		EngineHost.Run(16);
		Assert.Equal(0.5f, overlay.fadeLayer.color.a, 3);

		// The download group hides once the download finishes, and by then the stage is available.
		RunUntil(() => !overlay._stageDownloadGroup.activeSelf);
		Assert.Equal(1f, overlay._downloadProgressSprite.ClipRect.height);
		Assert.True(ResourceManager.sharedManager.isStageAvailable("Vikings"));
	}
}
