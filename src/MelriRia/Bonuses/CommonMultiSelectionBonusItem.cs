using System;
using UnityEngine;

namespace MelriRia.Bonuses
{
	/// <summary>
	/// An item of the pick bonus. A press while it is enabled goes to the bonus, which then shows on
	/// the item what the pick revealed: each look is a sprite of the item, each animation a trigger
	/// of its animator.
	/// </summary>
	public class CommonMultiSelectionBonusItem : MonoBehaviour
	{
		public enum e_CommonBonusItemType
		{
			ITEM_SCORE,
			ITEM_SHUFFLE,
			ITEM_X2,
			ITEM_END
		}

		public event Action<CommonMultiSelectionBonusItem> onItemPressed;

		public tk2dUIItem button;
		public tk2dSprite sprite;
		public tk2dTextMesh valueText;
		public Animator animator;

		public string closedSpriteName = "item_closed";
		public string goldSpriteName = "item_gold";
		public string scoreSpriteName = "item_score";
		public string x2SpriteName = "item_x2";
		public string shuffleSpriteName = "item_shuffle";
		public string endSpriteName = "item_end";

		private bool selected = false;
		private int value = 0;
		private bool doubled = false;

		void Awake()
		{
			button.OnClick += () =>
			{
				if (onItemPressed != null)
				{
					onItemPressed(this);
				}
			};
		}

		/// <summary>
		/// Closed again and open to presses, as at the start of a round.
		/// </summary>
		public void Enable()
		{
			selected = false;
			doubled = false;
			valueText.text = "";
			sprite.SetSprite(closedSpriteName);
			button.enabled = true;
		}

		public void Disable()
		{
			button.enabled = false;
		}

		public bool isSelected()
		{
			return selected;
		}

		public void SetItemValue(int value)
		{
			this.value = value;
		}

		public int GetScore()
		{
			return doubled ? value * 2 : value;
		}

		public void ShowWin(bool isX2Mode)
		{
			doubled = isX2Mode;
			valueText.text = Tools.getNumericFormatString(GetScore());
		}

		public void ShowNormalSelected()
		{
			showSelected(scoreSpriteName);
		}

		public void ShowEndSelected()
		{
			showSelected(endSpriteName);
		}

		public void ShowX2Selected()
		{
			showSelected(x2SpriteName);
		}

		public void ShowShuffleSelected()
		{
			showSelected(shuffleSpriteName);
		}

		public void ShowGoldStatic()
		{
			sprite.SetSprite(goldSpriteName);
		}

		public void PlayAnimation()
		{
			animator.SetTrigger("Shuffle");
		}

		public void AnimateChangeToGold(Action onComplete)
		{
			animator.SetTrigger("ChangeToGold");
			ShowGoldStatic();
			if (onComplete != null)
			{
				onComplete();
			}
		}

		private void showSelected(string spriteName)
		{
			selected = true;
			sprite.SetSprite(spriteName);
		}
	}
}
