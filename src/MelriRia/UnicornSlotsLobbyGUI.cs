/*
 * Drives a slot-machine lobby screen in which machine buttons sit in a vertical scroll area and
 * the button nearest the golden frame is shown large through WipeAnimator, whose callback also
 * sets whether the play button is visible. Each frame, unless a press-triggered scroll tween is
 * running, Update picks the nearest button and, when the user is not dragging, nudges the scroll
 * so that button's y lines up with the frame. Pressing a button instead tweens the scroll to
 * centre it. The scroll position is kept on a LobbyPersistentData object, and the overrides pass
 * balance, level, collect and stage-download calls from the base class on to the child components.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using SmartLocalization;


namespace MelriRia
{
    public class UnicornSlotsLobbyGUI : AbstractLobbyGUI
    {
        //buttons
        public tk2dUIItem openStoreButton;
        public tk2dTextMesh balanceText;
        /// <summary>
        /// Created in Awake from balanceText; every setBalance overload goes through it.
        /// </summary>
        private MelriRia.GUI.GUIBalanceComponent balance;
        public tk2dTextMesh levelLabel;
        public tk2dUIProgressBar levelProgress;
        public tk2dTextMesh levelProgressLabel;
        private MelriRia.GUI.GUILevelComponent levelComponent;
        public GameObject mainThemeImage;
        /// <summary>
        /// The machine currently shown in the large view, set by ShowMachine; it stays null until
        /// the first Update or press, so OnPlay needs it set.
        /// </summary>
        private UnicornSlotsLobbyMachineButton displayedMachineButton;
        public UnicornSlotsLobbyCollectButton collectButton;
        public tk2dUIItem settingsButton;
        public tk2dUIItem playButton;
        public GameObject TurboSlotsLobbyMachineButtonsHost;
        public GameObject _downloadFailedPopupPrefab;

        /// <summary>
        /// Keyed by each button's machineName; filled in Awake and used to route the stage download
        /// calls by stage name.
        /// </summary>
        Dictionary<string, UnicornSlotsLobbyMachineButton> machineButtons = new Dictionary<string, UnicornSlotsLobbyMachineButton>();
        UnicornSlotsLobbyPersistentData persistentData;
        public tk2dUIScrollableArea scrollableArea;
        public WipeAnimator wipeAnimator;
        public GameObject goldenFrame;
        /// <summary>
        /// True between swipe start and swipe end; while it is set, Update still changes the shown
        /// machine but does not snap the scroll.
        /// </summary>
        bool isDragging;
        /// <summary>
        /// True while a press-triggered scroll tween runs; Update skips all its work then, so it
        /// does not fight the tween.
        /// </summary>
        bool isAnimating;
        public GameObject stageDownloadPrefab;
        float scrollProgressVal = 0.0f;

	   private GoTween tween;
        
        /// <summary>
        /// The GoKit tween in TweenScrollToTarget animates this property by its name string, so
        /// renaming it breaks that tween; the setter also pushes each value to the scroll area.
        /// </summary>
        public float scrollProgressProp
        {
            get { return scrollProgressVal; }
            set
            {
                scrollProgressVal = value;
                scrollableArea.SetScrollPercentWithoutEvent(scrollProgressVal);
            }
        }

        void Awake()
        {
            balance = MelriRia.GUI.GUIBalanceComponent.Create(balanceText, gameObject);
            levelComponent = new MelriRia.GUI.GUILevelComponent(levelProgress, levelLabel, levelProgressLabel);

            // Looked up by name so that a scroll position stored on an existing object is reused;
            // a newly created one starts at 0.
            GameObject lobbyPersistentDataObject = GameObject.Find("LobbyPersistentData");
            if (lobbyPersistentDataObject == null)
            {
                lobbyPersistentDataObject = new GameObject("LobbyPersistentData");
                lobbyPersistentDataObject.AddComponent<UnicornSlotsLobbyPersistentData>();
            }

            persistentData = lobbyPersistentDataObject.GetComponent<UnicornSlotsLobbyPersistentData>();

            float scrollValue = 0.0f;

            var buttons = TurboSlotsLobbyMachineButtonsHost.GetComponentsInChildren<UnicornSlotsLobbyMachineButton>();
            foreach (var button in buttons)
            {
                var name = button.machineName;
                // Dictionary.Add throws if two buttons share a machineName.
                machineButtons.Add(name, button);
                button.onMachinePress += (UnicornSlotsLobbyMachineButton target, string machineName) =>
                    {
                        ShowMachine(target);
                        //prevent any scrolling while selecting a machine
                        scrollableArea.StopSwipeScrolling();

                        isAnimating = true;
                        // ShowMachine has just set displayedMachineButton to target, so this is
                        // the target's vertical offset from the frame.
                        var distance = goldenFrame.transform.position.y - displayedMachineButton.transform.position.y;

                        // Converts the world offset to a scroll fraction: with the frame at y 0,
                        // the button at y -150 and a content length of 1500, 150 / 1500 = 0.1 is
                        // added to the current value.
                        float val = scrollableArea.Value + distance / scrollableArea.ContentLength;
			   		    // isAnimating is cleared only in the completion callback, so Update stays
			   		    // idle for the whole 0.5 second tween.
			   		    TweenScrollToTarget(val, 0.5f, () => { isAnimating = false; });
                        // Stores the target rather than the current value, so the lobby reopens
                        // centred on the pressed machine.
                        persistentData._lastScrollAreaPosition = val;
                    };

                // Only stage buttons get a configuration; the other buttons have no required level
                // and stay unlocked.
                if (button.machineType == UnicornSlotsLobbyMachineButtonTypes.Stage)
                {
                    button.init(stageDownloadPrefab, GameConfig.data.getStageConfiguration(name));
                }
            }

            scrollValue = persistentData._lastScrollAreaPosition;

            scrollableArea.OnSwipeScrollEnd += onScrollRelease;
            scrollableArea.OnSwipeScrollStart += onScrollStart;

            // Restores the saved position before the first Update snaps to the nearest machine.
            scrollableArea.SetScrollPercentWithoutEvent(scrollValue);

            playButton.OnClick += OnPlay;

        }

        void ShowMachine(UnicornSlotsLobbyMachineButton machineButton)
        {
            // Set at once, even when the wipe itself is held back behind a running one.
            displayedMachineButton = machineButton;
            wipeAnimator.animate(machineButton, (displayedMachineButton) =>
            {
                // The lambda parameter hides the field and is the button WipeAnimator starts
                // showing. The callback is skipped when that button is already shown, which leaves
                // the play button as it was.
                if (displayedMachineButton.isLocked || displayedMachineButton.machineType == UnicornSlotsLobbyMachineButtonTypes.ComingSoon)
                {
                    playButton.gameObject.SetActive(false);
                }
                else
                {
                    playButton.gameObject.SetActive(true);
                }
            });
        }

        GoTween TweenScrollToTarget(float target, float duration, System.Action onAnimationComplete)
        {
            var config = new GoTweenConfig();
            // Tweens scrollProgressProp to an absolute target rather than a relative one, so every
            // frame goes through its setter.
            config.floatProp("scrollProgressProp", target, false);
            var scrollTween = new GoTween(this, duration, config, (a) => 
                {
                    onAnimationComplete();
                }
                );

            Go.addTween(scrollTween);

            return scrollTween;
        }

        void Start()
        {
            openStoreButton.OnClick += onOpenStorePress;
            collectButton.OnCollectPress += onCollectPress;
            settingsButton.OnClick += onSettingsPress;
            // Keeps the saved position in step with user scrolling.
            scrollableArea.OnScroll += scroll => persistentData._lastScrollAreaPosition = scroll.Value;
        }

        void OnPlay()
        {
            // Only unlocked stages launch and MoreGames opens more games; any other type, such as
            // ComingSoon, does nothing.
            if (displayedMachineButton.machineType == UnicornSlotsLobbyMachineButtonTypes.Stage)
            {
                if (!displayedMachineButton.isLocked)
                {
                    OnMachinePress(displayedMachineButton.machineName);
                }
            }
            else if (displayedMachineButton.machineType == UnicornSlotsLobbyMachineButtonTypes.MoreGames)
            {
                OnMoreGamesPress();
            }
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
            levelComponent.setScore(progress, level);
        }

        public override void setLevel(int level)
        {
            levelComponent.setLevel(level);
            // Each button compares the new level with its own required level; buttons without a
            // stage configuration ignore it.
            foreach (var button in machineButtons.Values)
            {
                button.updateLockState(level);
            }
        }

        public override void setCollectState(bool canCollect, string collectTimeString)
        {
            collectButton.Display(canCollect, collectTimeString);
            collectButton.setEnabled(canCollect);
        }

        public override void setBalance(long balance)
        {
            // Animates the balance change over a default of 1 second.
            this.balance.setBalance(balance, 1.0f);
        }

        public override void setBalanceImmediate(long balance)
        {
            this.balance.setImmediate(balance);
        }

        public override void setBalance(long balance, float duration)
        {
            this.balance.setBalance(balance, duration);
        }

        public override void shootCoinsAnimation()
        {
            Tools.ShootCoinsAt(collectButton.transform.position, balanceText.transform.position, 2.0f, 20, this);
        }

        public override void setStageDownloadProgress(string stageName, float progress)
        {
            // Indexing throws KeyNotFoundException for an unknown stage name, while
            // setStageDownloadStatus checks for the key first.
            machineButtons[stageName].setStageDownloadProgress(progress);
        }

        public override void onStageDownloadCompleted(string stageName, bool downloadSucceeded, string resultString)
        {
            // On failure the button is told only after the popup's callback runs, so its download
            // overlay stays up until then.
            if (!downloadSucceeded)
            {
                SetUIStatus(false);

                var popup = GameObject.Instantiate(_downloadFailedPopupPrefab) as GameObject;
                popup.transform.parent = this.transform;

                // Push it towards the camera so it's not behind the background sprite.
                var newPopupPosition = popup.transform.position;
                newPopupPosition.z -= 5;
                popup.transform.position = newPopupPosition;

                LobbyDownloadFailedPopup popupScript = popup.GetComponent<LobbyDownloadFailedPopup>();
                popupScript.Show(delegate
                                 {
                                     SetUIStatus(true);
                                     machineButtons[stageName].onStageDownloadCompleted(downloadSucceeded, resultString);
                                 });
                return;
            }

            // Success is passed on at once, which hides that stage's download overlay.
            machineButtons[stageName].onStageDownloadCompleted(downloadSucceeded, resultString);
        }

        public override void runStageLaunchAnimationSequence(string stageName, Action onComplete)
        {
            // Completes at once, with no animation.
            onComplete();
        }

        public override void runStageLockedAnimationSequence(string stageName, Action onComplete)
        {

        }

        public override void onStageDownloadStarted(string stageName)
        {
            machineButtons[stageName].onStageDownloadStarted();
        }

        public override void SetUIStatus(bool enabled)
        {

        }

        public void onScrollStart(tk2dUIScrollableArea scrollArea)
        {
            isDragging = true;
        }

        public void onScrollRelease(tk2dUIScrollableArea scrollArea)
        {
            isDragging = false;
            // Stops swipe momentum so the snapping in Update takes over as soon as isDragging is
            // false.
            scrollArea.StopSwipeScrolling();
        }

        public override void setStageDownloadStatus(string stageName, bool isDownloading)
        {
            // Unknown stage names are ignored here.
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

        void Update()
        {
            if (!isAnimating)
            {
                // Picks the button with the smallest 2D distance to the frame; on a tie the first
                // one enumerated wins.
                UnicornSlotsLobbyMachineButton buttonClosestToGoldenFrame = null;

                float closestToGoldenFrameDistance = float.MaxValue;
                foreach (var currentButton in machineButtons.Values)
                {
                    float distance = Vector2.Distance(currentButton.transform.position, goldenFrame.transform.position);
                    if (distance < closestToGoldenFrameDistance)
                    {
                        buttonClosestToGoldenFrame = currentButton;
                        closestToGoldenFrameDistance = distance;
                    }
                }

                // Called every frame; WipeAnimator returns at once when this button is already
                // shown.
                ShowMachine(buttonClosestToGoldenFrame);
                if (!isDragging)
                {
                    var distance = goldenFrame.transform.position.y - displayedMachineButton.transform.position.y;
                    
                    // Moves at most 200 world units per second toward alignment. At 60 fps the
                    // step is about 3.3, so an offset of -10 gives -3.3, and an offset of 1 is
                    // taken whole so the scroll does not overshoot.
                    float step = 200 * Time.deltaTime;
                    if (distance < 0)
                    {
                        step *= -1;
                    }
                    if (Math.Abs(distance) < Math.Abs(step))
                    {
                        step = distance;
                    }

                    // Uses the same world-to-fraction conversion as the press handler.
                    float val = scrollableArea.Value + step / scrollableArea.ContentLength;

                    scrollProgressProp = val;

                }
            }
        }
    }
}
