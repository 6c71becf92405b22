/*
 * Builds the two bonus games as prefabs in code, starts them and plays them through simulated
 * button presses, checking the sprites, texts and buckets shown after each pick. The pick bonus
 * gets a list of three win amounts and a set of closed items. The bucket bonus gets three buckets
 * with sprite names, an instructions panel with an ok button, a hidden win panel and nine inactive
 * items. Pick keeps pressing until an item takes a press, and Text reads a text mesh, so every
 * check goes through what the player would see.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelriRia;
using MelriRia.Bonuses;
using UnityEngine;
using Xunit;

/// <summary>
/// The two bonus games, built as their prefabs hold them and played by pressing their items.
/// </summary>
public class BonusTests : GameTest {
	/// <summary>
	/// Every score shown must be one of these amounts, or double one after an x2 has been found.
	/// </summary>
	private static readonly List<int> AMOUNTS = new List<int> { 25, 50, 100 };

	/// <summary>
	/// Registers a pick-bonus prefab under path with a score text and itemCount items, each wired
	/// to its own button, sprite, text mesh and animator.
	/// </summary>
	private static GameObject PickBonusPrefab(string path, int itemCount) {
		return EngineHost.Prefab(path, root => {
			MultiSelectionItemBonus bonus = root.AddComponent<MultiSelectionItemBonus>();
			bonus.o_possibleWinAmounts = AMOUNTS;
			bonus.a_background = new AudioClip { length = 5 };
			bonus.scoreTextObject = Scenes.Child(root, "score");
			bonus.scoreTextObject.AddComponent<tk2dTextMesh>();
			bonus.scoreTextObject.AddComponent<Tk2dTextComponent>();
			for (int i = 0; i < itemCount; i++) {
				GameObject go = Scenes.Child(root, "item" + i);
				CommonMultiSelectionBonusItem item = go.AddComponent<CommonMultiSelectionBonusItem>();
				item.button = go.AddComponent<tk2dUIItem>();
				item.sprite = go.AddComponent<tk2dSprite>();
				item.valueText = go.AddComponent<tk2dTextMesh>();
				item.animator = go.AddComponent<Animator>();
			}
		});
	}

	/// <summary>
	/// Builds the bucket prefab and returns a live copy; buckets sit 4 units apart at y = -5, so
	/// their positions show where each pick landed.
	/// </summary>
	private static ItemSelectionBonus BucketBonus() {
		GameObject prefab = EngineHost.Prefab("Pharaoh/bonus", root => {
			root.AddComponent<ItemSelectionBonus>();
			BucketFillingBonusAnimator animator = root.AddComponent<BucketFillingBonusAnimator>();
			animator.buckets = new List<ItemSelectionBucket>();
			for (int i = 0; i < 3; i++) {
				GameObject bucket = Scenes.Child(root, "bucket" + i);
				bucket.transform.position = new Vector3(i * 4, -5, 0);
				animator.buckets.Add(bucket.AddComponent<ItemSelectionBucket>());
			}
			animator.spriteNames = new List<string> { "red", "green", "blue" };
			animator.instructions = Scenes.Child(root, "instructions");
			Scenes.Child(animator.instructions, "ok").AddComponent<tk2dUIItem>();
			GameObject winUI = Scenes.Child(root, "win");
			winUI.SetActive(false);
			animator.scoreTextObject = Scenes.Child(winUI, "prize");
			animator.scoreTextObject.AddComponent<tk2dTextMesh>();
			animator.scoreTextObject.AddComponent<Tk2dTextComponent>();
			(animator.INSTRUCTIONS_SCALE_DURATION, animator.ITEM_SCALE_TWEEN_DURATION, animator.ITEM_SHOOTING_DURATION) = (0.3f, 0.2f, 0.5f);
			(animator.MAX_SCALE_FOR_WIN_UI, animator.SCORE_RAISING_DURATION) = (1.5f, 1f);
			(animator.DELAY_BEFORE_WIN_ANIMATION, animator.DELAY_AFTER_WIN_ANIMATION) = (0.5f, 0.5f);
			// All nine items start inactive; the test expects StartBonus to show them.
			for (int i = 0; i < 9; i++) {
				GameObject go = Scenes.Child(root, "item" + i);
				go.SetActive(false);
				ItemSelectionBonusItem item = go.AddComponent<ItemSelectionBonusItem>();
				item.button = go.AddComponent<tk2dUIItem>();
				item.sprite = go.AddComponent<tk2dSprite>();
			}
		});
		// Instantiate returns Object, hence the cast to GameObject.
		return ((GameObject)UnityEngine.Object.Instantiate(prefab)).GetComponent<ItemSelectionBonus>();
	}

	private static string Text(GameObject textObject) {
		return textObject.GetComponent<tk2dTextMesh>().text;
	}

	/// <summary>
	/// Presses the first item open to presses each frame until the bonus takes a press.
	/// </summary>
	private static CommonMultiSelectionBonusItem Pick(CommonMultiSelectionBonusItem[] items) {
		CommonMultiSelectionBonusItem picked = null;
		// The condition presses the first enabled item and holds only once that item has switched
		// its button off, so a press the bonus ignored is tried again on the next frame; if no
		// item is enabled, nothing is pressed and the wait goes on until RunUntil times out.
		RunUntil(() => {
			picked = items.FirstOrDefault(item => item.button.enabled);
			picked?.button.SimulateClick();
			return picked != null && !picked.button.enabled;
		});
		return picked;
	}

	[Fact]
	public void PickBonusFromTheMachinesPrefabRevealsItsPresetResultsUntilTheEnd() {
		PickBonusPrefab("Dwarf/bonus", 3);
		Scenes.ResourceManager();
		BonusInstantingComponent starter = new GameObject("starter").AddComponent<BonusInstantingComponent>();
		(starter.machineTag, starter.win) = ("Dwarf", 1000);
		EngineHost.Frame();
		MultiSelectionItemBonus bonus = (MultiSelectionItemBonus)UnityEngine.Object.FindObjectOfType(typeof(MultiSelectionItemBonus));
		CommonMultiSelectionBonusItem[] items = bonus.GetComponentsInChildren<CommonMultiSelectionBonusItem>();
		AudioSource music = SoundManager.sharedManager().GetComponent<AudioSource>();
		Assert.False(bonus.ShouldShowInstructions);
		Assert.True(music.isPlaying);
		// Before any pick, every item shows item_closed and accepts presses.
		Assert.All(items, item => Assert.Equal(("item_closed", true), (item.sprite.spriteName, item.button.enabled)));

		int counted = 0, shuffles = 0;
		bool x2 = false;
		// Picks until the revealed item is item_end; 40 frames after each pick let its reveal
		// finish before the checks run.
		for (CommonMultiSelectionBonusItem item = Pick(items); item.sprite.spriteName != "item_end"; item = Pick(items)) {
			EngineHost.Run(40);
			switch (item.sprite.spriteName) {
				case "item_score":
					// Scores carry thousands commas, so the commas are removed before int.Parse.
					// After an x2 the shown value is doubled, so its half must be in AMOUNTS: 200
					// shown gives 100.
					int shown = int.Parse(Text(item.gameObject).Replace(",", ""));
					Assert.Contains(x2 ? shown / 2 : shown, AMOUNTS);
					counted += shown;
					Assert.Equal(Tools.getNumericFormatString(counted), Text(bonus.scoreTextObject));
					break;
				case "item_x2":
					x2 = true;
					// Once x2 is found, every item not yet selected turns to item_gold.
					Assert.All(items.Where(other => !other.isSelected()), other => Assert.Equal("item_gold", other.sprite.spriteName));
					break;
				case "item_shuffle":
					shuffles++;
					// A shuffle fires the Shuffle trigger on every item; 15 frames later all items
					// are closed again, or gold after an x2, and accept presses.
					Assert.All(items, other => Assert.Contains("Shuffle", other.animator.triggers));
					EngineHost.Run(15);
					Assert.All(items, other => Assert.Equal((x2 ? "item_gold" : "item_closed", true), (other.sprite.spriteName, other.button.enabled)));
					break;
			}
		}
		// The preset results must include at least one x2 and one shuffle, and the scores must add
		// up to exactly the win.
		Assert.True(x2);
		Assert.True(shuffles > 0);
		Assert.Equal((1000, "1,000"), (counted, Text(bonus.scoreTextObject)));
		// The bonus destroys itself at the end, and 40 frames later the music has stopped.
		RunUntil(() => bonus == null);
		EngineHost.Run(40);
		Assert.False(music.isPlaying);
	}

	[Fact]
	public void PickBonusCountsExactlyTheWinForSeveralWinsAndItemCounts() {
		// Runs all nine pairs of item count and win, each under its own prefab path.
		foreach (int itemCount in new[] { 2, 4, 9 }) {
			foreach (int win in new[] { 10, 990, 4321 }) {
				GameObject prefab = PickBonusPrefab("bonus" + itemCount + "_" + win, itemCount);
				MultiSelectionItemBonus bonus = ((GameObject)UnityEngine.Object.Instantiate(prefab)).GetComponent<MultiSelectionItemBonus>();
				GameObject scoreText = bonus.scoreTextObject;
				CommonMultiSelectionBonusItem[] items = bonus.GetComponentsInChildren<CommonMultiSelectionBonusItem>();
				bool ended = false;
				bonus.StartBonus(win, () => ended = true);
				// The loop body is empty because Pick does the pressing.
				while (Pick(items).sprite.spriteName != "item_end") { }
				RunUntil(() => ended);
				// The final text is the win with thousands commas, just as 1000 shows as 1,000 in
				// the test above.
				Assert.Equal(Tools.getNumericFormatString(win), Text(scoreText));
			}
		}
	}

	[Fact]
	public void BucketBonusShowsItsInstructionsSendsEachPickToItsBucketAndCountsUpThePrize() {
		ItemSelectionBonus bonus = BucketBonus();
		BucketFillingBonusAnimator animator = bonus.GetComponent<BucketFillingBonusAnimator>();
		ItemSelectionBonusItem[] items = bonus.GetComponentsInChildren<ItemSelectionBonusItem>(true);
		bool ended = false;
		bonus.StartBonus(5000, () => ended = true);
		// With the instructions showing, the press on item 0 is not taken: after the ok press and
		// 12 frames the panel is scaled to zero in x and y, and item 0 still accepts presses.
		Assert.True(animator.instructions.activeSelf);
		Assert.All(items, item => Assert.True(item.gameObject.activeSelf));
		items[0].button.SimulateClick();
		animator.instructions.GetComponentInChildren<tk2dUIItem>().SimulateClick();
		EngineHost.Run(12);
		Assert.True(animator.instructions.transform.localScale == new Vector3(0, 0, 1));
		Assert.True(items[0].button.enabled);

		List<BonusResultEntry> results = bonus.resultsAsList;
		// Each result holds a bucket index, and the last result's bucket is the winner. The winner
		// must get exactly itemsToFillBucket picks and every other bucket fewer; with 3 to fill
		// and winner 2, the results could read 0, 2, 1, 2, 2.
		int winner = (int)results.Last().EntryValue;
		Assert.All(results.GroupBy(result => (int)result.EntryValue), picks => Assert.True(picks.Key == winner ? picks.Count() == bonus.itemsToFillBucket : picks.Count() < bonus.itemsToFillBucket));
		// Each pick flies to its bucket: three frames in, the item is partly scaled, and once
		// inactive it wears that bucket's sprite, sits half a unit in front of it and the bucket
		// counts one more item.
		for (int i = 0; i < results.Count; i++) {
			int bucket = (int)results[i].EntryValue;
			int before = animator.buckets[bucket].itemCount;
			items[i].button.SimulateClick();
			EngineHost.Run(3);
			Assert.InRange(items[i].transform.localScale.x, 0.01f, 0.99f);
			RunUntil(() => !items[i].gameObject.activeSelf);
			Assert.Equal(animator.spriteNames[bucket], items[i].sprite.spriteName);
			Assert.True(items[i].transform.position == animator.buckets[bucket].transform.position + new Vector3(0, 0, -0.5f));
			Assert.Equal(before + 1, animator.buckets[bucket].itemCount);
		}
		// A press after the last result is not taken, so that item keeps a scale of one.
		items[results.Count].button.SimulateClick();
		EngineHost.Frame();
		Assert.True(items[results.Count].transform.localScale == Vector3.one);

		GameObject prize = animator.scoreTextObject;
		float largest = 0;
		// Tracks the winning bucket's largest x scale while the prize counts up to 5,000; the
		// bucket must grow past 1 but stay at or below 1.25.
		RunUntil(() => {
			largest = Math.Max(largest, animator.buckets[winner].transform.localScale.x);
			return Text(prize) == "5,000";
		});
		// The prize's parent is the win panel that was built inactive, so the panel must have been
		// shown.
		Assert.True(prize.transform.parent.gameObject.activeSelf);
		Assert.InRange(largest, 1.01f, 1.25f);
		RunUntil(() => ended);
		// The bonus is destroyed once it has called back.
		Assert.True(bonus == null);
	}

	[Fact]
	public void BucketBonusWithoutInstructionsTakesTheFirstPickAtOnce() {
		ItemSelectionBonus bonus = BucketBonus();
		// With instructions off, the panel stays hidden and the first press sends the item on its
		// way.
		bonus.ShouldShowInstructions = false;
		bonus.StartBonus(100, () => { });
		Assert.False(bonus.GetComponent<BucketFillingBonusAnimator>().instructions.activeSelf);
		ItemSelectionBonusItem item = bonus.GetComponentInChildren<ItemSelectionBonusItem>();
		item.button.SimulateClick();
		RunUntil(() => !item.gameObject.activeSelf);
	}
}
