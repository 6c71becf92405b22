using System.Collections.Generic;
using System.Linq;

namespace MelriRia.Bonuses
{
	/// <summary>
	/// Makes the picks of a bonus whose items all come back after a shuffle, so a win of any size
	/// can be shown with few items: amounts from the list, then an x2 after which each amount counts
	/// double, with a shuffle whenever the items of a round run out.
	/// </summary>
	public class UnlimitedLengthWithInventoryBonusResultsGenerator
	{
		// The enumeration values of the bonus's special items
		public const int SHUFFLE = 0;
		public const int X2 = 1;

		private readonly System.Random random = new System.Random();

		/// <summary>
		/// Amounts counted once plus twice the amounts after the x2 make up the score. Each round
		/// holds one pick fewer than the items, leaving one for the shuffle or the end that closes it.
		/// </summary>
		public List<BonusResultEntry> GenerateBonusResultWithX2Item(int scoreAmount, List<int> possibleWinAmounts, int itemCount)
		{
			List<int> doubledAmounts = pickAmounts(random.Next(scoreAmount / 2 + 1), possibleWinAmounts);
			int singleTotal = scoreAmount - 2 * doubledAmounts.Sum();
			List<int> amounts = pickAmounts(singleTotal, possibleWinAmounts);
			// A rest smaller than every amount of the list is shown as an amount of its own
			if (singleTotal > amounts.Sum())
			{
				amounts.Add(singleTotal - amounts.Sum());
			}

			List<BonusResultEntry> picks = amounts.Select(amount => new BonusResultEntry(BonusEntryType.NumberValue, amount)).ToList();
			picks.Add(new BonusResultEntry(BonusEntryType.EnumValue, X2));
			picks.AddRange(doubledAmounts.Select(amount => new BonusResultEntry(BonusEntryType.NumberValue, amount)));

			List<BonusResultEntry> results = new List<BonusResultEntry>();
			for (int i = 0; i < picks.Count; i++)
			{
				if (i > 0 && i % (itemCount - 1) == 0)
				{
					results.Add(new BonusResultEntry(BonusEntryType.EnumValue, SHUFFLE));
				}
				results.Add(picks[i]);
			}
			return results;
		}

		// Random amounts of the list for as long as one fits in what is left of the total
		private List<int> pickAmounts(int total, List<int> possibleWinAmounts)
		{
			List<int> amounts = new List<int>();
			List<int> fitting;
			while ((fitting = possibleWinAmounts.Where(amount => amount <= total).ToList()).Count > 0)
			{
				int amount = fitting[random.Next(fitting.Count)];
				amounts.Add(amount);
				total -= amount;
			}
			return amounts;
		}
	}
}
