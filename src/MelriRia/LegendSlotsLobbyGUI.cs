/*
 * Lobby screen for AbstractLobbyGUI: indexes machine panels by machine name, sends the lobby
 * logic's stage-keyed calls to the matching panel, feeds the balance and level components, and
 * forwards button clicks to base-class handlers. Awake indexes and initializes the panels and
 * gives each one a level-marker range from the sorted required levels. Start hooks up the buttons
 * and sets the scroll position, focusing the highest reachable machine at launch or restoring the
 * saved position when returning from another stage. The saved position lives on a GameObject found
 * or created by name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MelriRia.GUI;

namespace MelriRia
{
	public class LegendSlotsLobbyGUI : AbstractLobbyGUI
	{
		//Machines
		private Dictionary<string, LegendSlotsLobbyMachinePanel> _machinePanels = new Dictionary<string, LegendSlotsLobbyMachinePanel>();
		//Increase cash
		public tk2dUIItem openStoreButton;
		public tk2dTextMesh balanceText;
		private GUIBalanceComponent _balance;

		//Level progress bar
		public tk2dTextMesh levelLabel;
		public tk2dUIProgressBar levelProgress;
		public tk2dTextMesh levelProgressLabel;
		private GUILevelComponent _levelComponent;

		//Collect
		public tk2dUIItem collectButton;

		//Settings
		public tk2dUIItem settingsButton;

		//More games
		public tk2dUIItem moreGamesButton;
		
		//Collect Panel
		public LegendSlotsLobbyCollectPanel collectPanel;
		
		public GameObject _machineLockedPopupPrefab;
		public GameObject _downloadFailedPopupPrefab;
		
		public LegendSlotsLobbyMachinePanel[] machinePanels;
		
		public tk2dUIScrollableArea scrollableArea;

		StageOpenTriggerType _openTriggerType;

		LegendSlotsLobbyPersistentData _persistentData;

		private int _playerLevel;

		private void Awake()
		{
			_balance = GUIBalanceComponent.Create(balanceText, gameObject);
			
			_levelComponent = new GUILevelComponent(levelProgress, levelLabel, levelProgressLabel);

			//SORT
			List<LegendSlotsLobbyMachinePanel> sortedMachineList = new List<LegendSlotsLobbyMachinePanel>();
			foreach(LegendSlotsLobbyMachinePanel machinePanel in machinePanels)
			{
				// Assigning through the indexer means a duplicate name replaces the earlier panel
				// instead of throwing, though both remain in the sorted list.
				_machinePanels[machinePanel.MachineName] = machinePanel;
				sortedMachineList.Add(machinePanel);
				machinePanel.OnMachineButtonPress += delegate(string name)
				{
					onMachineButtonPress(name);
				};
				StageConfiguration stageConfiguration = getStageConfiguration(machinePanel.MachineName);
				machinePanel.Init(_machineLockedPopupPrefab, stageConfiguration);
			}
			// Ascending by required level: panels needing 5 and 10 compare as 5 - 10 = -5, so the
			// 5 comes first.
			sortedMachineList.Sort(delegate(LegendSlotsLobbyMachinePanel x, LegendSlotsLobbyMachinePanel y) {
				return x.RequiredLevel - y.RequiredLevel;
			});
			//Set level markers
			for(int i = 0; i < sortedMachineList.Count - 1; i++)
			{
				sortedMachineList[i].SetLevelMarkerRange(sortedMachineList[i].RequiredLevel, sortedMachineList[i+1].RequiredLevel);
			}
		}

		// Use this for initialization
		private void Start()
		{
			openStoreButton.OnClick += onOpenStorePress;
			collectButton.OnClick += onCollectPress;
			settingsButton.OnClick += onSettingsPress;
			moreGamesButton.OnClick += onMoreGamesPress;

			// Takes the last panel in array order whose required level the player meets; this
			// depends on setLevel having set _playerLevel before Start, or the level counts as 0.
			int machineIndexFocused = 0;
			for(int i = 0 ; i < machinePanels.Length ; ++i )
			if( _playerLevel >= machinePanels[i].RequiredLevel )
				machineIndexFocused = i;

			GameObject persistentData = GameObject.Find ("LobbyPersistentData");
			if (persistentData == null) {
				persistentData = new GameObject("LobbyPersistentData");
				persistentData.AddComponent<LegendSlotsLobbyPersistentData>();
			}

			_persistentData = persistentData.GetComponent<LegendSlotsLobbyPersistentData>();

			float scrollAreaPos = 0.0f;
			// Other trigger types keep the scroll at 0.
			switch(_openTriggerType)
			{
			case StageOpenTriggerType.OnApplicationLaunch:
				scrollAreaPos = machinePanels[machineIndexFocused]._scrollAreaFocusPosition;
				break;
			case StageOpenTriggerType.OpenedFromAnotherStage:
				scrollAreaPos = _persistentData._lastScrollAreaPosition;
				break;
			default:
				break;
			}
			
			scrollableArea.SetScrollPercentWithoutEvent(scrollAreaPos);
		}

		private void onCollectPress()
		{
			this.OnCollectPress ();
		}

		private void onSettingsPress()
		{
			this.OnSettingsPress ();
		}

		private void onMoreGamesPress()
		{
			this.OnMoreGamesPress ();
		}

		public override void setLevelProgress (int level, long progress)
		{
			_levelComponent.setScore (progress, level);
		}
		
		public override void setLevel (int level)
		{
			_playerLevel = level;
			_levelComponent.setLevel (level);
			foreach(LegendSlotsLobbyMachinePanel machinePanel in _machinePanels.Values)
			{
				machinePanel.UpdateLevelMarker(level);
				// The lock flag is what OnMachinePress checks to choose the popup over launching.
				machinePanel.MachineLocked = (level < machinePanel.RequiredLevel);				
			}
		}

		public override void setCollectState (bool canCollect, string collectTimeString)
		{
			collectPanel.SetPanelStatus(canCollect, collectTimeString);
		}

		public override void setBalance (long balance)
		{
			// This overload animates over a fixed one second.
			_balance.setBalance (balance, 1f);
		}
		
		public override void setBalanceImmediate(long balance)
		{
			_balance.setImmediate(balance);
		}

		public override void setBalance (long balance, float duration)
		{
			_balance.setBalance(balance, duration);
		}

		public override void shootCoinsAnimation()
		{
			Tools.ShootCoinsAt(collectButton.transform.position, balanceText.transform.position, 2.0f, 20, this);
		}

		public override void setStageOpenTriggerType(StageOpenTriggerType openTriggerType)
		{
			_openTriggerType = openTriggerType;
		}

		public override void setStageDownloadProgress(string stageName, float progress)
		{				
			_machinePanels[stageName].setStageDownloadProgress(progress);
		}

		public override void onStageDownloadCompleted(string stageName, bool downloadSucceeded, string resultString)
		{
			// A failed download disables the whole UI and resets the panel only when the failure
			// popup closes, while a success resets it at once.
			if(!downloadSucceeded)
			{
				//instantiate the downloadFailed popup.
				//make sure we reset the machine download states
				//Also potentially re-enable the gui... need to be careful, if we re-enable but the back end is still downloading, this could break things
				SetUIStatus(false);
				GameObject downloadFailedPopup = (GameObject)GameObject.Instantiate(_downloadFailedPopupPrefab);
				downloadFailedPopup.transform.parent = this.transform;
				Vector3 pos = downloadFailedPopup.transform.position;
				pos.z -= 10f; //move closer to camera to display overtop other objects
				downloadFailedPopup.transform.position = pos;
				LobbyDownloadFailedPopup failedPopupScript = downloadFailedPopup.GetComponent<LobbyDownloadFailedPopup>();
				failedPopupScript.Show(delegate() { 
						SetUIStatus(true);
						_machinePanels[stageName].onStageDownloadCompleted(downloadSucceeded, resultString);}
						);
			}
			else
				_machinePanels[stageName].onStageDownloadCompleted(downloadSucceeded, resultString);
		}

		public override void runStageLaunchAnimationSequence(string stageName, Action onComplete)
		{
			// onComplete is called without a null check, so callers must pass a delegate.
			_machinePanels[stageName].runStageLaunchAnimationSequence(delegate() 
			{
				onComplete();
			});
		}

		public override void runStageLockedAnimationSequence(string stageName, Action onComplete)
		{
			_machinePanels[stageName].runStageLockedAnimationSequence(delegate() 
			{
				onComplete();
			});
		}

		public override void onStageDownloadStarted(string stageName)
		{
			_machinePanels[stageName].onStageDownloadStarted();
		}
		
		/// <summary>
		/// Disables scrolling as well as every machine button.
		/// </summary>
		public override void SetUIStatus(bool enabled)
		{
			scrollableArea.enabled = enabled;
			SetAllMachinesButtonStates(enabled);
		}

		public override void setStageDownloadStatus (string stageName, bool isDownloading)
		{
			// Unlike the other stage calls, an unknown stage name is ignored here.
			if(!_machinePanels.ContainsKey(stageName))
				return;
			_machinePanels[stageName].setStageDownloadStatus (isDownloading);
		}

		private void onMachineButtonPress(string machineName)
		{

			// Saved before forwarding the press, so a later OpenedFromAnotherStage start can
			// restore this scroll position.
			_persistentData._lastScrollAreaPosition = scrollableArea.Value;

			OnMachinePress(machineName);
		}
		
		private void onOpenStorePress()
		{
			OnOpenStore();
		}
		
		// Update is called once per frame
		private void Update()
		{
		}

		private void SetAllMachinesButtonStates(bool enabled)
		{			
			foreach(LegendSlotsLobbyMachinePanel machinePanel in _machinePanels.Values)
			{				
				machinePanel.SetButtonState(enabled);
			}
		}
	}
}
