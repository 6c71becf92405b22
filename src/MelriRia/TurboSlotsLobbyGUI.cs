/*
 * Runs the lobby screen. Awake builds the balance and level helpers and finds or creates the
 * object named "LobbyPersistentData". It then registers every machine button under the host by its
 * machine name and restores the saved scroll position. Start connects the store, collect, settings
 * and more-games buttons to the base-class handlers, and saves the scroll value on each scroll.
 * The overridden setters pass balance, level, collect state and stage download events to the
 * matching components; download events reach a machine button by stage name. After a failed
 * download, the button hears of completion only once the failure popup closes.
 */
using UnityEngine;
using System.Collections.Generic;
using SmartLocalization;
using MelriRia.GUI;

namespace MelriRia
{
	public class TurboSlotsLobbyGUI : AbstractLobbyGUI {

		public tk2dUIItem openStoreButton;

		public tk2dTextMesh balanceText;
		private GUIBalanceComponent balanceComponent;

		public tk2dTextMesh levelLabel;
		public tk2dUIProgressBar levelProgress;
		public tk2dTextMesh levelProgressLabel;
		private GUILevelComponent levelComponent;

		/// <summary>
		/// Keyed by each button's machineName. Add throws on a duplicate name. The indexer lookups
		/// below throw for an unknown stage name; only setStageDownloadStatus checks first.
		/// </summary>
		private Dictionary<string, TurboSlotsLobbyMachineButton> machineButtons = new Dictionary<string, TurboSlotsLobbyMachineButton>();
		public TurboSlotsLobbyCollectButton collectButton;

		public tk2dUIItem settingsButton;
		public tk2dUIItem comingsoonButton;

		public GameObject TurboSlotsLobbyMachineButtonsHost;
		public GameObject _machineLockedPopupPrefab;
		public GameObject _downloadFailedPopupPrefab;

		private TurboSlotsLobbyPersistentData _persistentData;

		public tk2dUIScrollableArea scrollableArea;
		public GameObject rightArrow;
		public GameObject leftArrow;

		void Awake () {
			balanceComponent = GUIBalanceComponent.Create(balanceText, this.gameObject);
			levelComponent = new GUILevelComponent(levelProgress, levelLabel, levelProgressLabel);

			// GameObject.Find returns null when no active object has that name. Creating one with
			// the component lets the GetComponent call below find it.
			var persistentDataGameObject = GameObject.Find ("LobbyPersistentData");
			if (persistentDataGameObject == null) {
				persistentDataGameObject = new GameObject("LobbyPersistentData");
				persistentDataGameObject.AddComponent<TurboSlotsLobbyPersistentData>();
			}

			_persistentData = persistentDataGameObject.GetComponent<TurboSlotsLobbyPersistentData>();
			
			var scrollAreaPosition = 0f;

			var buttons = TurboSlotsLobbyMachineButtonsHost.GetComponentsInChildren<TurboSlotsLobbyMachineButton>();
			foreach(var button in buttons){
				var machineName = button.machineName;
				machineButtons.Add(machineName, button);

				// Forwards the pressed machine's name to the base-class OnMachinePress.
				button.onMachinePress += (string name) => {
					OnMachinePress(name);
				};

				// Gives each button its stage configuration. updateLockState reads it, so setLevel
				// must not run before this Awake.
				button.init(_machineLockedPopupPrefab, GameConfig.data.getStageConfiguration(machineName));
			}

			// Restores the value that the OnScroll handler from Start keeps in the persistent
			// data. Because that handler is added later, this restore does not write the value
			// back or update the arrows.
			scrollAreaPosition = _persistentData._lastScrollAreaPosition;
			scrollableArea.SetScrollPercentWithoutEvent(scrollAreaPosition);
		}

		// Use this for initialization
		void Start () {
			openStoreButton.OnClick += onOpenStorePress;
			collectButton.OnCollectPress += onCollectPress;

			settingsButton.OnClick += onSettingsPress;
			comingsoonButton.OnClick += onMoreGamesPress;

			scrollableArea.OnScroll += delegate(tk2dUIScrollableArea scroll) {
				_persistentData._lastScrollAreaPosition = scroll.Value;
				setScrollArrows(scroll.Value);
			};
			// Passes 0 rather than the restored position, so at start only the right arrow emits.
			setScrollArrows(0);
		}

		/// <summary>
		/// Value runs from 0 to 1. At 0 only the right arrow emits, at 1 only the left, and between
		/// them both emit one particle each call.
		/// </summary>
		void setScrollArrows(float value){
			if(value>0)
				leftArrow.particleSystem.Emit(1);
			if(value<1)
				rightArrow.particleSystem.Emit(1);
		}

		private void onCollectPress()
		{
			OnCollectPress();
		}

		private void onSettingsPress()
		{
			OnSettingsPress();
		}

		private void onMoreGamesPress()
		{
			OnMoreGamesPress();
		}

		public override void setLevelProgress(int level, long progress)
		{
			// setScore takes progress first and level second, the reverse of this method's
			// parameters.
			levelComponent.setScore (progress, level);
		}

		public override void setLevel(int level)
		{
			levelComponent.setLevel (level);

			// Each level change rechecks every machine's lock against its required level.
			foreach(var button in machineButtons.Values){
				button.updateLockState(level);
			}

		}

		public override void setCollectState(bool canCollect, string collectTimeString)
		{
			collectButton.Display (canCollect, collectTimeString);
			collectButton.setEnabled (canCollect);
		}

		public override void setBalance(long balance)
		{
			// Uses a fixed 1-second duration; the overload below takes any duration.
			balanceComponent.setBalance (balance, 1f);
		}


        public override void setBalanceImmediate(long balance)
        {
            balanceComponent.setImmediate(balance);
        }

		public override void setBalance(long balance, float duration)
		{
			balanceComponent.setBalance (balance, duration);
		}

		public override void shootCoinsAnimation()
		{
			Tools.ShootCoinsAt(collectButton.transform.position, balanceText.transform.position, 2f, 20, this);
		}

		public override void setStageDownloadProgress(string stageName, float progress)
		{
			// Throws for a stage name that has no button.
			machineButtons[stageName].setStageDownloadProgress(progress);
		}
		
		public override void onStageDownloadCompleted(string stageName, bool downloadSucceeded, string resultString)
		{
			// On failure the popup is made a child of the lobby and moved 5 units lower in z. The
			// button is told of completion only from the Show callback, after the popup closes. On
			// success it is told at once.
			if(!downloadSucceeded){
				SetUIStatus(false);
				var downloadFailedPopupObject = (GameObject) Instantiate(_downloadFailedPopupPrefab);
				downloadFailedPopupObject.transform.parent = transform;
				var positionSave = downloadFailedPopupObject.transform.position;
				positionSave.z -= 5f;
				downloadFailedPopupObject.transform.position = positionSave;
				var downloadFailedPopup = downloadFailedPopupObject.GetComponent<LobbyDownloadFailedPopup>();
				downloadFailedPopup.Show(delegate {
					SetUIStatus(true);
					machineButtons[stageName].onStageDownloadCompleted(downloadSucceeded, resultString);
				});
			}else{
				machineButtons[stageName].onStageDownloadCompleted(downloadSucceeded, resultString);
			}
		}


		public override void runStageLaunchAnimationSequence(string stageName, System.Action onComplete)
		{
			// No animation plays; the completion callback runs straight away.
			onComplete();
		}
		
		public override void runStageLockedAnimationSequence(string stageName, System.Action onComplete)
		{
		}

		public override void onStageDownloadStarted(string stageName)
		{
			machineButtons[stageName].onStageDownloadStarted();
		}

		public override void SetUIStatus(bool enabled)
		{
		}

        public override void setStageDownloadStatus(string stageName, bool isDownloading)
        {
            // Unknown stage names are ignored silently, unlike the other download methods.
            if (!machineButtons.ContainsKey(stageName))
            {
                return;
            }

            machineButtons[stageName].setStageDownloadStatus(isDownloading);
        }

		private void onMachineButtonPress(string machineName)
		{
			OnMachinePress(machineName);
		}

		private void onOpenStorePress()
		{
			OnOpenStore();
		}

		// Update is called once per frame
		void Update () {
		
		}

	}
}
