using System;

namespace MelriRia.Bonuses
{
	/// <summary>
	/// What an item selection bonus shows: its start, each pick going to its result, its end.
	/// </summary>
	public interface IItemSelectionAnimationComponent
	{
		void init();

		void PlayGameStartAnimation(Action onComplete);

		void animateAction(BonusResultEntry result, ItemSelectionBonusItem item, Action onComplete);

		void playGameOverAnimation(Action onComplete);
	}
}
