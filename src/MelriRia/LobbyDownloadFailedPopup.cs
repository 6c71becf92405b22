using System;
using UnityEngine;

namespace MelriRia {
	/// <summary>
	/// Tells that a machine could not be downloaded; a press closes it.
	/// </summary>
	public class LobbyDownloadFailedPopup : MonoBehaviour {
		public tk2dUIItem closeButton;

		public void Show(Action onClose) {
			closeButton.OnClick += () => {
				onClose();
				Destroy(gameObject);
			};
		}
	}
}
