/*
 * A lobby tile for one machine: a tap raises onMachinePress with the button and its name, and
 * updateLockState compares the stage configuration's required level with the user level.
 * createBigThemePrefab builds the large view, either a locked variant that shows the required
 * level or an open one with a download overlay as a child. Download calls update the
 * isDownloadInProgress flag and go to that overlay once it exists. init must run before
 * updateLockState has any effect, so buttons without it stay unlocked as set in Awake.
 */
using UnityEngine;
using System;
using SmartLocalization;

namespace MelriRia
{
	public class UnicornSlotsLobbyMachineButton : MonoBehaviour
	{
		public tk2dUIItem button;

		public string machineName;

		/// <summary>
		/// Raised with this button and its machineName on each tap; the lobby subscribes in its
		/// Awake.
		/// </summary>
		public Action<UnicornSlotsLobbyMachineButton, String> onMachinePress;

		public GameObject enabledState;
		public GameObject disabledState;

		private UnicornSlotsLobbyStageDownload stageDownloader;

		/// <summary>
		/// Set true in Awake; only updateLockState, with a stage configuration present, changes it.
		/// </summary>
		private bool _isUnlocked;

		public UnicornSlotsLobbyMachineButtonTypes machineType;

		public tk2dTextMesh levelLabel;
		private bool isDownloadInProgress = false;

		public GameObject bigThemeLockedPrefab;
		public GameObject bigThemeOpenPrefab;
		/// <summary>
		/// Chooses which prefab createBigThemePrefab instantiates.
		/// </summary>
		public GameObject bigThemePrefab
		{
			get
			{
				if (_isUnlocked)
				{
					return bigThemeOpenPrefab;
				}
				return bigThemeLockedPrefab;
			}
		}

		private StageConfiguration _stageConfiguration;
		private GameObject _stageDownloadPrefab;

		public bool isLocked
		{
			get
			{
				return !_isUnlocked;
			}
		}

		void Awake()
		{
			button.OnClick += onButtonPress;
			
			_isUnlocked = true;
			if (enabledState != null)
			{
				enabledState.SetActive(_isUnlocked);
			}
			if (disabledState != null)
			{
				disabledState.SetActive(!_isUnlocked);
			}
		}

		void onButtonPress()
		{
			onMachinePress(this, machineName);
		}

		/// <summary>
		/// Tweens only the alpha and keeps the renderer's current RGB; onCompletion is called
		/// without a null check.
		/// </summary>
		void Fade(SpriteRenderer target, float duration, float newAlpha, System.Action onCompletion)
		{
			var config = new GoTweenConfig();
			config.setEaseType(GoEaseType.SineIn);
			config.colorProp("color", new Color(target.color.r, target.color.g, target.color.b, newAlpha), false);
			
			var tween = new GoTween(target, duration, config, a => 
				{
					onCompletion();
				});
			Go.addTween(tween);
		}

		public GameObject createBigThemePrefab()
		{
			// Each call makes a new instance, which is returned to the caller.
			var result = GameObject.Instantiate(bigThemePrefab) as GameObject;

			if (machineType == UnicornSlotsLobbyMachineButtonTypes.Stage)
			{
				if (isLocked)
				{
					tk2dTextMesh[] texts = result.GetComponentsInChildren<tk2dTextMesh>();
					// {0} is filled with the required level, so 12 gives level 12 in every text
					// mesh of the prefab.
					string text = LanguageManager.Instance.GetTextValue("THIS MACHINE UNLOCKS AT LEVEL {0}");

					foreach (var tmesh in texts)
					{
						tmesh.text = string.Format(text, _stageConfiguration.requiredLevel);
					}
				}
				else
				{
					GameObject stageDownload = GameObject.Instantiate(_stageDownloadPrefab) as GameObject;
					// Replaces any earlier overlay reference, so progress calls reach the newest
					// theme instance.
					stageDownloader = stageDownload.GetComponent<UnicornSlotsLobbyStageDownload>();
					stageDownload.transform.parent = result.transform;
					stageDownload.transform.position = Vector3.zero + new Vector3(0, 0, -1);
					stageDownload.transform.localPosition = Vector3.zero + new Vector3(0, 0, -1);

					// When a download is already running while this view is built, the overlay
					// sequence starts so it is visible.
					if (isDownloadInProgress)
					{
						stageDownloader.StartDownloadSequence();
					}
				}
			}

			return result;
		}

		public void init(GameObject stageDownloadPrefab, StageConfiguration stageConfiguration)
		{
			_stageDownloadPrefab = stageDownloadPrefab;
			_stageConfiguration = stageConfiguration;
		}

		public void updateLockState(int UserLevel)
		{
			if (_stageConfiguration != null)
			{
				// Meeting the level unlocks the stage: a required level of 10 is unlocked at user
				// level 10 and locked at 9.
				_isUnlocked =  _stageConfiguration.requiredLevel <= UserLevel;
				enabledState.SetActive(_isUnlocked);
				disabledState.SetActive(!_isUnlocked);

				levelLabel.text = _stageConfiguration.requiredLevel.ToString();
			}
		}

		public void setStageDownloadProgress(float progress)
		{
			if (this.stageDownloader != null)
			{
				stageDownloader.SetProgress(progress);
			}
		}

		public void onStageDownloadCompleted(bool downloadSucceeded, string resultString)
		{
			this.isDownloadInProgress = false;
			if (stageDownloader != null)
			{
				stageDownloader.FinishDownloadSequence();
			}
		}

		public void onStageDownloadStarted()
		{
			this.isDownloadInProgress = true;
			if (stageDownloader != null)
			{
				stageDownloader.StartDownloadSequence();
			}
		}

		public void setStageDownloadStatus(bool isDownloading)
		{
			this.isDownloadInProgress = isDownloading;
			// Passing false only clears the flag; the overlay is not hidden.
			if (isDownloading)
			{
				onStageDownloadStarted();
			}
		}
	}
}
