using System;
using UnityEngine;

namespace MelriRia.Bonuses
{
	/// <summary>
	/// An item of the item selection bonus; a press goes to the bonus.
	/// </summary>
	public class ItemSelectionBonusItem : MonoBehaviour
	{
		public event Action<ItemSelectionBonusItem> onItemPressed;

		public tk2dUIItem button;
		public tk2dSprite sprite;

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
	}
}
