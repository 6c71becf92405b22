using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MelriRia.Bonuses
{
	/// <summary>
	/// A bonus where each pick sends the item to a bucket, until one bucket is full: that bucket
	/// wins the preset score. The IItemSelectionAnimationComponent on this object shows it all; the
	/// Screen on this object is closed at the end.
	/// </summary>
	[RequireComponent(typeof(Screen))]
	public class ItemSelectionBonus : AbstractPresetScoreBonus
	{
		public int itemsToFillBucket = 3;

		// The bucket of each pick, in order; the last fills the winning bucket
		public List<BonusResultEntry> resultsAsList;
		public int resultScore;

		private IItemSelectionAnimationComponent animationComponent;
		private Action onBonusEnd;
		private int pickCount = 0;
		private bool canPick = false;
		private readonly System.Random random = new System.Random();

		public override void StartBonus(int scoreAmount, Action onBonusEnd)
		{
			this.onBonusEnd = onBonusEnd;
			resultScore = scoreAmount;
			animationComponent = (IItemSelectionAnimationComponent)GetComponent(typeof(IItemSelectionAnimationComponent));
			animationComponent.init();

			ItemSelectionBonusItem[] items = GetComponentsInChildren<ItemSelectionBonusItem>();
			foreach (ItemSelectionBonusItem item in items)
			{
				item.onItemPressed += OnItemPressed;
			}
			resultsAsList = makeResults(GetComponentsInChildren<ItemSelectionBucket>().Length, items.Length);

			animationComponent.PlayGameStartAnimation(() => canPick = true);
		}

		void OnItemPressed(ItemSelectionBonusItem item)
		{
			if (!canPick)
			{
				return;
			}
			item.button.enabled = false;
			BonusResultEntry result = resultsAsList[pickCount++];
			canPick = pickCount < resultsAsList.Count;
			animationComponent.animateAction(result, item, canPick ? (Action)null : endGame);
		}

		void endGame()
		{
			animationComponent.playGameOverAnimation(() => GetComponent<Screen>().Close(onBonusEnd));
		}

		/// <summary>
		/// The other buckets get fewer items than fill a bucket, as many as the items allow besides
		/// the winner's; the winner's last item comes last.
		/// </summary>
		private List<BonusResultEntry> makeResults(int bucketCount, int itemCount)
		{
			int winner = random.Next(bucketCount);
			List<int> buckets = Enumerable.Repeat(winner, itemsToFillBucket - 1).ToList();
			for (int bucket = 0; bucket < bucketCount; bucket++)
			{
				int count = bucket == winner ? 0 : random.Next(itemsToFillBucket);
				for (int i = 0; i < count && buckets.Count < itemCount - 1; i++)
				{
					buckets.Add(bucket);
				}
			}
			buckets = buckets.OrderBy(bucket => random.Next()).ToList();
			buckets.Add(winner);
			return buckets.Select(bucket => new BonusResultEntry(BonusEntryType.NumberValue, bucket)).ToList();
		}
	}
}
