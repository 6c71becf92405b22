/*
 * Connects the slot machine's on-screen buttons to public events, and shows bet, win, balance,
 * level, jackpot and free-spin values in labels and effects. Awake builds the level and balance
 * helpers. Start subscribes the button callbacks, using the virtual initSpinButton hook for the
 * spin button. Each press is forwarded to the matching event, and the owner drives button states
 * back through the public setters. The isInSpin and showCollect fields are shared by
 * setButtonsToInSpinState and setCollectState, so the collect button becomes enabled only once the
 * machine is both out of a spin and allowed to collect.
 */
using System;
using MelriRia.GUI;
using MelriRia;
using System.Collections;
using UnityEngine;


public class MachineGUI : MonoBehaviour {

	public SpinButton spinButton;
	public tk2dUIItem reelsSpinButton;
    public tk2dUIItem moreGamesButton;
    public tk2dUIItem openStoreButton;
    public tk2dUIItem settingsButton;
    public tk2dUIItem menuButton;
    public TurboSlotsLobbyCollectButton collectButton;
    public tk2dTextMesh winLabel;
    public tk2dTextMesh balanceLabel;
    public GameObject freeSpinsContainer, SparkelsOnFreeSpinsContainer;
	public tk2dTextMesh freeSpinsAmount;
	public tk2dTextMesh levelLabel;
	public tk2dTextMesh scoreLabel;
	public GameObject jackpotBar;
	public tk2dTextMesh jackpotLabel;
    public tk2dTextMesh betLabel;
	public tk2dTextMesh totalBetLabel;
	public tk2dUIItem betUpButton, betDownButton, maxBetButton;
	public tk2dUIItem FBButton;
	public GameObject SparkelsOnBetUpObject;
	public tk2dUIProgressBar scoreProgressBar;
	LocalisedText moreGamesButtonText;
	/// <summary>
	/// These are plain Action fields that are invoked directly, not events; MachineGUIVertical also
	/// invokes them from its own toggle handler.
	/// </summary>
	public Action onAutoSpin;
	public Action onAutoSpinStopped;

	/// <summary>
	/// Records the last value passed to setButtonsToInSpinState, so setCollectState knows whether
	/// it may enable the collect button at once.
	/// </summary>
	bool 		isInSpin;
	/// <summary>
	/// Holds the last canCollect value, so leaving the spin state re-enables collect only when
	/// collecting was allowed.
	/// </summary>
	bool 		showCollect;
	/// <summary>
	/// One-shot flag: only the first SpinPressed asks the spin button to capture its text
	/// positions.
	/// </summary>
	bool		showSpinButtonText = true;
	/// <summary>
	/// While this is true, entering a spin leaves the spin buttons enabled instead of disabling
	/// them.
	/// </summary>
	bool 		isAutoSpinInProgress = false;
	/// <summary>
	/// Holds the last positive win that spawned a sparkle effect, so repeating the same value
	/// spawns nothing new.
	/// </summary>
	long		lastwinAmount = 0;

	MachineSettings currentSettings;
	GUILevelComponent levelComponent;
	GUIBalanceComponent balance;

	public delegate void						betUpPressed();
	public delegate void						betDownPressed();
	public delegate void						maxBetPressed();
	public delegate void						spinPressed();
	public delegate void						collectPressed();
	public delegate void						infoPressed();
	public delegate void						moreGamesPressed();
	public delegate void						openStorePressed();
	public delegate void						settingsPressed();


	public event betUpPressed			onBetUpPressed;
	public event betDownPressed			onBetDownPressed;
	public event maxBetPressed			onMaxBetPressed;
	public event spinPressed			onSpinPressed;
	/// <summary>
	/// onCollectPressed and onInfoPressed reuse the spinPressed delegate type, and
	/// onOpenStorePressed reuses moreGamesPressed; every delegate here is parameterless and void,
	/// so only the type name differs.
	/// </summary>
	public event spinPressed			onCollectPressed;
	public event spinPressed			onInfoPressed;
	public event moreGamesPressed		onMoreGamesPressed;
	public event moreGamesPressed		onOpenStorePressed;
	public event settingsPressed		onSettingsPressed;

	// Use this for initialization
	void Awake () {
		// Built in Awake rather than Start so that setScore, setLevel and the balance setters
		// already work when other objects call them from their own Start.
		levelComponent = new GUILevelComponent (scoreProgressBar, levelLabel, scoreLabel);
		balance = GUIBalanceComponent.Create (balanceLabel, gameObject);
		moreGamesButtonText = moreGamesButton.GetComponentInChildren<LocalisedText> ();
	}

	/// <summary>
	/// Virtual so a subclass can call base.Start and then add its own handlers; the spin button
	/// wiring goes through the initSpinButton hook.
	/// </summary>
	protected virtual void Start(){
		initSpinButton ();
		reelsSpinButton.OnClick += SpinPressed;
		moreGamesButton.OnClick += MoreGamesPressed;
		openStoreButton.OnClick += OpenStorePressed;
		settingsButton.OnClick += SettingsPressed;
		// The menu and FB buttons react on OnDown, so they fire as soon as the press begins rather
		// than on release.
		menuButton.OnDown += MenuPressed;
		FBButton.OnDown += FBPressed;
		betUpButton.OnClick += betUpPress;
		betDownButton.OnClick += betDownPress;
		if (maxBetButton != null) {
			maxBetButton.OnClick += maxBetPress;
		}
		collectButton.OnCollectPress += onCollectPress;
		// Resetting to 0 makes the first positive win spawn sparkles.
		lastwinAmount = 0;

	}

	/// <summary>
	/// Virtual so a subclass can subscribe only onSpin and leave out the hold-to-auto callback.
	/// </summary>
	protected virtual void initSpinButton () {
		spinButton.onSpin += SpinPressed;
		spinButton.onAutoSpin += OnAutoSpin;
	}

	void OnAutoSpin(){
		onAutoSpin ();
	}

	void stopAutoSpin(){
		onAutoSpinStopped ();
	}

	public virtual void showAutoSpin () {
		isAutoSpinInProgress = true;
		spinButton.ShowAutoSpin ();
	}
	public virtual void disableAutoSpin () {
		isAutoSpinInProgress = false;
		spinButton.StopAutoSpin ();
	}

	/// <summary>
	/// Entering a spin disables the spin buttons only when no auto-spin runs and either the machine
	/// is CASCADE or enableStopSpin is false. For example, a non-cascade spin with enableStopSpin
	/// true keeps both spin buttons clickable. Store, settings, more games, the bet buttons and
	/// collect are always disabled during a spin. Leaving the spin enables all of them, and collect
	/// too if showCollect is set.
	/// </summary>
	public virtual void setButtonsToInSpinState (bool isInSpin, MachineType machineType, bool enableStopSpin) {
		this.isInSpin = isInSpin;
		if (isInSpin) {
			if (!isAutoSpinInProgress) {
				if (machineType == MachineType.CASCADE || !enableStopSpin) {
					Tools.disableButton (spinButton.UIButton, "Bt_spin00");
					Tools.disableButton (reelsSpinButton);
				}
			}

			Tools.disableButton (openStoreButton, "Bt_buy00");
			Tools.disableButton (settingsButton, "Bt_settings-00");
			Tools.disableButton(moreGamesButton,"Bt_more_games-00");

			Tools.disableButton (betDownButton, "Bt_minus-00");
			Tools.disableButton (betUpButton, "Bt_plus-00");
			Tools.disableButton (maxBetButton, "Bt_max_bet-00");

			collectButton.setEnabled (false);
		} else {
			Tools.enableButton (spinButton.UIButton, "Bt_spin01");
			Tools.enableButton (reelsSpinButton);
			
			Tools.enableButton (openStoreButton, "Bt_buy01");
			Tools.enableButton (settingsButton, "Bt_settings-01");
			Tools.enableButton (moreGamesButton, "Bt_more_games-01");
			
			Tools.enableButton (betDownButton, "Bt_minus-01");
			Tools.enableButton (betUpButton, "Bt_plus-01");
			Tools.enableButton (maxBetButton, "Bt_max_bet-01");
			
			if (showCollect) {
				collectButton.setEnabled (true);
			}
		}
	}
	public void DisableSpinButton() {
		Tools.disableButton (spinButton.UIButton, "Bt_spin00");
		Tools.disableButton (reelsSpinButton);
	}

	public void EnableSpinButton() {
		Tools.enableButton (spinButton.UIButton, "Bt_spin01");
		Tools.enableButton (reelsSpinButton);
	}

	/// <summary>
	/// The collect button's display updates immediately, but while a spin is running its enabled
	/// state waits in showCollect until setButtonsToInSpinState(false) is called.
	/// </summary>
	public void setCollectState(bool canCollect, string collectTimeString){
		showCollect = canCollect;
		collectButton.Display (canCollect, collectTimeString);
		if (!isInSpin) {
			collectButton.setEnabled(canCollect);
		}
	}

	
	public void setBetDownButtonState(bool enabled){
		if (enabled)
			Tools.enableButton (betDownButton, "Bt_minus-01");
		else
			Tools.disableButton (betDownButton, "Bt_minus-00");
	}
	
	public void setBetUpButtonState(bool enabled){
		if (enabled)
			Tools.enableButton (betUpButton, "Bt_plus-01");
		else
			Tools.disableButton (betUpButton, "Bt_plus-00");

	}
	
	public void setMaxBetButtonState(bool enabled){
		if (enabled)
			Tools.enableButton (maxBetButton, "Bt_max_bet-01");
		else
			Tools.disableButton (maxBetButton, "Bt_max_bet-00");
	}

	/// <summary>
	/// The sparkle prefab is loaded once, placed at the bet-up sprite and parented under this
	/// object; later calls only reactivate the existing instance.
	/// </summary>
	public void showNewMaxBet() {
		if (SparkelsOnBetUpObject == null) {
			GameObject sparkelsEefect = (GameObject)Resources.Load ("Prefabs/Effect/SparkelsOnBetUp");
			SparkelsOnBetUpObject = (GameObject)GameObject.Instantiate (sparkelsEefect);
			SparkelsOnBetUpObject.gameObject.transform.position=betUpButton.GetComponentInChildren<tk2dSprite>().gameObject.transform.position;
			SparkelsOnBetUpObject.transform.parent=this.transform;
		}
		if (SparkelsOnBetUpObject != null) {
			SparkelsOnBetUpObject.gameObject.SetActive(true);
		}
	}

	public void destroySparklesOnBet() {
		if (SparkelsOnBetUpObject != null) {
			UnityEngine.Object.Destroy(SparkelsOnBetUpObject);
			// Clearing the reference makes the next showNewMaxBet create a fresh instance.
			SparkelsOnBetUpObject=null;
		}
	}

	/// <summary>
	/// The sparkle container is created lazily as a sibling of freeSpinsContainer, with the same
	/// local scale and a z 0.1 lower. A positive count, for example 3, shows "3" in the counter,
	/// hides the spin button and starts emission. A count of 0 or below restores the spin button
	/// and stops emission.
	/// </summary>
	public void setFreeSpins(int freeSpins){
		if (SparkelsOnFreeSpinsContainer == null) {
			SparkelsOnFreeSpinsContainer = (GameObject)UnityEngine.Object.Instantiate(Resources.Load ("Prefabs/Effect/SparkelsOnFreeSpinsContainer"));
			GameObject container = this.freeSpinsContainer;
			SparkelsOnFreeSpinsContainer.gameObject.transform.parent=container.gameObject.transform.parent;
			SparkelsOnFreeSpinsContainer.gameObject.transform.position= new Vector3(container.gameObject.transform.position.x,container.gameObject.transform.position.y, container.gameObject.transform.position.z-0.1f);
			SparkelsOnFreeSpinsContainer.gameObject.transform.localScale=container.gameObject.transform.localScale;
		}

		freeSpinsAmount.text = freeSpins.ToString ();
		if (freeSpins > 0) {
			spinButton.gameObject.SetActive(false);
			freeSpinsContainer.SetActive(true);
			foreach(ParticleSystem pSystem in SparkelsOnFreeSpinsContainer.GetComponentsInChildren<ParticleSystem>()){
				pSystem.enableEmission=true;
			}
		} else {
			spinButton.gameObject.SetActive(true);
			freeSpinsContainer.SetActive(false);
			
			foreach(ParticleSystem pSystem in SparkelsOnFreeSpinsContainer.GetComponentsInChildren<ParticleSystem>()){
				pSystem.enableEmission=false;
			}
		}
	}

	public void setBet (int bet) {
		betLabel.text = Tools.getNumericFormatString (bet);
	}

	public void setTotalBet (int totalBet) {
		totalBetLabel.text = Tools.getNumericFormatString (totalBet);
	}

	/// <summary>
	/// A new sparkle instance spawns only for a positive value that differs from lastwinAmount, and
	/// it is not parented or tracked here. Trace: 500 spawns, a second 500 does not, and 0 only
	/// updates the label while lastwinAmount stays 500, so a later 500 spawns nothing.
	/// </summary>
	public void setWinAmount (long winAmount) {
		if (lastwinAmount != winAmount) {
			if (winAmount > 0) {
				lastwinAmount=winAmount;

				GameObject sparkelsEefect = (GameObject)Resources.Load ("Prefabs/Effect/SparkelsOnWin");
				GameObject SparkelsOnWinContainer = (GameObject)UnityEngine.Object.Instantiate (sparkelsEefect);
				// The effect sits at the label's top edge: its y plus the renderer's vertical
				// half-extent.
				SparkelsOnWinContainer.transform.position=new Vector3(winLabel.gameObject.transform.position.x, winLabel.gameObject.transform.position.y + winLabel.gameObject.renderer.bounds.extents.y, winLabel.gameObject.transform.position.z);
			}
		}
		winLabel.text = Tools.getNumericFormatString (winAmount);
	}

	public void setBalance (long balance) {
		// Uses a default rise animation of 1 second.
		setBalance(balance, 1f);
	}
	public void setBalanceImmediate (long balance) {
		this.balance.setImmediate (balance);
	}
	public void setBalance (long balance, float riseAnimationDuration) {
		this.balance.setBalance (balance, riseAnimationDuration);
	}
	public void addToDisplayedBalance (long change) {
		this.balance.addToDisplayedBalance (change);
	}

	public void setScore (long score, int currentLevel) {
		levelComponent.setScore(score, currentLevel);
	}

	public void setLevel (int level) {
		levelComponent.setLevel (level);
	}

	/// <summary>
	/// Values above 10,000,000 shrink the label to 0.9, and nothing here restores the scale. A
	/// later call with 5,000,000 therefore keeps the 0.9 scale.
	/// </summary>
	public void setJackpot (long jackpot) {
		jackpotLabel.text = Tools.getNumericFormatString (jackpot);
		if (jackpot > 10000000) {
			jackpotLabel.scale = new Vector3(0.9f,0.9f,1.0f);
		}
	}

	/// <summary>
	/// Through GoKit, the bar moves by a relative local offset of -170 on y over 0.5 s, and after
	/// `duration` seconds, counted from the start, it moves back by +170. The moves are relative,
	/// so calling this twice before a retract lowers the bar by 340.
	/// </summary>
	public void popOutJackpotBar (float duration) {
		Vector3 endValue = new Vector3(0, -170, 0);

		GoTweenConfig config = new GoTweenConfig ();
		PositionTweenProperty positionProperty = new PositionTweenProperty (endValue,true,true);
		config.addTweenProperty (positionProperty);
		config.setEaseType(GoEaseType.BackInOut);
		GoTween tween=new GoTween (jackpotBar.transform, 0.5f, config);
		Go.addTween (tween);
		
		
		StartCoroutine (retractJackpotAfterDelay (duration));
	}
	
	/// <summary>
	/// Runs as a coroutine on this component, so Unity stops it, and the retract never happens, if
	/// this GameObject is deactivated first.
	/// </summary>
	IEnumerator retractJackpotAfterDelay (float delay) {
		yield return new WaitForSeconds (delay);
		retractJackpotBar ();
	}
	
	public void retractJackpotBar () {
		Vector3 endValue = new Vector3(0, 170, 0);
		
		GoTweenConfig config = new GoTweenConfig ();
		PositionTweenProperty positionProperty = new PositionTweenProperty (endValue,true,true);
		config.addTweenProperty (positionProperty);
		config.setEaseType(GoEaseType.BackInOut);
		GoTween tween=new GoTween (jackpotBar.transform, 0.5f, config);
		Go.addTween (tween);
	}

	void infoPress () {
		onInfoPressed ();
	}
	
	void betUpPress () {
		destroySparklesOnBet();//remove sparkles on bet button if they appeared because maxBet was pressed
		onBetUpPressed ();
	}
	
	void betDownPress () {
		onBetDownPressed ();
	}
	
	void onCollectPress () {
		onCollectPressed ();
	}
	
	void maxBetPress () {
		// Clears the bet-up sparkles in the same way betUpPress does, before the event is raised.
		destroySparklesOnBet();
		onMaxBetPressed ();
	}

	/// <summary>
	/// Both the spin button's onSpin and the reels button click come here. The first press makes
	/// the spin button capture its text positions before any text is moved.
	/// </summary>
	public virtual void SpinPressed () {
		if (showSpinButtonText) {
			showSpinButtonText = false;
			spinButton.updateTextualPositions();
		}
		onSpinPressed ();
	}
    
	void MoreGamesPressed(){
		onMoreGamesPressed ();
	}
    
    void SettingsPressed(){
		onSettingsPressed ();
    }

    void OpenStorePressed(){
		onOpenStorePressed ();
	}

    void MenuPressed () {
		// Unhooks handlers before the scene unloads, from the button events Start subscribed them to.
		disableEvents ();

		// Loading MenuScene replaces the current scene, which destroys this object.
		Application.LoadLevel("MenuScene");
	}

	void FBPressed () {

	}

	void disableEvents () {
		reelsSpinButton.OnClick -= SpinPressed;
		openStoreButton.OnClick -= OpenStorePressed;
		moreGamesButton.OnClick -= MoreGamesPressed;
		menuButton.OnDown -= MenuPressed;
	}

	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// moreGamesButtonText is the first LocalisedText found under moreGamesButton in Awake.
	/// </summary>
	public void setMoreGamesButtonText (string text) {
		moreGamesButtonText.SetText(text);
	}
   
}
