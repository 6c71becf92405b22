/*
 * Drives one machine tile in the lobby: it routes button presses either to a level-required popup
 * or outward through OnMachineButtonPress, greys the tile below its required level, passes the
 * level to an optional level marker, and plays download and launch sequences. Init must run before
 * UpdateLevelMarker or a locked press, because RequiredLevel and the popup prefab come from it.
 * Download and launch calls record a state and disable the button, so presses are blocked while
 * they run.
 */
using UnityEngine;
using System;
using System.Collections;
using SmartLocalization;

using MelriRia.GUI;

namespace MelriRia.GUI
{
	public class LegendSlotsLobbyMachinePanel : MonoBehaviour
	{
		enum State
		{
			CLOSED,
			OPENED,
			INITIALIZING,
			RUNNING
		}

		//Set from inspector
		public GameObject _backPanel;
		public PandaSlotsLobbyMachineButton _machineButton;
		public tk2dSprite _machineTitleText;
		public float _scrollAreaFocusPosition;
		
		/// <summary>
		/// Raised with the machine name only when the machine is not locked.
		/// </summary>
		public Action<string> OnMachineButtonPress;
		
		//Sent in parameters
		private GameObject _machineLockedPopupPrefab;
		private StageConfiguration _stageConfiguration;

		//Child Components
		private LegendSlotsLobbyStageDownloadProgress _downloadProgressBar;
		
		//Internals
		private State _machineState;
		/// <summary>
		/// Written from outside, by the lobby's level handling, not computed here.
		/// </summary>
		private bool _machineLocked;

		private int _requiredLevel;
		
		public bool MachineLocked
		{
			get { return _machineLocked;}
			set { _machineLocked = value;}
		}

		public string MachineName
		{
			get { return _machineButton.machineName; }
		}

		public int RequiredLevel
		{
			get { return _requiredLevel; }
			private set { _requiredLevel = value; }
		}
		
		private void Awake()
		{
			
			// Subscribing here routes every press through the lock check in OnMachinePress.
			_machineButton.onMachinePress += delegate(string name)
			{
				OnMachinePress(name);
			};
			// The progress bar must sit on the same GameObject, or the download methods will fail.
			_downloadProgressBar = GetComponent<LegendSlotsLobbyStageDownloadProgress>();
			
		}

		// Use this for initialization
		void Start()
		{
		}

		// Update is called once per frame
		void Update()
		{
		}

		public void Init(GameObject machineLockedPopupPrefab, StageConfiguration stageConfiguration)
		{
			_machineLockedPopupPrefab = machineLockedPopupPrefab;
			_stageConfiguration = stageConfiguration;
			RequiredLevel = _stageConfiguration.requiredLevel;
		}

		public void SetLevelMarkerRange(int minLevel, int maxLevel)
		{
			// Panels without a level marker component are skipped quietly.
			LegendSlotsLobbyLevelMarker marker = GetComponent<LegendSlotsLobbyLevelMarker>();
			if(marker != null)
			{
				marker.SetRange(minLevel, maxLevel);
			}
		}

		public void UpdateLevelMarker(int level)
		{
			LegendSlotsLobbyLevelMarker marker = GetComponent<LegendSlotsLobbyLevelMarker>();
			if(marker != null)
			{
				marker.SetLevel(level);
			}
			
			// Greys the button and title below the required level, and restores them once it is
			// reached.
			if(level < RequiredLevel)
			{
				SpriteRenderer renderer = _machineButton.GetComponent<SpriteRenderer>();
				// The button is grey at half alpha, while the title below uses the same grey but
				// stays opaque.
				Color color = new Color(0.67f, .67f, .67f, .5f);
				renderer.color = color;
				Color titleColor = new Color(.67f, .67f, .67f, 1.0f);
				_machineTitleText.color = titleColor;
			}
			else
			{
				_machineButton.GetComponent<SpriteRenderer>().color = Color.white;
				_machineTitleText.color = Color.white;
			}
		}

		private void OnMachinePress(string machineName)
		{
			if(MachineLocked)
			{
				ShowMachineLockedPopup();
			}
			else
			{
				if(OnMachineButtonPress != null)
				    OnMachineButtonPress(machineName);
			}
		}

		private IEnumerator WaitForAnimatorState(Animator animator, int layerIndex, string stateName)
		{
			// Checks once per frame; if the layer never reaches the named state, the caller waits
			// forever.
			while(!animator.GetCurrentAnimatorStateInfo(layerIndex).IsName(stateName))
				yield return null;
		}

		private IEnumerator LaunchStageCoroutine(string machineName, Action onComplete)
		{
			Animator machineButtonAnimator = _machineButton.GetComponent<Animator>();
			machineButtonAnimator.SetTrigger("CloseIconTrigger");
			// Waiting for ClosingIcon first makes sure the Idle that ends the wait comes after the
			// closing animation and is not the state the button had when the trigger was set.
			yield return StartCoroutine(WaitForAnimatorState(machineButtonAnimator, 0, "ClosingIcon"));
			yield return StartCoroutine(WaitForAnimatorState(machineButtonAnimator, 0, "Idle"));
			_machineButton.gameObject.SetActive(false);
			
			Animator gate01Animator = _backPanel.GetComponent<Animator>();
			gate01Animator.SetTrigger("CloseGateTrigger");
			// The gate states are looked up on layer 1, not layer 0 as for the button.
			yield return StartCoroutine(WaitForAnimatorState(gate01Animator, 1, "ClosingGate"));
			yield return StartCoroutine(WaitForAnimatorState(gate01Animator, 1, "GateClosed"));

			if(onComplete != null)
			{
				onComplete();
			}
		}
		
		
		public void SetButtonState(bool enabled)
		{
			_machineButton.button.enabled = enabled;
		}
		
		private void ShowMachineLockedPopup()
		{
			// The button is disabled while the popup is up, so repeated presses cannot stack
			// popups; the close callback enables it again.
			SetButtonState(false);
			GameObject machineLockedPopup = (GameObject)GameObject.Instantiate(_machineLockedPopupPrefab);
			machineLockedPopup.transform.parent = this.transform;
			Vector3 pos = this.transform.position;
			pos.z -= 5f; //move closer to camera to display overtop other objects
			machineLockedPopup.transform.position = pos;
			LegendSlotsLobbyMachineLockedPopup lockedPopupScript = machineLockedPopup.GetComponent<LegendSlotsLobbyMachineLockedPopup>();
			// Two localized strings on separate lines, the first formatted with RequiredLevel.
			lockedPopupScript.SetText(string.Format(LanguageManager.Instance.GetTextValue("LEVEL {0}"), RequiredLevel) + '\n' + LanguageManager.Instance.GetTextValue("REQUIRED TO PLAY"));
			lockedPopupScript.Show(delegate() {
				GameObject.Destroy(machineLockedPopup);
				_machineState = State.CLOSED;
				SetButtonState(true);
			});
		}

		//note: we do not need to do any preloading logic here (other than telling the download progress bar). Logic for cleaning up features and preloading features happens in the main lobby logic file.

		public void setStageDownloadProgress(float progress)
		{
			_downloadProgressBar.SetProgress(progress);
		}
		
		/// <summary>
		/// Resets the panel the same way whatever the outcome; on failure the lobby calls this only
		/// after its failure popup closes.
		/// </summary>
		public void onStageDownloadCompleted(bool downloadSucceeded, string resultString)
		{
			_machineState = State.CLOSED;
			SetButtonState(true);
			_downloadProgressBar.FinishDownloadSequence();
		}
		
		public void onStageDownloadStarted()
		{
			_machineState = State.INITIALIZING;
			SetButtonState(false);
			_downloadProgressBar.StartDownloadSequence();
		}
		
		/// <summary>
		/// The button is disabled here and not re-enabled by this sequence.
		/// </summary>
		public void runStageLaunchAnimationSequence(Action onComplete)
		{
			_machineState = State.RUNNING;
			SetButtonState(false);
			StartCoroutine(LaunchStageCoroutine(MachineName, onComplete));
		}
		
		public void runStageLockedAnimationSequence(Action onComplete)
		{
		}

		/// <summary>
		/// Only a start of downloading is acted on; false leaves the panel as it is.
		/// </summary>
		public void setStageDownloadStatus(bool isDownloading)
		{
			if(isDownloading)
			{
				onStageDownloadStarted();
			}
		}
	}
}
