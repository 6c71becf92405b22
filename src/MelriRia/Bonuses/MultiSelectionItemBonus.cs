/*
 * Runs a pick-an-item bonus round in which each press reveals the next outcome from a queue built
 * up front in StartBonus, so the result is fixed before any item is touched. StartBonus gathers
 * the child items and turns the generator's entries into score, shuffle and x2 outcomes, always
 * ending with an end outcome. OnItemPressed takes that next outcome and starts a coroutine for its
 * type. The itemInProcess flag blocks further presses until that coroutine releases it. Score uses
 * a tween to count up, and the end outcome closes the Screen and then calls the callback given to
 * StartBonus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;

namespace MelriRia.Bonuses
{
	/// <summary>
	/// Start and endGame use the Screen component on this object, so Unity must add one alongside
	/// this bonus.
	/// </summary>
	[RequireComponent (typeof(Screen))]
	public class MultiSelectionItemBonus : AbstractPresetScoreBonus
	{
		public AudioClip a_background;
		public AudioClip a_item_pressed_1;
		public AudioClip a_item_pressed_2;
		public AudioClip a_item_pressed_3;
		public AudioClip a_item_score_received;
		public AudioClip a_item_shuffle_received;
		public AudioClip a_item_x2_received;
		public AudioClip a_item_end_received;

		public AudioClip a_shuffle_duration;

		public const float k_TIME_DELAY_AFTER_SHUFFLE_ANIMATION_TO_CHANGE_ITEM_SPRITE = 0.5f;
		public const float k_TIME_DELAY_AFTER_ITEM_WAS_PRESSED = 0.2f;

		public int minScoreValue = 25;
		List<CommonMultiSelectionBonusItem> itemList;
		public List<int> o_possibleWinAmounts;
		Queue<ItemData> _GamePlays;
		bool isX2Mode = false;
		bool itemInProcess = false;

		Screen screen;

		public GameObject scoreTextObject;
		ITextComponent scoreText;
		
		Action onBonusEnd;
		int Score = 0;
		int _displayedScoreProp = 0;
		
		/// <summary>
		/// The score tween in addToScore drives this property through its name string, so each
		/// tween step also rewrites the text.
		/// </summary>
		public int displayedScoreProp
		{
			set
			{
				_displayedScoreProp = value;
				scoreText.text = Tools.getNumericFormatString(value);
			}
			
			get
			{
				return _displayedScoreProp;
			}
		}

		private class ItemData
		{
			public CommonMultiSelectionBonusItem.e_CommonBonusItemType m_Type;
			public int m_extra;
			public ItemData (CommonMultiSelectionBonusItem.e_CommonBonusItemType t, int extra)
			{
				m_Type = t;
				m_extra = extra;
			}
		}

		void Start ()
		{
			// Start caches the text component and Screen, so it must run before the first score
			// change or endGame.
			scoreText = (ITextComponent)scoreTextObject.GetComponent(typeof(ITextComponent));
			screen = GetComponent<Screen> ();
		}

		void initGame()
		{
			// Items are collected fresh and hidden here, and stay hidden until startGame shows
			// them once the outcome queue exists.
			itemList = GetComponentsInChildren<CommonMultiSelectionBonusItem> ().ToList ();

			foreach (CommonMultiSelectionBonusItem item in itemList)
			{
				item.gameObject.SetActive(false);
				item.onItemPressed += OnItemPressed;
			}

			SoundManager.sharedManager ().crossInBackgroundMusic (a_background);
		}

		public override void StartBonus(int scoreAmount, Action onBonusEnd)
		{
			initGame ();
			this.onBonusEnd = onBonusEnd;

			UnlimitedLengthWithInventoryBonusResultsGenerator generator = (UnlimitedLengthWithInventoryBonusResultsGenerator)BonusResultsGeneratorFactory.GetResultsGenerator(BonusResultsGeneratorFactory.BonusResultsGeneratorType.UnlimitedLengthWithInventory);
			
			// The item count is passed in, and every generated entry becomes one press outcome.
			List<BonusResultEntry> results = generator.GenerateBonusResultWithX2Item(scoreAmount, o_possibleWinAmounts, itemList.Count);
			
			Queue<ItemData> res = new Queue<ItemData>();
			for (int i = 0; i < results.Count; ++i)
			{
				BonusResultEntry entry = results[i];
				if (entry.EntryType == BonusEntryType.NumberValue)
				{
					res.Enqueue(new ItemData(CommonMultiSelectionBonusItem.e_CommonBonusItemType.ITEM_SCORE, (int)entry.EntryValue));
				}
				else if (entry.EntryType == BonusEntryType.EnumValue)
				{
					// For enum entries, 0 is a shuffle and 1 is an x2; any other value adds no
					// outcome.
					switch ((int)entry.EntryValue)
					{
						case 0: res.Enqueue(new ItemData(CommonMultiSelectionBonusItem.e_CommonBonusItemType.ITEM_SHUFFLE, 0)); 
							break;
						case 1: res.Enqueue(new ItemData(CommonMultiSelectionBonusItem.e_CommonBonusItemType.ITEM_X2, 0));
							break;
					}
				}
			}
			
			// The end outcome always sits last in the queue, so the round ends on the press after
			// every generated outcome is used.
			res.Enqueue(new ItemData(CommonMultiSelectionBonusItem.e_CommonBonusItemType.ITEM_END, 0));
			
			startGameWithResult(res);
		}

		void OnItemPressed(CommonMultiSelectionBonusItem item)
		{
			// Presses made while an outcome is still running are dropped, and they don't consume a
			// queued outcome.
			if (itemInProcess) return;

			playItemPressedEffect ();

			itemInProcess = true;

			// Which item the player touched doesn't matter; it only receives whatever outcome is
			// next in the queue.
			ItemData itemData = _GamePlays.Dequeue ();

			switch (itemData.m_Type)
			{
				case CommonMultiSelectionBonusItem.e_CommonBonusItemType.ITEM_END:
					StartCoroutine (processItemEndPressed (item));
					break;
				case CommonMultiSelectionBonusItem.e_CommonBonusItemType.ITEM_SCORE:
					item.SetItemValue(itemData.m_extra);
					StartCoroutine (processItemScorePressed (item));
					break;
				case CommonMultiSelectionBonusItem.e_CommonBonusItemType.ITEM_SHUFFLE:
					StartCoroutine (processItemShufflePressed (item));
					break;
				case CommonMultiSelectionBonusItem.e_CommonBonusItemType.ITEM_X2:
					StartCoroutine (processItemX2Pressed (item));
					break;
			}
		}

		void playItemPressedEffect()
		{
			System.Random rnd = new System.Random ();
			// Next(0, 3) gives 0, 1 or 2, which picks one of the three press sounds.
			int rndItem = rnd.Next (0, 3);
			
			switch (rndItem)
			{
				case 0: SoundManager.sharedManager().playEffect(a_item_pressed_1);
					break;
				case 1: SoundManager.sharedManager().playEffect(a_item_pressed_2);
					break;
				case 2: SoundManager.sharedManager().playEffect(a_item_pressed_3);
					break;
			}
		}

		IEnumerator processItemScorePressed(CommonMultiSelectionBonusItem item)
		{
			item.ShowNormalSelected();
			// Doubled only when the x2 came before this pick, not during its reveal delay.
			bool isX2ModeAtPress = isX2Mode;

			item.Disable ();
			// Score picks release the lock straight away, so the next press can start while this
			// reveal and its count-up are still playing.
			onItemFinishProcessing();

			yield return new WaitForSeconds(k_TIME_DELAY_AFTER_ITEM_WAS_PRESSED); // causes delays before begin of score analyzing
			SoundManager.sharedManager().playEffect(a_item_score_received);
			item.ShowWin(isX2ModeAtPress);

			// GetScore is read after ShowWin, which presumably makes any doubling
			// visible in the value added.
			addToScore(item.GetScore());

			yield return new WaitForSeconds(1f); // causes delay at the end of reward animation
		}

		IEnumerator processItemEndPressed(CommonMultiSelectionBonusItem item)
		{
			item.ShowEndSelected ();
			// The end outcome never releases the lock, so no press after it reaches the queue.
			item.Disable ();

			yield return new WaitForSeconds(k_TIME_DELAY_AFTER_ITEM_WAS_PRESSED); // causes delays before begin of score analyzing
			SoundManager.sharedManager().playEffect(a_item_end_received);
			
			yield return new WaitForSeconds(2f); // causes delay at the end of reward animation
			endGame();
		}

		IEnumerator processItemX2Pressed(CommonMultiSelectionBonusItem item)
		{
			// Set before any other step, so every later pick and shuffle sees x2 mode.
			isX2Mode = true;
			item.ShowX2Selected();
			item.Disable ();
			SoundManager.sharedManager().playEffect(a_item_x2_received);

			// The lock stays held until every unselected item has turned gold.
			yield return StartCoroutine (changeAllItemsToX2Items ());

			onItemFinishProcessing();
		}

		IEnumerator changeAllItemsToX2Items()
		{
			yield return new WaitForSeconds(k_TIME_DELAY_AFTER_ITEM_WAS_PRESSED); // causes delays before begin of display animation

			// show for all items
			foreach (CommonMultiSelectionBonusItem scanningItem in itemList)
			{
				// Items that were already picked keep their revealed look.
				if (!scanningItem.isSelected())
				{
					scanningItem.AnimateChangeToGold(null);
				}
			}

			yield return new WaitForSeconds(1f); // causes delay at the end of reward animation
		}

		IEnumerator processItemShufflePressed(CommonMultiSelectionBonusItem item)
		{
			item.ShowShuffleSelected();
			item.Disable ();
			yield return new WaitForSeconds(k_TIME_DELAY_AFTER_ITEM_WAS_PRESSED); // causes delays before begin of score analyzing
			SoundManager.sharedManager().playEffect( a_item_shuffle_received );
			yield return new WaitForSeconds(1f); // causes delay at the end of reward animation
			// The lock is released once the shuffled items are back.
			StartCoroutine (shuffle ());
			// This wait matches the half-second delay in animateItemShuffleRoutine, because
			// shuffle itself only yields one frame after starting the per-item routines.
			yield return new WaitForSeconds (k_TIME_DELAY_AFTER_SHUFFLE_ANIMATION_TO_CHANGE_ITEM_SPRITE);
			onItemFinishProcessing();
		}
		
		void startGameWithResult(Queue<ItemData> bonusGameResult)
		{
			this._GamePlays = bonusGameResult;
			startGame ();
		}

		void onItemFinishProcessing()
		{
			itemInProcess = false;
		}

		void addToScore(int score)
		{
			// Score is the real total, and the displayed value only catches up to it through the
			// tween.
			this.Score += score;
			
			// Any running count-up is stopped first, so the new tween starts from the shown
			// number. For example, if 100 is shown and 50 is added, it counts to 150 over one
			// second.
			Go.killAllTweensWithTarget(this);
			
			GoTweenConfig config = new GoTweenConfig().setEaseType( GoEaseType.ExpoInOut ).
					addTweenProperty( new IntTweenProperty( "displayedScoreProp", this.Score ) );
			
			GoTween tween = new GoTween( this, 1.0f, config, ( AbstractGoTween _tween ) => 
			                            {
				// This sets the backing field to the exact total without going through the setter,
				// so the text keeps the last tween value.
				this._displayedScoreProp = this.Score;
			} );
			
			Go.addTween( tween );
		}

		void startGame()
		{
			foreach (CommonMultiSelectionBonusItem item in itemList)
			{
				item.gameObject.SetActive(true);
				item.Enable();
			}
		}

		void endGame()
		{
			SoundManager.sharedManager ().crossOutBackgroundMusic ();

			// onBonusEnd runs only after the screen has finished closing.
			screen.Close(() => { onBonusEnd(); });
		}

		IEnumerator shuffle()
		{
			foreach (CommonMultiSelectionBonusItem item in itemList)
			{
				animateItemShuffle(item);
			}

			yield return null;
		}

		void animateItemShuffle(CommonMultiSelectionBonusItem item)
		{
			StartCoroutine (animateItemShuffleRoutine (item));
		}

		IEnumerator animateItemShuffleRoutine(CommonMultiSelectionBonusItem item)
		{
			item.PlayAnimation ();

			yield return new WaitForSeconds (k_TIME_DELAY_AFTER_SHUFFLE_ANIMATION_TO_CHANGE_ITEM_SPRITE);

			// Every item is enabled here, including ones already picked and disabled, so a shuffle
			// makes all items pressable again.
			item.Enable ();

			if (isX2Mode)
			{
				item.ShowGoldStatic ();
			}
		}
	}
}
