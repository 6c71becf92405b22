/*
 * Handles one lobby machine button. It starts locked, and its lock state comes from comparing the
 * user level with the stage's required level. A click raises onMachinePress with the machine name
 * when unlocked, or shows a locked popup when not. Download callbacks disable the button and drive
 * the sibling progress component until completion re-enables it.
 */
using UnityEngine;
using SmartLocalization;

namespace MelriRia{
	public class TurboSlotsLobbyMachineButton : MonoBehaviour {
		
		public tk2dUIItem button;
		public string machineName;
		/// <summary>
		/// Invoked with no null check, so it must be subscribed before an unlocked press; the lobby
		/// does this in its Awake.
		/// </summary>
		public System.Action<string> onMachinePress;
		public GameObject enabledState;
		public GameObject disabledState;
		public GameObject buttonCenterPlaceholder;
		
		private TurboSlotsLobbyStageDownloadProgress _downloadProgressComponent;
		private bool isUnlocked;
		private GameObject machineLockedPopupPrefab;
		private StageConfiguration _currStageConfiguration;
		
		void Awake () 
		{
			button.OnClick += onButtonPress;
			// Locked until updateLockState is first called.
			isUnlocked = false;
			enabledState.SetActive(isUnlocked);
			disabledState.SetActive(!isUnlocked);
			
			// The download methods require a TurboSlotsLobbyStageDownloadProgress on this same
			// object.
			_downloadProgressComponent = GetComponent<TurboSlotsLobbyStageDownloadProgress>();
		}
		
		private void onButtonPress()
		{
			// Showing the popup does not change isUnlocked, so exactly one of these two branches
			// runs per press.
			if(!isUnlocked)
				ShowMachineLockedPopup();
			
			if(isUnlocked)
				onMachinePress(machineName);
		}
		
		// Update is called once per frame
		void Update () {
			
		}
		
		/// <summary>
		/// Must run before updateLockState or a locked press, since both read
		/// _currStageConfiguration.
		/// </summary>
		public void init(GameObject machineLockedPopupPrefab, StageConfiguration stageConfiguration)
		{
			this.machineLockedPopupPrefab = machineLockedPopupPrefab;
			_currStageConfiguration = stageConfiguration;
		}
		
		public void updateLockState(int UserLevel)
		{
			// Example: requiredLevel 5 unlocks at level 5 and stays locked at level 4.
			isUnlocked = _currStageConfiguration.requiredLevel <= UserLevel;
			enabledState.SetActive(isUnlocked);
			disabledState.SetActive(!isUnlocked);
		}
		
		private void ShowMachineLockedPopup(){
			
			// The button stays disabled until the popup's OnPopupClosed re-enables it, so repeated
			// presses cannot stack popups.
			button.enabled = false;
			
			var machineLockedPopup = (GameObject) Instantiate(machineLockedPopupPrefab);
			machineLockedPopup.transform.parent = transform;

			var positionSave = buttonCenterPlaceholder.transform.position;
			positionSave.z -= 10f;
			machineLockedPopup.transform.position = positionSave;
			
			var machineLockedPopupComponent = machineLockedPopup.GetComponent<TurboSlotsLobbyMachineLockedPopup>();
			
			// Localizes the "LEVEL {0}" key, then formats the result with the required level.
			machineLockedPopupComponent.SetText(string.Format(LanguageManager.Instance.GetTextValue("LEVEL {0}"), _currStageConfiguration.requiredLevel));
			
			machineLockedPopupComponent.OnPopupClosed += OnMachineLockedPopupClose;
			
			machineLockedPopupComponent.Show();
		}
		
		private void OnMachineLockedPopupClose()
		{
			button.enabled = true;
		}


		public void setStageDownloadProgress(float progress){
			_downloadProgressComponent.SetProgress(progress);
		}
		
		public void onStageDownloadCompleted(bool downloadSucceeded, string resultString)
		{
			// Re-enables the button whether or not the download succeeded.
			button.enabled = true;
			_downloadProgressComponent.FinishDownloadSequence();
		}
		
		public void onStageDownloadStarted()
		{
			button.enabled = false;
			_downloadProgressComponent.StartDownloadSequence();
		}

		public void setStageDownloadStatus(bool isDownloading)
		{
			// Passing false does nothing; only true starts the download display.
			if (isDownloading)
			{
				onStageDownloadStarted();
			}
		}
	}
}
