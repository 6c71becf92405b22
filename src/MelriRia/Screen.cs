using System;
using UnityEngine;

namespace MelriRia {
	/// <summary>
	/// A full screen shown over the stage (a bonus game, a gift screen); closing it removes it.
	/// </summary>
	public class Screen : MonoBehaviour {
		public void Close(Action onClosed) {
			Destroy(gameObject);
			if (onClosed != null) {
				onClosed();
			}
		}
	}
}
