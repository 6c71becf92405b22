/*
 * Represents one lobby button, identified by machineName and typed as a machine, more-games or
 * coming-soon button. Clicks on its tk2d item are forwarded as the machine name through
 * onMachinePress. Machine buttons find a download-progress component in Awake and relay download
 * start, progress and completion to it. The button stays disabled from download start until
 * completion. getBounds supplies the visible state's renderer bounds that the lobby uses for
 * layout and centring.
 */
using UnityEngine;

namespace MelriRia
{
	public class PandaSlotsLobbyMachineButton : MonoBehaviour 
	{
		public tk2dUIItem button;
		public string machineName;
		
		public System.Action<string> onMachinePress;
		
		public GameObject enabledState;

	

		public GameObject buttonCenterPlaceholder;
		public ButtonType buttonType;
		
		public GameObject glowingFrame;
		
		public enum ButtonType
		{
			Machine,
			MoreGames,
			ComingSoon
		}
		
		private PandaSlotsLobbyStageDownloadProgress _stageDownloadProgress;
		private bool _StageAlreadyDownloaded;
		
		void Awake()
		{
			// onMachinePress must be assigned before the first click, because invoking a null
			// delegate throws.
			button.OnClick += onButtonPress;
			_StageAlreadyDownloaded = false;
			// The download methods below require a Machine button, because _stageDownloadProgress
			// stays null for other types.
			if(buttonType == ButtonType.Machine)
				_stageDownloadProgress = GetComponent<PandaSlotsLobbyStageDownloadProgress>();
		}
		
		void onButtonPress()
		{
			onMachinePress(machineName);
		}

		void Update()
		{
		}

		void Start()
		{
		}

		private StageConfiguration _stageConfiguration;
		
		public void init(StageConfiguration stageConfiguration)
		{
			_stageConfiguration = stageConfiguration;
		}
		
		public void updateLockState(int UserLevel)
		{
		}

		private void ShowMachineLockedPopup()
		{
		}
		
		private void OnMachineLockedPopupClose()
		{
			button.enabled = true;
		}

		public void setStageDownloadProgress(float progress)
		{
			_stageDownloadProgress.SetProgress(progress);
		}
		
		public void onStageDownloadCompleted(bool downloadSucceeded, string resultString)
		{
			// The button is re-enabled whether or not the download succeeded.
			button.enabled = true;
			_stageDownloadProgress.FinishDownloadSequence();
		}
		
		public void onStageDownloadStarted()
		{
			// Starts the download display and blocks presses until onStageDownloadCompleted
			// re-enables the button.
			button.enabled = false;
			_stageDownloadProgress.StartDownloadSequence();
		}
		
		public void setStageDownloadStatus(bool isDownloading)
		{
			// A false value does nothing here; the display is cleared only by
			// onStageDownloadCompleted.
			if(isDownloading)
			{
				onStageDownloadStarted();
			}
		}

		public Bounds getBounds()
		{
			// The bounds of the enabledState renderer drive the lobby's top alignment and
			// edge-to-edge packing.
			return enabledState.renderer.bounds;
		}
	}
}
