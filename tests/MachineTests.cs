/*
 * Tests the machine screen the way the reel logic drives it. The code builds a screen prefab, in
 * the normal or the vertical variant, with every button, label, bar and effect wired up. It
 * instantiates the prefab, appends each event the screen raises to a list, then calls the screen's
 * setters and simulates presses and frames. Checks are made on the recorded event order, button
 * enabled states and sprites, label texts, scales and effect clones.
 */
using System.Collections.Generic;
using MelriRia;
using UnityEngine;
using Xunit;

/// <summary>
/// The machine screens, driven as the reel-machine logic (not part of this code base) would drive
/// them: it listens to the screen's events and pushes the machine's state back.
/// </summary>
public class MachineTests : GameTest {
	/// <summary>
	/// xUnit builds a new instance for each test, so this list starts empty in every test.
	/// </summary>
	private readonly List<string> raised = new List<string>();

	public MachineTests() {
		Scenes.ResourceManager();
		// The screen spawns these effects, and tests find them later by their "(Clone)" names.
		EngineHost.Prefab("Prefabs/Effect/SparkelsOnWin");
		EngineHost.Prefab("Prefabs/Effect/SparkelsOnFreeSpinsContainer", root => Scenes.Child(root, "particles").AddComponent<ParticleSystem>());
	}

	private static tk2dUIItem Button(GameObject parent, string name) {
		tk2dUIItem button = Scenes.Child(parent, name).AddComponent<tk2dUIItem>();
		button.gameObject.AddComponent<tk2dSprite>();
		return button;
	}

	private static tk2dTextMesh Label(GameObject parent, string name) {
		return Scenes.Child(parent, name).AddComponent<tk2dTextMesh>();
	}

	private static LocalisedText Text(GameObject parent, string name, float y) {
		GameObject text = Scenes.Child(parent, name);
		// Texts sit at (1, y), so layout tests can see the head text move from -2 to the spin
		// button's own -3.
		text.transform.position = new Vector3(1, y, 0);
		LocalisedText localised = text.AddComponent<LocalisedText>();
		localised.localisedMesh = text.AddComponent<tk2dTextMesh>();
		return localised;
	}

	private static string Sprite(tk2dUIItem button) {
		return button.GetComponent<tk2dSprite>().spriteName;
	}

	/// <summary>
	/// The machine screen as the machine's scene holds it, with the machine logic listening.
	/// </summary>
	private MachineGUI Screen(bool vertical = false) {
		GameObject prefab = EngineHost.Prefab("Machine", root => {
			// The vertical variant also swaps in the vertical spin button and adds the separate
			// auto-spin button.
			MachineGUI gui = vertical ? root.AddComponent<MachineGUIVertical>() : root.AddComponent<MachineGUI>();
			GameObject spin = Scenes.Child(root, "spin");
			spin.transform.position = new Vector3(0, -3, 0);
			gui.spinButton = vertical ? spin.AddComponent<SpinButtonVertical>() : spin.AddComponent<SpinButton>();
			gui.spinButton.UIButton = spin.AddComponent<tk2dUIItem>();
			spin.AddComponent<tk2dSprite>();
			gui.spinButton.headText = Text(spin, "head", -2);
			gui.spinButton.autoSpinText = Text(spin, "auto", -4);
			gui.spinButton.AutoSpinParticles = spin.AddComponent<ParticleSystem>();
			gui.reelsSpinButton = Button(root, "reels");
			gui.moreGamesButton = Button(root, "moreGames");
			gui.openStoreButton = Button(root, "store");
			gui.settingsButton = Button(root, "settings");
			gui.menuButton = Button(root, "menu");
			gui.FBButton = Button(root, "FB");
			gui.betUpButton = Button(root, "betUp");
			gui.betDownButton = Button(root, "betDown");
			gui.maxBetButton = Button(root, "maxBet");
			GameObject collect = Scenes.Child(root, "collect");
			gui.collectButton = collect.AddComponent<TurboSlotsLobbyCollectButton>();
			gui.collectButton.button = collect.AddComponent<tk2dUIItem>();
			gui.collectButton.textMesh = collect.AddComponent<tk2dTextMesh>();
			gui.collectButton.buttonGraphic = collect.AddComponent<tk2dSprite>();
			gui.collectButton.collectSprite = Scenes.Child(collect, "collectSprite");
			gui.collectButton.collectSprite.AddComponent<SpriteRenderer>();
			gui.winLabel = Label(root, "win");
			gui.winLabel.gameObject.AddComponent<Renderer>();
			gui.balanceLabel = Label(root, "balance");
			gui.freeSpinsContainer = Scenes.Child(root, "freeSpins");
			// The free spins container starts hidden; setFreeSpins shows it.
			gui.freeSpinsContainer.SetActive(false);
			gui.freeSpinsAmount = Label(gui.freeSpinsContainer, "amount");
			gui.levelLabel = Label(root, "level");
			gui.scoreLabel = Label(root, "score");
			gui.scoreProgressBar = Scenes.Child(root, "progress").AddComponent<tk2dUIProgressBar>();
			gui.jackpotBar = Scenes.Child(root, "jackpotBar");
			gui.jackpotLabel = Label(gui.jackpotBar, "jackpot");
			gui.betLabel = Label(root, "bet");
			gui.totalBetLabel = Label(root, "totalBet");
			if (vertical) {
				AutoSpinButton auto = Scenes.Child(root, "autoSpin").AddComponent<AutoSpinButton>();
				auto.UIButton = auto.gameObject.AddComponent<tk2dUIItem>();
				auto.gameObject.AddComponent<tk2dSprite>();
				auto.particles = auto.gameObject.AddComponent<ParticleSystem>();
				((MachineGUIVertical)gui).AutoSpinBtn = auto;
			}
		});
		// Events are hooked on an instantiated clone, not on the prefab, so presses on the clone
		// are the ones recorded.
		MachineGUI screen = ((GameObject)Object.Instantiate(prefab)).GetComponent<MachineGUI>();
		screen.onSpinPressed += () => raised.Add("spin");
		screen.onBetUpPressed += () => raised.Add("betUp");
		screen.onBetDownPressed += () => raised.Add("betDown");
		screen.onMaxBetPressed += () => raised.Add("maxBet");
		screen.onCollectPressed += () => raised.Add("collect");
		screen.onOpenStorePressed += () => raised.Add("store");
		screen.onSettingsPressed += () => raised.Add("settings");
		screen.onMoreGamesPressed += () => raised.Add("moreGames");
		// The auto-spin callbacks are assigned rather than added, so each replaces any earlier
		// handler.
		screen.onAutoSpin = () => raised.Add("auto");
		screen.onAutoSpinStopped = () => raised.Add("autoStopped");
		// One frame lets the screen's start-up run before a test begins.
		EngineHost.Frame();
		return screen;
	}

	private static tk2dUIItem[] LockedInSpin(MachineGUI gui) {
		// These seven buttons are disabled during a spin. The spin and reels-spin buttons are left
		// out because they stay enabled on a stoppable classic machine.
		return new[] { gui.openStoreButton, gui.settingsButton, gui.moreGamesButton, gui.betDownButton, gui.betUpButton, gui.maxBetButton, gui.collectButton.button };
	}

	[Fact]
	public void PressesRaiseTheScreensEventsAndMenuLoadsTheMenuScene() {
		MachineGUI gui = Screen();
		gui.spinButton.UIButton.SimulateClick();
		// The reels button raises the same spin event as the spin button.
		gui.reelsSpinButton.SimulateClick();
		gui.betUpButton.SimulateClick();
		gui.betDownButton.SimulateClick();
		gui.maxBetButton.SimulateClick();
		gui.collectButton.button.SimulateClick();
		gui.openStoreButton.SimulateClick();
		gui.settingsButton.SimulateClick();
		gui.moreGamesButton.SimulateClick();
		Assert.Equal(new[] { "spin", "spin", "betUp", "betDown", "maxBet", "collect", "store", "settings", "moreGames" }, raised);

		gui.menuButton.SimulateClick();
		// The menu button raises no event and loads the menu scene instead.
		Assert.Equal(new[] { "MenuScene" }, EngineHost.LoadedLevels);
	}

	[Fact]
	public void HoldingSpinForASecondStartsAutoSpinWithoutSpinningOnce() {
		MachineGUI gui = Screen();
		// Releasing after 10 frames counts as a tap and raises one spin; no auto-spin comes in the
		// 40 frames after.
		gui.spinButton.UIButton.SimulateDown();
		EngineHost.Run(10);
		gui.spinButton.UIButton.SimulateUp();
		EngineHost.Run(40);
		Assert.Equal(new[] { "spin" }, raised);

		gui.spinButton.UIButton.SimulateDown();
		// A 32-frame hold raises auto-spin and no spin, either during the hold or on release.
		EngineHost.Run(32);
		gui.spinButton.UIButton.SimulateUp();
		Assert.Equal(new[] { "spin", "auto" }, raised);
	}

	[Fact]
	public void SpinLocksTheButtonsButSpinAndUnlocksThemAfter() {
		MachineGUI gui = Screen();
		// Collect is made available first, so its unlock after the spin can be seen.
		gui.setCollectState(true, "");
		gui.setButtonsToInSpinState(true, MachineType.CLASSIC, true);
		Assert.True(gui.spinButton.UIButton.enabled && gui.reelsSpinButton.enabled);
		Assert.All(LockedInSpin(gui), button => Assert.False(button.enabled));
		// Locked buttons switch to a different sprite, checked here on the store button.
		Assert.Equal("Bt_buy00", Sprite(gui.openStoreButton));

		gui.setButtonsToInSpinState(false, MachineType.CLASSIC, true);
		Assert.All(LockedInSpin(gui), button => Assert.True(button.enabled));
		Assert.Equal("Bt_max_bet-01", Sprite(gui.maxBetButton));
	}

	[Fact]
	public void CascadeAndUnstoppableMachinesLockSpinUnlessAutoSpinRuns() {
		MachineGUI gui = Screen();
		// A cascade machine, even one that can stop, and a classic machine that can't stop both
		// lock spin, and the spin sprite stays Bt_spin00.
		foreach ((MachineType type, bool canStop) in new[] { (MachineType.CASCADE, true), (MachineType.CLASSIC, false) }) {
			gui.setButtonsToInSpinState(true, type, canStop);
			Assert.False(gui.spinButton.UIButton.enabled || gui.reelsSpinButton.enabled);
			Assert.Equal("Bt_spin00", Sprite(gui.spinButton.UIButton));
			gui.setButtonsToInSpinState(false, type, canStop);
			Assert.True(gui.spinButton.UIButton.enabled && gui.reelsSpinButton.enabled);
		}
		// While auto-spin is shown, spin stays enabled, even on an unstoppable cascade machine.
		gui.showAutoSpin();
		gui.setButtonsToInSpinState(true, MachineType.CASCADE, false);
		Assert.True(gui.spinButton.UIButton.enabled);
	}

	[Fact]
	public void CollectComesBackAfterASpinOnlyWhenItCanBeCollected() {
		MachineGUI gui = Screen();
		// A collect that isn't ready stays disabled after the spin and keeps showing its countdown
		// text.
		gui.setCollectState(false, "01:00:00");
		gui.setButtonsToInSpinState(true, MachineType.CLASSIC, true);
		gui.setButtonsToInSpinState(false, MachineType.CLASSIC, true);
		Assert.False(gui.collectButton.button.enabled);
		Assert.Equal("01:00:00", gui.collectButton.textMesh.text);

		gui.setButtonsToInSpinState(true, MachineType.CLASSIC, true);
		// Collect becoming ready during a spin takes effect only when the spin ends.
		gui.setCollectState(true, "");
		Assert.False(gui.collectButton.button.enabled);
		gui.setButtonsToInSpinState(false, MachineType.CLASSIC, true);
		Assert.True(gui.collectButton.button.enabled);
	}

	[Fact]
	public void ScreenShowsTheMachinesNumbers() {
		MachineGUI gui = Screen();
		gui.setBalanceImmediate(1000);
		Assert.Equal("1,000", gui.balanceLabel.text);
		// Unlike setBalanceImmediate, setBalance counts toward the new value over frames; 35
		// frames are enough to reach "5,000".
		gui.setBalance(5000);
		EngineHost.Run(35);
		gui.setWinAmount(1500);
		gui.setBet(50);
		gui.setTotalBet(1000);
		// "500/1,000" and a bar value of 0.5 show that level 1's score target is 1,000, since 500
		// / 1,000 = 0.5.
		gui.setScore(500, 1);
		gui.setLevel(3);
		gui.setJackpot(2000000);
		Assert.Equal(new[] { "5,000", "1,500", "50", "1,000", "500/1,000", "3", "2,000,000" },
			new[] { gui.balanceLabel.text, gui.winLabel.text, gui.betLabel.text, gui.totalBetLabel.text, gui.scoreLabel.text, gui.levelLabel.text, gui.jackpotLabel.text });
		Assert.Equal(0.5f, gui.scoreProgressBar.Value);
		Assert.Equal(Vector3.one, gui.jackpotLabel.scale);
		// The 8-digit jackpot shrinks its label to 0.9, while the 7-digit one keeps scale 1.
		gui.setJackpot(20000000);
		Assert.Equal(new Vector3(0.9f, 0.9f, 1), gui.jackpotLabel.scale);
	}

	[Fact]
	public void WinSparklesOnlyOnANewPositiveWin() {
		MachineGUI gui = Screen();
		List<bool> sparkled = new List<bool>();
		// Traced, the wins 300, 300, 0, 300, 500 sparkle true, false, false, false, true. A
		// repeated amount doesn't sparkle, even after a 0 in between.
		foreach (long win in new long[] { 300, 300, 0, 300, 500 }) {
			gui.setWinAmount(win);
			GameObject sparkles = GameObject.Find("SparkelsOnWin(Clone)");
			sparkled.Add(sparkles != null);
			if (sparkles != null) {
				// The clone is destroyed immediately so the next Find can't see it again.
				Object.DestroyImmediate(sparkles);
			}
		}
		Assert.Equal(new[] { true, false, false, false, true }, sparkled);
	}

	[Fact]
	public void FreeSpinsPanelReplacesTheSpinButtonWhileThereAreAny() {
		MachineGUI gui = Screen();
		gui.setFreeSpins(3);
		ParticleSystem sparkles = GameObject.Find("SparkelsOnFreeSpinsContainer(Clone)").GetComponentInChildren<ParticleSystem>();
		// A positive count hides the spin button, shows the panel with the count and turns
		// sparkles on; 0 undoes all three.
		Assert.Equal((false, true, "3", true), (gui.spinButton.gameObject.activeSelf, gui.freeSpinsContainer.activeSelf, gui.freeSpinsAmount.text, sparkles.enableEmission));
		gui.setFreeSpins(0);
		Assert.Equal((true, false, false), (gui.spinButton.gameObject.activeSelf, gui.freeSpinsContainer.activeSelf, sparkles.enableEmission));
	}

	[Fact]
	public void JackpotBarPopsOutAndRetractsAfterTheGivenTime() {
		MachineGUI gui = Screen();
		gui.popOutJackpotBar(2f);
		// The bar is at -170 after 20 frames and still there at 57, then back at 0 by frame 90.
		EngineHost.Run(20);
		Assert.Equal(-170f, gui.jackpotBar.transform.localPosition.y, 2);
		EngineHost.Run(37);
		Assert.Equal(-170f, gui.jackpotBar.transform.localPosition.y, 2);
		EngineHost.Run(33);
		Assert.Equal(0f, gui.jackpotBar.transform.localPosition.y, 2);
	}

	[Fact]
	public void SpinButtonTextAndLayoutFollowStopAndSpin() {
		MachineGUI gui = Screen();
		SpinButton spin = gui.spinButton;
		spin.SetButtonText("SPIN");
		Assert.Equal(new Vector3(1, -2, 0), spin.headText.transform.position);
		// The click puts the button into its spin state, so the following "STOP" moves the head
		// text down and clears the auto text.
		spin.UIButton.SimulateClick();
		spin.SetButtonText("STOP");
		Assert.Equal(("STOP", ""), (spin.headText.localisedMesh.text, spin.autoSpinText.localisedMesh.text));
		Assert.Equal(new Vector3(1, -3, 0), spin.headText.transform.position);

		spin.SetButtonText("SPIN");
		// Back on "SPIN", the auto text reads "Hold For Auto" and the head text returns to -2.
		Assert.Equal(("SPIN", "Hold For Auto"), (spin.headText.localisedMesh.text, spin.autoSpinText.localisedMesh.text));
		Assert.Equal(new Vector3(1, -2, 0), spin.headText.transform.position);

		// With auto-spin shown, "STOP" reads "Stop Auto" and starts the particles.
		gui.showAutoSpin();
		spin.SetButtonText("STOP");
		Assert.Equal("Stop Auto", spin.autoSpinText.localisedMesh.text);
		Assert.True(spin.AutoSpinParticles.isPlaying);

		gui.disableAutoSpin();
		tk2dTextMesh head = spin.headText.localisedMesh, auto = spin.autoSpinText.localisedMesh;
		head.gameObject.AddComponent<Tk2dTextComponent>();
		auto.gameObject.AddComponent<Tk2dTextComponent>();
		// These ITextComponent fields are wired and the mesh fields are then nulled, so the button
		// works only through the ITextComponent path.
		spin.headITextComponent = head.gameObject.AddComponent<LocalisedITextComponent>();
		spin.autoSpinITextComponent = auto.gameObject.AddComponent<LocalisedITextComponent>();
		(spin.headText, spin.autoSpinText) = (null, null);
		// One frame lets the new components start before they are used.
		EngineHost.Frame();
		spin.SetButtonText("SPIN");
		spin.SetButtonText("STOP");
		Assert.Equal(("STOP", ""), (head.text, auto.text));
		Assert.Equal(new Vector3(1, -3, 0), head.transform.position);
	}

	[Fact]
	public void VerticalScreenSpinsOnReleaseAndItsAutoSpinButtonTogglesAutoSpin() {
		MachineGUIVertical gui = (MachineGUIVertical)Screen(true);
		AutoSpinButton auto = gui.AutoSpinBtn;
		// On the vertical screen, pressing raises nothing; spin is raised on release.
		gui.spinButton.UIButton.SimulateDown();
		Assert.Empty(raised);
		gui.spinButton.UIButton.SimulateUp();
		Assert.Equal(new[] { "spin" }, raised);

		// This raises "auto", switches to sprite Bt_Auto_Spin_02 and plays the particles.
		auto.UIButton.SimulateClick();
		Assert.Equal(("Bt_Auto_Spin_02", true), (Sprite(auto.UIButton), auto.particles.isPlaying));
		gui.spinButton.UIButton.SimulateClick();
		gui.setButtonsToInSpinState(true, MachineType.CLASSIC, true);
		// The auto-spin button stays enabled during a spin.
		Assert.True(auto.UIButton.enabled);

		// The second press raises "autoStopped" and reverts the sprite and particles.
		auto.UIButton.SimulateClick();
		Assert.Equal(("Bt_Auto_Spin_01", false), (Sprite(auto.UIButton), auto.particles.isPlaying));
		gui.spinButton.UIButton.SimulateClick();
		// The spin press made during auto-spin raised nothing, which is why no "spin" sits between
		// "auto" and "autoStopped".
		Assert.Equal(new[] { "spin", "auto", "autoStopped", "spin" }, raised);
	}
}
