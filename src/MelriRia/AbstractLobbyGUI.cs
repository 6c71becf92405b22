/*
 * Sets out the contract for a lobby screen, in two directions. A subclass fills in the abstract
 * setters that the lobby stage calls to show balance, level, collect state and machine downloads.
 * It reports the player's presses by calling the protected On helpers, which raise the matching
 * public events for the stage to hear. A press with no listener attached is dropped quietly.
 */
using System;
using UnityEngine;

namespace MelriRia {
	/// <summary>
	/// The base of the lobby screens: what the lobby's stage shows on them, and the presses they
	/// pass on to it.
	/// </summary>
	public abstract class AbstractLobbyGUI : MonoBehaviour {
		public event Action<string> onMachinePress;
		public event Action onCollectPressed;
		public event Action onSettingsPressed;
		public event Action onMoreGamesPressed;
		public event Action onOpenStore;

		/// <summary>
		/// Invoked inline because raise takes only parameterless actions, and this event carries
		/// the machine name.
		/// </summary>
		protected void OnMachinePress(string machineName) {
			if (onMachinePress != null) {
				onMachinePress(machineName);
			}
		}

		protected void OnCollectPress() {
			raise(onCollectPressed);
		}

		protected void OnSettingsPress() {
			raise(onSettingsPressed);
		}

		protected void OnMoreGamesPress() {
			raise(onMoreGamesPressed);
		}

		protected void OnOpenStore() {
			raise(onOpenStore);
		}

		/// <summary>
		/// A null delegate means nothing has subscribed, and skipping it keeps an early press from
		/// throwing.
		/// </summary>
		private static void raise(Action press) {
			if (press != null) {
				press();
			}
		}

		/// <summary>
		/// Looks up GameConfig.data on each call, so it must be set before a subclass asks.
		/// </summary>
		protected StageConfiguration getStageConfiguration(string stageName) {
			return GameConfig.data.getStageConfiguration(stageName);
		}

		/// <summary>
		/// Empty by default, so a subclass overrides it only if it shows the open trigger.
		/// </summary>
		public virtual void setStageOpenTriggerType(StageOpenTriggerType openTriggerType) {
		}

		public abstract void setLevelProgress(int level, long progress);
		public abstract void setLevel(int level);
		public abstract void setCollectState(bool canCollect, string collectTimeString);
		public abstract void setBalance(long balance);
		public abstract void setBalance(long balance, float duration);
		public abstract void setBalanceImmediate(long balance);
		public abstract void shootCoinsAnimation();
		public abstract void setStageDownloadProgress(string stageName, float progress);
		public abstract void setStageDownloadStatus(string stageName, bool isDownloading);
		public abstract void onStageDownloadStarted(string stageName);
		public abstract void onStageDownloadCompleted(string stageName, bool downloadSucceeded, string resultString);
		public abstract void runStageLaunchAnimationSequence(string stageName, Action onComplete);
		public abstract void runStageLockedAnimationSequence(string stageName, Action onComplete);
		public abstract void SetUIStatus(bool enabled);
	}
}
