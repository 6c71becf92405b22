/*
 * Runs the lobby screen: a horizontally scrolling row of machine buttons plus balance, level and
 * collect widgets. Awake builds the widgets, finds or creates a holder for the scroll position,
 * registers every child button by name and restores the saved scroll. Start wires the remaining
 * buttons and saves each scroll change to the holder. Each frame, Update scales and fades the
 * buttons by their distance from the focus placeholder and re-packs them around the nearest one.
 * Unless a drag or a press-triggered tween is under way, it also nudges the scroll so that the
 * nearest button settles on the focus point. Download events reach buttons by stage name.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace MelriRia
{
	public class PandaSlotsLobbyGUI : AbstractLobbyGUI
	{
		//Balance
		public tk2dUIItem openStoreButton;
		public tk2dTextMesh balanceText;
		private MelriRia.GUI.GUIBalanceComponent balanceComponent;

		//Level
		public tk2dTextMesh levelLabel;
		public tk2dUIProgressBar levelProgress;
		public tk2dTextMesh levelProgressLabel;
		private MelriRia.GUI.GUILevelComponent levelComponent;
		
		
		//Bottom Rows
		public PandaSlotsLobbyCollectButton collectButton;
		public tk2dUIItem settingsButton;
		
		public GameObject PandaSlotsLobbyMachineButtonsHost = null;

		public GameObject _downloadFailedPopupPrefab = null;

		/// <summary>
		/// Keys are machine names. Dictionary.Add throws on a duplicate key, so every child button
		/// needs a distinct machineName.
		/// </summary>
		private Dictionary<string, PandaSlotsLobbyMachineButton> machineButtons = new Dictionary<string, PandaSlotsLobbyMachineButton>();
        
		private PandaSlotsLobbyPersistentData _persistentData;

		/// <summary>
		/// The world-unit gap AlignButtons leaves between the edges of neighbouring buttons.
		/// </summary>
		private const float buttonsDistanceFactor = 30f;
		public tk2dUIScrollableArea scrollableArea;

		public GameObject rightArrow;
		public GameObject leftArrow;
		
		public GameObject focusObjectPlaceholder;
		/// <summary>
		/// isUserDragging stays true from swipe start to release and only skips auto-centering.
		/// isScrolling stays true while a press-triggered tween runs and makes Update return before
		/// auto-centering.
		/// </summary>
		private bool isUserDragging = false;
		private bool isScrolling = false;

		private float _scrollProgressProp = 0f;
		/// <summary>
		/// TweenScrollToTarget animates this property by its name string, so renaming it breaks
		/// that tween. The setter moves the scroll area without raising OnScroll.
		/// </summary>
		public float scrollProgressProp
		{
			get
			{
				return _scrollProgressProp;
			}
			set
			{
				_scrollProgressProp = value;
				scrollableArea.SetScrollPercentWithoutEvent(_scrollProgressProp);
			}
		}

		GoTween currentTween = null;

		void Awake()
		{
			balanceComponent = MelriRia.GUI.GUIBalanceComponent.Create(balanceText, gameObject);
			levelComponent = new MelriRia.GUI.GUILevelComponent(levelProgress, levelLabel, levelProgressLabel);
			
			// The holder is found by object name so that a position stored earlier can be reused.
			// A new one is created only when none exists.
			GameObject persistentData = GameObject.Find("LobbyPersistentData");    
	        if (persistentData == null)
	        {
	            persistentData = new GameObject("LobbyPersistentData");
	            persistentData.AddComponent<PandaSlotsLobbyPersistentData>(); 
	        }
	        _persistentData = persistentData.GetComponent<PandaSlotsLobbyPersistentData>();      

			float scrollAreaProgress = 0;

			// Only active children are collected, because the include-inactive argument isn't
			// passed.
			PandaSlotsLobbyMachineButton[] buttons = PandaSlotsLobbyMachineButtonsHost.GetComponentsInChildren<PandaSlotsLobbyMachineButton>();
	            foreach(PandaSlotsLobbyMachineButton button in buttons)
	            {
		            string machineName = button.machineName;
		            machineButtons.Add(machineName, button);
					// Presses go to the overload that takes a string, which scrolls to the button
					// first. The overload that takes a button object performs the actual action.
					button.onMachinePress += OnMachineButtonPress;	
					
					// Only Machine buttons receive a stage configuration. MoreGames and ComingSoon
					// buttons are registered only for presses and layout.
					if(button.buttonType == PandaSlotsLobbyMachineButton.ButtonType.Machine)
						button.init(GameConfig.data.getStageConfiguration(machineName));
						
				}

					scrollAreaProgress = _persistentData._lastScrollAreaPosition;
                    scrollableArea.OnSwipeScrollEnd += onScrollRelease;
                    scrollableArea.OnSwipeScrollStart += onScrollStart;
                    // This runs before Start subscribes to OnScroll, and it raises no event
                    // anyway, so the restored value isn't written back.
                    scrollableArea.SetScrollPercentWithoutEvent(scrollAreaProgress);

		}
		void Start()
		{
		
			openStoreButton.OnClick += onOpenStorePress;
			collectButton.OnCollectPress += onCollectPress;
			settingsButton.OnClick += onSettingsPress;
            // Every scroll stores the value for a later Awake to restore and refreshes the arrow
            // hints.
            scrollableArea.OnScroll += (scroll) => {
			_persistentData._lastScrollAreaPosition = scroll.Value;
			
				setScrollArrows(scroll.Value);
				};
			setScrollArrows(_persistentData._lastScrollAreaPosition);
		}
		
		
		private void setScrollArrows(float value)
		{
			// A particle is emitted on the left arrow whenever the scroll isn't at 0 and on the
			// right arrow whenever it isn't at 1. At exactly 0, only the right arrow emits.
			if(value>0)
				leftArrow.particleSystem.Emit(1);
			if(value<1)
				rightArrow.particleSystem.Emit(1);
		}
		
		void onCollectPress()
        {
			OnCollectPress();
        }

		void onSettingsPress()
		{
			OnSettingsPress();
		}

		void onMoreGamesPress()
		{
			OnMoreGamesPress();
		}

		public override void setLevelProgress(int level, long progress)
		{
			// setScore takes progress first and level second, the reverse of this method's
			// parameters.
			levelComponent.setScore(progress, level);
		}
		
		public override void setLevel(int level)
		{
			levelComponent.setLevel(level);

			//Update Machine button state
			foreach (PandaSlotsLobbyMachineButton button in machineButtons.Values)
			{
				if (button.buttonType == PandaSlotsLobbyMachineButton.ButtonType.Machine)
				{
					button.updateLockState(level);
				}
			}
		}

		public override void setCollectState(bool canCollect, string collectTimeString)
		{
			// Both the label and the clickability follow canCollect, so the button can be pressed
			// only while a bonus is available.
			collectButton.Display(canCollect, collectTimeString);
			collectButton.setEnabled(canCollect);
		}

		public override void setBalance(long balance)
		{
			balanceComponent.setBalance(balance, 1);
		}
		
		public override void setBalanceImmediate(long balance) 
		{
			balanceComponent.setImmediate(balance);
		}
		
		
		public override void setBalance(long balance, float duration)
		{
			balanceComponent.setBalance(balance, duration);
		}

		public override void shootCoinsAnimation()
		{
			Tools.ShootCoinsAt(collectButton.transform.position, balanceText.transform.position, 2f, 20, this);
		}

		public override void setStageDownloadProgress(string stageName, float progress)
		{
			// stageName must be a registered machine name, or the indexer throws
			// KeyNotFoundException.
			machineButtons[stageName].setStageDownloadProgress(progress);
		}

		public override void onStageDownloadCompleted(string stageName, bool downloadSucceeded, string resultString)
		{
			// On failure, the button's completion handling is deferred until the failure popup's
			// callback runs.
			if (!downloadSucceeded)
			{
				SetUIStatus(false);
				GameObject popupGameObject = (GameObject)Instantiate(_downloadFailedPopupPrefab);
				popupGameObject.transform.parent = transform;
				Vector3 position = popupGameObject.transform.position;
				position.z -= 10;
				popupGameObject.transform.position = position;
				LobbyDownloadFailedPopup popup = popupGameObject.GetComponent<LobbyDownloadFailedPopup>();
				popup.Show( () => {
					SetUIStatus(true);
					machineButtons[stageName].onStageDownloadCompleted(downloadSucceeded, resultString);
				});
			} else
			{
				machineButtons[stageName].onStageDownloadCompleted(downloadSucceeded, resultString);
			}
		}

		public override void runStageLaunchAnimationSequence(string stageName, System.Action onComplete)
		{
			// The launch has no animation, so the callback runs synchronously.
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
			// Unknown stage names are ignored here, unlike in the other download methods.
			if(!machineButtons.ContainsKey(stageName))
			{
				return;
			}
			machineButtons[stageName].setStageDownloadStatus(isDownloading);
			
		}
		
		void onMachineButtonPress(PandaSlotsLobbyMachineButton machineButton)
		{
			Debug.Log(machineButton.buttonType);
			// ComingSoon buttons match neither branch, so pressing them does nothing.
			if(machineButton.buttonType == PandaSlotsLobbyMachineButton.ButtonType.MoreGames)
			{
				OnMoreGamesPress();
			}
			else if (machineButton.buttonType == PandaSlotsLobbyMachineButton.ButtonType.Machine)
			{
				OnMachinePress(machineButton.machineName);
			}

		}

		void onOpenStorePress()
		{
			OnOpenStore ();
		}
		
		public void onScrollStart(tk2dUIScrollableArea scrollArea)
		{
            isUserDragging = true;
		}
	
		public void onScrollRelease(tk2dUIScrollableArea scrollArea)
		{
			isUserDragging = false;
			
			// Stopping the swipe inertia on release lets the auto-centering in Update take over
			// from where the finger left off.
			scrollArea.StopSwipeScrolling();
		}
        
        /// <summary>
        /// The distance is measured in x and y only, since the positions convert to Vector2. The
        /// result is null only when no buttons are registered.
        /// </summary>
        private PandaSlotsLobbyMachineButton GetMachineButtonClosestToCenter()
        {
			PandaSlotsLobbyMachineButton machineInFocus = null;
			float minDistance = float.MaxValue;
			foreach(var machine in machineButtons.Values)
			{
				float distance = Vector2.Distance(machine.transform.position, focusObjectPlaceholder.transform.position);
				if(distance < minDistance)
				{
					machineInFocus = machine;
					minDistance = distance;
				}
			}
			return machineInFocus;
		}
		
		GoTween TweenScrollToTarget(float target, float duration, System.Action onAnimationComplete)
		{
			var config = new GoTweenConfig()
				.addTweenProperty(new FloatTweenProperty("scrollProgressProp", target));
			
			var tween = new GoTween(this, duration, config, (a) => {
				onAnimationComplete();
				});

			Go.addTween(tween);
			return tween;
		}
		
		/// <summary>
		/// First aligns each button's top edge with the placeholder's top edge. Then it packs the
		/// buttons on either side of the focus button outward, edge to edge with a 30-unit gap. For
		/// example, if the focus button's max x is 100 and the next button's half width is 80, that
		/// button is centred at 100 + 80 + 30 = 210, and the next one starts after 290.
		/// </summary>
		private void AlignButtons()
		{
			List<PandaSlotsLobbyMachineButton> rightButtons = new List<PandaSlotsLobbyMachineButton>();
			List<PandaSlotsLobbyMachineButton> leftButtons = new List<PandaSlotsLobbyMachineButton>();
			var buttonInFocus = GetMachineButtonClosestToCenter();

			foreach(var button in machineButtons.Values)
			{
				Vector3 buttonPosition = button.transform.position;
				buttonPosition.y += focusObjectPlaceholder.renderer.bounds.max.y - button.getBounds().max.y;
				button.transform.position = buttonPosition;
				// The focus button is matched by name and stays where it is as the anchor.
				if(button.machineName == buttonInFocus.machineName)
				{
					continue;
				}
				float delta = button.transform.position.x - buttonInFocus.transform.position.x;
				if(delta > 0 )
				{
					rightButtons.Add(button);
				} else
				{
					leftButtons.Add(button);
				}
			}

			// Packing walks outward from the focus button, so both lists must run nearest first.
			// Right buttons keep enumeration order, and left buttons are reversed, which gives
			// nearest first when enumeration runs left to right.
			leftButtons.Reverse();
			
			float maxX = buttonInFocus.getBounds().max.x;
			foreach(var button in rightButtons)
			{
				Vector3 buttonPosition = button.transform.position;
				buttonPosition.x = maxX + button.getBounds().extents.x + buttonsDistanceFactor;
				button.transform.position = buttonPosition;
				maxX = button.getBounds().max.x;
			}
			
			float minX = buttonInFocus.getBounds().min.x;
			foreach(var button in leftButtons)
			{
				Vector3 buttonPosition = button.transform.position;
				buttonPosition.x = minX - button.getBounds().extents.x - buttonsDistanceFactor;
				button.transform.position = buttonPosition;
				minX = button.getBounds().min.x;
			}
			
		}

		// Update is called once per frame
		void Update () 
		{

			foreach(PandaSlotsLobbyMachineButton machine in machineButtons.Values)
			{
				float distance = Vector2.Distance(machine.transform.position, focusObjectPlaceholder.transform.position);
				float targetScale = 1;

				// The scale is 1 at the focus point and drops by 1 for every 1024 units, reaching
				// the 0.6 floor at about 410 units. At a distance of 200 it is 0.805.
				targetScale = 1f - distance/1024;

				targetScale = Mathf.Clamp(targetScale, 0.6f, 1f);

				machine.transform.localScale = new Vector3(targetScale, targetScale, targetScale);

				GameObject glow = machine.glowingFrame;
				tk2dSprite sprite = glow.GetComponent<tk2dSprite>();
				Color color = sprite.color;
				Color newColor = color;
				
				// The glow fades faster than the scale: alpha is 1 at the focus point, 0.75 at 64
				// units and 0 at 256 units.
				newColor.a = 1f - distance/256;

				sprite.color = newColor;
			}
			// Layout runs after scaling, so the packing uses this frame's bounds.
			AlignButtons();
			
			if(isScrolling)
			{
				return;
			}
			if(!isUserDragging)
			{
				var focusMachine = GetMachineButtonClosestToCenter();
				float deltaX = focusMachine.transform.position.x - focusObjectPlaceholder.transform.position.x;
				// Auto-centering moves at most 200 world units per second and snaps exactly once
				// the remaining gap is smaller than one step. Dividing by ContentLength turns
				// world units into a scroll fraction. For example, at 50 fps a step is 4 units, so
				// with a ContentLength of 2000 the scroll value grows by 0.002.
				float deltaScrollX = 200 * Time.deltaTime;
				if(deltaX < 0)
					deltaScrollX *= -1;
				if(Math.Abs(deltaX) < Math.Abs(deltaScrollX))
				{
					deltaScrollX = deltaX;
				}
				float sc = scrollableArea.Value + deltaScrollX / scrollableArea.ContentLength;
				scrollProgressProp = sc;
			}
		}
		
		bool IsMachineButtonInFocus(PandaSlotsLobbyMachineButton machineButton)
		{
			float delta = Mathf.Abs(machineButton.transform.position.x - focusObjectPlaceholder.transform.position.x);

			// A button within 5 units of the focus point counts as centred.
			return delta < 5f ;
		}

		void OnMachineButtonPress(string name)
		{
			scrollableArea.StopSwipeScrolling();


			// Blocks auto-centering until the half-second tween finishes.
			isScrolling = true;



			//desiredScrollPos  is screen center perspective
			float delta = machineButtons[name].gameObject.transform.position.x - focusObjectPlaceholder.transform.position.x;
			// For example, a button 300 units right of focus with a ContentLength of 3000 gives a
			// target of the current value + 0.1.
			float scroll = scrollableArea.Value + delta / scrollableArea.ContentLength;
			
			TweenScrollToTarget(scroll, 0.5f, () =>{
				isScrolling = false;
			} );

			// The focus check uses the position from before the tween moves it. Pressing an
			// off-centre button therefore only scrolls to it, and a press on a button already
			// centred triggers its action.
			if(IsMachineButtonInFocus(machineButtons[name])) {

				onMachineButtonPress(machineButtons[name] );

			}

		}
	}
}
