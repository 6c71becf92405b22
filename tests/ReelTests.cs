/*
 * Builds small MachineData and HeightConfiguration setups with the Odds and Data helpers, then
 * drives spin services, the debug menu, SymbolsPool, Symbol and its animations, sticky wild
 * effects, ExtendedTk2dButton and Reporter. EngineHost steps frames wherever animations or UI need
 * time. The constructor registers a Dwarf Symbol prefab whose sprite is 100 by 80, and the size
 * assertions below are multiples of those numbers.
 */
using System.Collections.Generic;
using System.Linq;
using MelriRia;
using UnityEngine;
using Xunit;
using static MelriRia.OddsData.SYMBOLS;

/// <summary>
/// Spin results, the debug menu, reel symbols, buttons and wins, used as the reel-machine logic
/// (not part of this code base) would use them.
/// </summary>
public class ReelTests : GameTest {
	private class Spin : ISpinResult {
		public long winAmount { get; set; }
	}

	public ReelTests() {
		Scenes.ResourceManager();
		EngineHost.Prefab("Dwarf/Symbol", root => {
			Symbol symbol = root.AddComponent<Symbol>();
			symbol.sprite = Scenes.Child(root, "sprite").AddComponent<tk2dSprite>();
			symbol.sprite.untrimmedSize = new Vector3(100, 80, 0);
		});
	}

	/// <summary>
	/// Gives every listed symbol the same weight. The debug test relies on a weight of 0 still
	/// keeping the symbol as a key.
	/// </summary>
	private static OddsData Odds(int weight, params OddsData.SYMBOLS[] symbols) {
		OddsData odds = new OddsData();
		foreach (OddsData.SYMBOLS symbol in symbols) {
			odds.setOddForSymbol(symbol, weight);
		}
		return odds;
	}

	private static MachineData Data(params OddsData[] reels) {
		MachineData data = new MachineData();
		data.reelOdds.AddRange(reels);
		return data;
	}

	private static Symbol NewSymbol() {
		Symbol symbol = ((GameObject)Object.Instantiate(ResourceManager.sharedManager.LoadPrefab("Symbol", "Dwarf"))).GetComponent<Symbol>();
		symbol.Reset();
		return symbol;
	}

	[Fact]
	public void SpinResultIsDrawnByEachReelsOddsWithSymbolSizesAndTheSack() {
		MachineSettings settings = new MachineSettings();
		// SYMBOL_8 covers 2 reels by 2 rows, so drawing it on reel 0 of this 3-reel, 2-row grid
		// fills reel 1 too, even though reel 1's own odds hold only SYMBOL_1.
		settings.HEIGHT_CONFIGURATION.symbolDimensions.Add(new SymbolDimensions { itemId = "SYMBOL_8", width = 2, height = 2 });
		MachineData data = Data(Odds(1, SYMBOL_8), Odds(1, SYMBOL_1), Odds(1, SYMBOL_2, SYMBOL_8));
		data.sackOdds[500] = 1;
		ResultSet result = new SpinService(settings, data).getResultSet(3, 2);
		// Reel 2 may draw SYMBOL_2 or SYMBOL_8, yet only SYMBOL_2 is expected: a 2-wide symbol is
		// not placed on the last reel, where it has no second reel to cover.
		Assert.Equal(new[] { new[] { "SYMBOL_8", "SYMBOL_8" }, new[] { "SYMBOL_8", "SYMBOL_8" }, new[] { "SYMBOL_2", "SYMBOL_2" } }, result.actualSymbolsItemIds);
		Assert.Equal(new[] { 8, 2 }, new[] { result.actualSymbols[1][1], result.actualSymbols[2][0] });
		Assert.Equal(500, result.flyingSackWinAmountBeforeMult);

		data.reelOdds[0] = Odds(1, SYMBOL_0, SYMBOL_1, SYMBOL_3);
		// With SYMBOL_1's weight set to 0 it is never drawn, leaving SYMBOL_0 and SYMBOL_3 at 1
		// each. Over 900 rows SYMBOL_0 should appear about 450 times, and 330 to 570 allows 120
		// either way. With the sack odds cleared, the sack win is 0.
		data.reelOdds[0].setOddForSymbol(SYMBOL_1, 0);
		data.sackOdds.Clear();
		result = new SpinService(settings, data).getResultSet(1, 900);
		Assert.InRange(result.actualSymbols[0].Count(symbol => symbol == 0), 330, 570);
		Assert.DoesNotContain(1, result.actualSymbols[0]);
		Assert.Equal(0, result.flyingSackWinAmountBeforeMult);
	}

	[Fact]
	public void StickyWildsStayForTheNextSpinWhileEnabledAndNeverOnCascades() {
		MachineSettings settings = new MachineSettings { ENABLE_STICKY_WILDS = true };
		MachineData data = Data(Odds(1, SYMBOL_0), Odds(1, WILD));
		SpinService spin = new SpinService(settings, data) { stickWilds = true };
		CascadingSpinService cascade = new CascadingSpinService(settings, data) { stickWilds = true };
		// The first spins put WILD on every cell of reel 1 for both services. Reel 1's odds are
		// switched to SYMBOL_1 only afterwards, so any WILD seen later must have been kept from
		// that spin.
		spin.getResultSet(2, 2);
		cascade.getResultSet(2, 2);
		data.reelOdds[1] = Odds(1, SYMBOL_1);

		ResultSet result = spin.getResultSet(2, 2);
		Assert.Equal(new[] { 10, 10 }, result.actualSymbols[1]);
		Assert.Equal(new[] { "WILD", "WILD" }, result.actualSymbolsItemIds[1]);
		Assert.Equal(new[] { 0, 0 }, result.actualSymbols[0]);
		Assert.Equal(new[] { 1, 1 }, cascade.getResultSet(2, 2).actualSymbols[1]);
		// Sticking needs the settings flag as well: with ENABLE_STICKY_WILDS off, stickWilds alone
		// is not enough. The cascading service above draws reel 1 fresh even with both set.
		settings.ENABLE_STICKY_WILDS = false;
		Assert.Equal(new[] { 1, 1 }, spin.getResultSet(2, 2).actualSymbols[1]);
	}

	[Fact]
	public void DebugMenuForcesSymbolsAndChangesCoinsAndLevel() {
		new GameObject("camera").AddComponent<Camera>();
		EngineHost.Prefab("Dwarf/DebugMenu", root => {
			DebugMenu menu = root.AddComponent<DebugMenu>();
			menu.scatterToggle = Scenes.Child(root, "scatter").AddComponent<tk2dUIToggleButton>();
			menu.bonusToggle = Scenes.Child(root, "bonus").AddComponent<tk2dUIToggleButton>();
			menu.wildToggle = Scenes.Child(root, "wild").AddComponent<tk2dUIToggleButton>();
			menu.jackpotToggle = Scenes.Child(root, "jackpot").AddComponent<tk2dUIToggleButton>();
			menu.moreCoinsBtn = Scenes.Child(root, "moreCoins").AddComponent<tk2dUIItem>();
			menu.levelUpBtn = Scenes.Child(root, "levelUp").AddComponent<tk2dUIItem>();
			menu.loseCoinsBtn = Scenes.Child(root, "loseCoins").AddComponent<tk2dUIItem>();
			menu.skipBonus = Scenes.Child(root, "skipBonus").AddComponent<tk2dUIItem>();
		});
		MachineData data = Data(Odds(0, SYMBOL_0), Odds(0, SYMBOL_0));
		Player player = new Player();
		int skips = 0;
		foreach (SpinService service in new SpinService[] { new DebugSpinService(new MachineSettings(), data), new DebugCascadingSpinService(new MachineSettings(), data) }) {
			// The callback counts skip-bonus clicks, and one click per pass gives the 2 asserted
			// after the loop.
			DebugMenu menu = DebugMenu.Create((IDebugSpinService)service, player, () => skips++, "Dwarf");
			EngineHost.Frame();
			// Each toggle, switched on alone, must turn every cell of a 2-reel, 3-row result into
			// its forced symbol. It is switched off again before the next toggle.
			foreach ((tk2dUIToggleButton toggle, string forced) in new[] { (menu.scatterToggle, "SCATTER"), (menu.bonusToggle, "BONUS"), (menu.wildToggle, "WILD"), (menu.jackpotToggle, "JACKPOT") }) {
				toggle.IsOn = true;
				Assert.All(service.getResultSet(2, 3).actualSymbolsItemIds.SelectMany(reel => reel), id => Assert.Equal(forced, id));
				toggle.IsOn = false;
			}
			// Forcing acts on the results only: after all the toggles, the shared reel odds still
			// hold just SYMBOL_0.
			Assert.All(data.reelOdds, odds => Assert.Equal(new[] { SYMBOL_0 }, odds.odds.Keys));
			Assert.False(menu.skipBonus.gameObject.activeSelf);
			menu.SkipBonusButtonState(true);
			menu.skipBonus.SimulateClick();
		}
		Assert.Equal(2, skips);

		DebugMenu debugMenu = (DebugMenu)Object.FindObjectOfType(typeof(DebugMenu));
		debugMenu.moreCoinsBtn.SimulateClick();
		Assert.Equal(110000, player.getBalance());
		debugMenu.loseCoinsBtn.SimulateClick();
		Assert.Equal(99000, player.getBalance());
		player.addScore(300);
		debugMenu.levelUpBtn.SimulateClick();
		Assert.Equal((long)LevelComponent.getLevelUpNeededScore(1), player.getScore());
	}

	[Fact]
	public void PoolHandsOutResetSymbolsTakesThemBackAndGrowsWhenEmpty() {
		SymbolsPool pool = new GameObject("pool").AddComponent<SymbolsPool>();
		pool.Construct("Dwarf", 1);
		Symbol first = pool.InstantiateSymbol("Dwarf");
		Assert.True(first.gameObject.activeSelf);
		Assert.Equal((1, 1, 100f, 80f), (first.width, first.height, first.symbol1x1Width, first.symbol1x1Height));
		Assert.NotSame(first, pool.InstantiateSymbol("Dwarf"));

		// Raising the height and hiding the sprite before returning the symbol shows what the pool
		// undoes on reuse. The same object comes back active, with height 1 and its sprite shown.
		first.height = 3;
		first.sprite.gameObject.SetActive(false);
		pool.DestroySymbol(first.gameObject);
		Assert.False(first.gameObject.activeSelf);
		Symbol reused = pool.InstantiateSymbol("Dwarf");
		Assert.Same(first, reused);
		Assert.Equal((1, true), (reused.height, reused.sprite.gameObject.activeSelf));
	}

	[Fact]
	public void SymbolPicksSizesAndSymbolsByWeightAndSetsItsSpriteAndDimensions() {
		HeightConfiguration sizes = new HeightConfiguration();
		sizes.symbolDimensions.AddRange(new[] {
			new SymbolDimensions { itemId = "SYMBOL_0", height = 2, odds = 5 },
			new SymbolDimensions { itemId = "SYMBOL_1", height = 2, odds = 0 },
			new SymbolDimensions { itemId = "SYMBOL_2", height = 2, odds = 5, isLimitedToSpecificReels = true, specificReelsList = { 2 } },
			new SymbolDimensions { itemId = "SYMBOL_3", odds = 3, isLimitedToSpecificReels = true, specificReelsList = { 2 } },
			new SymbolDimensions { itemId = "WILD", width = 2, height = 3 } });
		// On reel 0 with height 1 nothing fits: SYMBOL_3 is limited to reel 2 and every other
		// entry is taller. On reel 2, SYMBOL_3 is the only fit. On reel 0 with height 2, SYMBOL_1
		// has weight 0 and SYMBOL_2 is limited to reel 2, which leaves SYMBOL_0.
		Assert.Null(Symbol.getRandomSymbolWithMaxHeight(0, 1, sizes));
		Assert.Equal("SYMBOL_3", Symbol.getRandomSymbolWithMaxHeight(2, 1, sizes).itemId);
		Assert.Equal("SYMBOL_0", Symbol.getRandomSymbolWithMaxHeight(0, 2, sizes).itemId);
		Assert.Equal(3, Symbol.getRandomSymbolWithMaxSize(false, MachineType.CLASSIC, 1, null, sizes));
		Assert.Equal(2, Symbol.getRandomSymbolWithMaxSize(false, MachineType.CASCADE, 1, new List<int> { 0, 0, 4 }, sizes));

		Symbol symbol = NewSymbol();
		symbol.setSymbol((int)WILD, new List<string> { "wild_gold" }, sizes);
		Assert.Equal(("wild_gold", "wild_gold", 10), (symbol.sprite.spriteName, symbol.spriteName, symbol.symbolIndex));
		// Bounds are the WILD entry's 2 by 3 cells times the prefab's 100 by 80 cell size, giving
		// 200 by 240.
		Assert.Equal(new Vector3(200, 240, 0), symbol.getGraphicsNodeBounds());
	}

	[Fact]
	public void FactoryAttachesTheHugeSymbolAnimationThatSwellsAndSettlesBack() {
		// A plain object with default dimensions and the flag false gets no animated symbol. A 2
		// by 2 symbol with the flag true gets the huge-symbol animation.
		Assert.Null(AnimatedSymbolFactory.addAnimatedSymbolToObject(new GameObject("plain"), new SymbolDimensions(), false));
		Symbol symbol = NewSymbol();
		IAnimatedSymbol huge = AnimatedSymbolFactory.addAnimatedSymbolToObject(symbol.gameObject, new SymbolDimensions { width = 2, height = 2 }, true);
		Assert.IsType<AnimatedHugeSymbol>(huge);
		symbol.setAnimatedSymbol(huge);

		symbol.StartCoroutine(symbol.getAnimationForEvent(SymbolAnimationEvents.ON_WINNING_LINE_DRAWING));
		// Timing is counted in frames: after 8 the sprite has swollen past 1.1 scale, and after 10
		// more it is back to 1 within three decimals.
		EngineHost.Run(8);
		Assert.True(symbol.sprite.transform.localScale.x > 1.1f);
		EngineHost.Run(10);
		Assert.Equal(1f, symbol.sprite.transform.localScale.x, 3);
	}

	[Fact]
	public void SpriteAnimationPlaysItsClipInPlaceOfTheSymbolOnTheWinningLine() {
		EngineHost.Prefab("Dwarf/cherry_symbol_spriteAnimationPrefab", root => root.AddComponent<tk2dSpriteAnimator>());
		Symbol symbol = NewSymbol();
		symbol.sprite.SetSprite("cherry");
		AnimatedSymbolWithSpriteAnimation animated = (AnimatedSymbolWithSpriteAnimation)AnimatedSymbolFactory.addAnimatedSymbolToObject(symbol.gameObject, new SymbolDimensions { width = 3 }, true);
		animated.setResourceRequestString("Dwarf");
		symbol.setAnimatedSymbol(animated);
		EngineHost.Frame();
		tk2dSpriteAnimator clip = symbol.GetComponentInChildren<tk2dSpriteAnimator>();
		Assert.False(clip.IsPlaying);

		symbol.StartCoroutine(symbol.getAnimationForEvent(SymbolAnimationEvents.ON_WINNING_LINE_DRAWING));
		// On the winning line the static sprite is hidden and the clip plays once, with its child
		// at the symbol's origin and offset only on z.
		Assert.Equal((false, true, tk2dSpriteAnimationClip.WrapMode.Once), (symbol.sprite.gameObject.activeSelf, clip.IsPlaying, clip.CurrentClip.wrapMode));
		Assert.Equal(new Vector3(0, 0, -0.1f), clip.transform.localPosition);
	}

	[Fact]
	public void StickyWildEffectsTurnShakeAndLightTheSymbol() {
		EngineHost.Prefab("Dwarf/StickyWildEffect");
		GameObject wild = new GameObject("wild");
		wild.transform.position = new Vector3(3, 4, 0);
		SymbolAnimator.StickyWildEffect(wild);
		// After 8 frames the wild has turned well away from 0 degrees around y. Ten frames later
		// it is back within half a degree of a full turn. After StopEffects, the position no
		// longer changes.
		EngineHost.Run(8);
		Assert.InRange(wild.transform.eulerAngles.y, 5f, 355f);
		EngineHost.Run(10);
		Assert.True(wild.transform.eulerAngles.y < 0.5f || wild.transform.eulerAngles.y > 359.5f);

		SymbolAnimator.StickyWildSpinEffect(wild);
		EngineHost.Run(5);
		Assert.NotEqual(new Vector3(3, 4, 0), wild.transform.position);
		SymbolAnimator.StopEffects(wild);
		Vector3 stopped = wild.transform.position;
		EngineHost.Run(20);
		Assert.Equal(stopped, wild.transform.position);

		GameObject light = SymbolAnimator.AddStickyWildLightEffect(wild, "Dwarf");
		Assert.Equal((wild.transform, stopped), (light.transform.parent, light.transform.position));
	}

	[Fact]
	public void ExtendedButtonBlocksInputSwapsItsSpriteAndGreysItsLabel() {
		ExtendedTk2dButton button = new GameObject("button").AddComponent<ExtendedTk2dButton>();
		button.enabledSpriteName = "on";
		button.disabledSpriteName = "off";
		tk2dSprite sprite = Scenes.Child(button.gameObject, "sprite").AddComponent<tk2dSprite>();
		tk2dTextMesh label = Scenes.Child(sprite.gameObject, "label").AddComponent<tk2dTextMesh>();
		int clicks = 0;
		button.OnClick += () => clicks++;

		// With the second argument true, disabling blocks the click and swaps in the disabled
		// sprite. Enabling with it false lets clicks through and whitens the label, but leaves the
		// sprite at off.
		button.setEnabled(false, true);
		button.SimulateClick();
		Assert.Equal((0, "off", Color.grey), (clicks, sprite.spriteName, label.color));
		button.setEnabled(true, false);
		button.SimulateClick();
		Assert.Equal((1, "off", Color.white), (clicks, sprite.spriteName, label.color));
	}

	[Fact]
	public void TheSpinReportAddsTheSpin() {
		Spin spin = new Spin { winAmount = 51640 };
		Dictionary<string, string> report = Reporter.makeSpinReport(new Player(), spin, 20, 1000, "odds-2");
		Assert.Equal(("10000", "51640", "1000", "20", "odds-2"), (report["balance"], report["win_amount"], report["total_bet"], report["lines"], report["odds_id"]));
	}
}
