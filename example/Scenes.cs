using System.Collections.Generic;
using MelriRia;
using UnityEngine;

/// <summary>
/// What the game's scene and prefabs hold, built in code: the prefabs the game loads, the Turbo
/// lobby stage, and the scene the game starts in. Art is left blank.
/// </summary>
public static class Scenes {
	public const string LOBBY = "Lobby";

	public static GameObject Child(GameObject parent, string name) {
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child;
	}

	public static ResourceManager ResourceManager() {
		return new GameObject("ResourceManager").AddComponent<ResourceManager>();
	}

	/// <summary>
	/// A dialog prefab: message, first button and, unless it is an alert, a second button.
	/// </summary>
	public static GameObject DialogPrefab(string name, bool twoButtons) {
		return EngineHost.Prefab(name, root => {
			Dialog dialog = root.AddComponent<Dialog>();
			dialog.messageText = Child(root, "message").AddComponent<tk2dTextMesh>();
			dialog.button1 = Child(root, "button1").AddComponent<tk2dUIItem>();
			dialog.button1Text = dialog.button1.gameObject.AddComponent<tk2dTextMesh>();
			if (twoButtons) {
				dialog.button2 = Child(root, "button2").AddComponent<tk2dUIItem>();
				dialog.button2Text = dialog.button2.gameObject.AddComponent<tk2dTextMesh>();
			}
		});
	}

	/// <summary>
	/// The prefabs the game loads by name: loading screen, stage loader, dialogs, the sliding ad,
	/// the lobby stage, a stage for each machine, and the bundle of the machine to download.
	/// </summary>
	public static void RegisterPrefabs() {
		EngineHost.Prefab("LoadingScreen", root => root.AddComponent<LoadingScreen>().loadingTextMesh = root.AddComponent<tk2dTextMesh>());
		EngineHost.Prefab("StageLoader", root => {
			TurboSlotsStageLoader loader = root.AddComponent<TurboSlotsStageLoader>();
			loader.RightDoor = Child(root, "RightDoor");
			loader.RightDoor.transform.localPosition = new Vector3(10, 0, 0);
			loader.LeftDoor = Child(root, "LeftDoor");
			loader.LeftDoor.transform.localPosition = new Vector3(-10, 0, -1);
		});
		DialogPrefab(DialogManager.EXIT_DIALOG_NAME, true);
		DialogPrefab(DialogManager.PURCHASE_ALERT, false);
		EngineHost.Prefab("IconSlider", root => {
			root.AddComponent<AdSlider>();
			root.AddComponent<SpriteRenderer>();
			root.AddComponent<tk2dUIItem>();
		});
		LobbyStagePrefab(LOBBY + "/stage", LOBBY);
		LobbyStagePrefab("Dwarf/stage", "Dwarf");
		LobbyStagePrefab("Pharaoh/stage", "Pharaoh");
		EngineHost.RegisterAssetBundle("Vikings.unity3d", new Dictionary<string, Object> { { "stage", LobbyStagePrefab("Vikings/bundle/stage", "Vikings") } });
	}

	/// <summary>
	/// A stage prefab: the lobby stage with the Turbo lobby screen and a button for each machine:
	/// one locked by level, one built in and one to download.
	/// </summary>
	public static GameObject LobbyStagePrefab(string resourcePath, string stageName) {
		return EngineHost.Prefab(resourcePath, root => {
			TurboSlotsLobbyGUI gui = root.AddComponent<TurboSlotsLobbyGUI>();
			gui.openStoreButton = Child(root, "store").AddComponent<tk2dUIItem>();
			gui.settingsButton = Child(root, "settings").AddComponent<tk2dUIItem>();
			gui.comingsoonButton = Child(root, "moreGames").AddComponent<tk2dUIItem>();
			gui.balanceText = Child(root, "balance").AddComponent<tk2dTextMesh>();
			gui.balanceText.transform.position = new Vector3(0, 5, 0);
			gui.levelLabel = Child(root, "level").AddComponent<tk2dTextMesh>();
			gui.levelProgress = Child(root, "levelProgress").AddComponent<tk2dUIProgressBar>();
			gui.levelProgressLabel = Child(root, "levelProgressLabel").AddComponent<tk2dTextMesh>();
			gui.scrollableArea = Child(root, "scroll").AddComponent<tk2dUIScrollableArea>();
			gui.scrollableArea.contentLength = 20;
			gui.leftArrow = Child(root, "leftArrow");
			gui.leftArrow.AddComponent<ParticleSystem>();
			gui.rightArrow = Child(root, "rightArrow");
			gui.rightArrow.AddComponent<ParticleSystem>();

			GameObject collect = Child(root, "collect");
			collect.transform.position = new Vector3(0, -5, 0);
			TurboSlotsLobbyCollectButton collectButton = collect.AddComponent<TurboSlotsLobbyCollectButton>();
			collectButton.button = collect.AddComponent<tk2dUIItem>();
			collectButton.textMesh = collect.AddComponent<tk2dTextMesh>();
			collectButton.buttonGraphic = collect.AddComponent<tk2dSprite>();
			collectButton.collectSprite = Child(collect, "collectSprite");
			collectButton.collectSprite.AddComponent<SpriteRenderer>();
			gui.collectButton = collectButton;

			gui._machineLockedPopupPrefab = EngineHost.Prefab(resourcePath + "/MachineLockedPopup", popup => {
				popup.AddComponent<Animator>();
				popup.AddComponent<TurboSlotsLobbyMachineLockedPopup>()._textMesh = popup.AddComponent<tk2dTextMesh>();
			});
			gui._downloadFailedPopupPrefab = EngineHost.Prefab(resourcePath + "/DownloadFailedPopup",
				popup => popup.AddComponent<LobbyDownloadFailedPopup>().closeButton = popup.AddComponent<tk2dUIItem>());
			gui.TurboSlotsLobbyMachineButtonsHost = Child(root, "machines");
			foreach (string machine in new[] { "Pharaoh", "Dwarf", "Vikings" }) {
				MachineButton(gui.TurboSlotsLobbyMachineButtonsHost, machine);
			}
			root.AddComponent<LobbyStage>().stageName = stageName;
		});
	}

	private static void MachineButton(GameObject host, string machineName) {
		GameObject machine = Child(host, machineName);
		TurboSlotsLobbyStageDownloadProgress progress = machine.AddComponent<TurboSlotsLobbyStageDownloadProgress>();
		progress._stageDownloadGroup = Child(machine, "download");
		progress._downloadingTextSprite = Child(progress._stageDownloadGroup, "downloading").AddComponent<tk2dSprite>();
		progress._downloadProgressSprite = Child(progress._stageDownloadGroup, "progress").AddComponent<tk2dClippedSprite>();
		progress._stageButton = Child(machine, "graphic");
		TurboSlotsLobbyMachineButton button = machine.AddComponent<TurboSlotsLobbyMachineButton>();
		button.machineName = machineName;
		button.button = machine.AddComponent<tk2dUIItem>();
		button.enabledState = Child(machine, "enabled");
		button.disabledState = Child(machine, "disabled");
		button.buttonCenterPlaceholder = Child(machine, "center");
	}

	/// <summary>
	/// The scene the game starts in: the resource manager, the lobby stage and the application's
	/// environment, which starts the game on the first frame.
	/// </summary>
	public static LobbyStage Boot() {
		GameObject stage = (GameObject)Object.Instantiate(ResourceManager().LoadPrefab("stage", LOBBY));
		stage.name = "stage";
		new GameObject("AppEnvironment").AddComponent<AppEnvironment>();
		return stage.GetComponent<LobbyStage>();
	}
}
