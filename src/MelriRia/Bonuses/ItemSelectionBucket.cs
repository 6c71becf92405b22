using UnityEngine;

namespace MelriRia.Bonuses
{
	/// <summary>
	/// A bucket of the bucket bonus; it counts the items that land in it.
	/// </summary>
	public class ItemSelectionBucket : MonoBehaviour
	{
		public int itemCount = 0;

		public void addItemToBucket()
		{
			itemCount++;
		}
	}
}
