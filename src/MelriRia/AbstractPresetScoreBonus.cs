using System;
using UnityEngine;

namespace MelriRia {
	/// <summary>
	/// The component of a bonus prefab that plays the bonus for the win it is given.
	/// </summary>
	public abstract class AbstractPresetScoreBonus : MonoBehaviour, IPresetScoreBonus {
		protected string resourceRequestTag;
		protected int bonusDenominator;

		// Shown unless the one who starts the bonus says otherwise
		public bool ShouldShowInstructions { get; set; } = true;

		public void SetResourceRequestTag(string resourceRequestTag) {
			this.resourceRequestTag = resourceRequestTag;
		}

		public void SetBonusDenominator(int denominator) {
			bonusDenominator = denominator;
		}

		public abstract void StartBonus(int scoreAmount, Action onBonusEnd);
	}
}
