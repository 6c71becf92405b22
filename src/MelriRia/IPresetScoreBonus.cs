using System;

namespace MelriRia {
	/// <summary>
	/// A bonus game whose win is decided before it starts: the game shows how the win is made up.
	/// </summary>
	public interface IPresetScoreBonus {
		bool ShouldShowInstructions { set; }

		void SetResourceRequestTag(string resourceRequestTag);

		void SetBonusDenominator(int denominator);

		void StartBonus(int scoreAmount, Action onBonusEnd);
	}
}
