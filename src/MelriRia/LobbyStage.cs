using UnityEngine;

namespace MelriRia {
	/// <summary>
	/// The lobby stage: joins the lobby screen on its object to the game. It shows the player's
	/// balance, level, collect timer and downloads on the screen, and acts on the screen's presses.
	/// </summary>
	public class LobbyStage : AbstractStage {
		private AbstractLobbyGUI gui;

		void Awake() {
			gui = GetComponentInChildren<AbstractLobbyGUI>();
			// Held until the stage is given its player and open trigger, so the screen starts with
			// them even when the stage is already in the scene at launch.
			gui.enabled = false;
			gui.onMachinePress += onMachinePress;
			gui.onCollectPressed += onCollectPress;
			gui.onMoreGamesPressed += onMoreGamesPress;
		}

		public override void setOpenTriggerType(StageOpenTriggerType openTriggerType) {
			base.setOpenTriggerType(openTriggerType);
			gui.setStageOpenTriggerType(openTriggerType);
			gui.enabled = true;
		}

		/// <summary>
		/// The stage is given its player once the game is up, so the lobby is filled in from here.
		/// </summary>
		public override void setPlayer(Player player) {
			base.setPlayer(player);
			gui.setBalance(player.getBalance());
			showLevel();
			AppEnvironment.instance.onCollectChange += onCollectChange;
			AppEnvironment.instance.onSpecialGift += onSpecialGift;
			ResourceManager.sharedManager.onDownloadProgressChange += gui.setStageDownloadProgress;
			ResourceManager.sharedManager.onDownloadCompleted += onDownloadCompleted;
			foreach (StageConfiguration config in GameConfig.data.STAGE_CONFIGURATIONS) {
				gui.setStageDownloadStatus(config.name, ResourceManager.sharedManager.isStageDownloadInProgress(config.name));
			}
		}

		void OnDestroy() {
			if (player == null) {
				return;
			}
			AppEnvironment.instance.onCollectChange -= onCollectChange;
			AppEnvironment.instance.onSpecialGift -= onSpecialGift;
			ResourceManager.sharedManager.onDownloadProgressChange -= gui.setStageDownloadProgress;
			ResourceManager.sharedManager.onDownloadCompleted -= onDownloadCompleted;
		}

		private void showLevel() {
			gui.setLevel(player.getLevel());
			gui.setLevelProgress(player.getLevel(), player.getScore());
		}

		private void onCollectChange(string collectTimeString, bool canCollect) {
			gui.setCollectState(canCollect, collectTimeString);
		}

		private void onSpecialGift(int coins, int levels) {
			gui.setBalance(player.getBalance());
			showLevel();
		}

		private void onDownloadCompleted(string stageName, ResourceManager.DownloadCompletionInfo info) {
			gui.onStageDownloadCompleted(stageName, info.result == ResourceManager.DownloadCompletionResult.DownloadSucceeded, info.result.ToString());
		}

		private void onCollectPress() {
			if (!AppEnvironment.instance.canCollect()) {
				return;
			}
			AppEnvironment.instance.Collect();
			gui.setBalance(player.getBalance());
			gui.shootCoinsAnimation();
		}

		private void onMachinePress(string machineName) {
			if (!ResourceManager.sharedManager.isStageAvailable(machineName)) {
				gui.onStageDownloadStarted(machineName);
				ResourceManager.sharedManager.DownloadStage(machineName, player);
				return;
			}
			gui.runStageLaunchAnimationSequence(machineName, () =>
				LoadingManager.sharedManager().LoadStage(getStageName(), machineName, StageOpenTriggerType.OpenedFromAnotherStage));
		}

		private void onMoreGamesPress() {
			AdManager.instance.showMoreGames((background, tiles) => Debug.Log("more games loaded: " + tiles.Count));
		}
	}
}
