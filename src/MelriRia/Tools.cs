using System.Collections;
using System.Globalization;
using UnityEngine;

namespace MelriRia {
	public static class Tools {
		private const float COIN_LAUNCH_INTERVAL = 0.05f;

		/// <summary>
		/// The number with thousands separators, e.g. 1234567 gives "1,234,567".
		/// </summary>
		public static string getNumericFormatString(long number) {
			return number.ToString("N0", CultureInfo.InvariantCulture);
		}

		public static string getPlatformName() {
			switch (Application.platform) {
				case RuntimePlatform.Android:
					return "android";
				case RuntimePlatform.IPhonePlayer:
					return "ios";
				default:
					return Application.platform.ToString().ToLowerInvariant();
			}
		}

		public static void openUrl(string url) {
			Application.OpenURL(url);
		}

		/// <summary>
		/// Stops input on the button and shows the given sprite on it; no button is allowed.
		/// </summary>
		public static void disableButton(tk2dUIItem button, string spriteName = null) {
			setButtonState(button, false, spriteName);
		}

		public static void enableButton(tk2dUIItem button, string spriteName = null) {
			setButtonState(button, true, spriteName);
		}

		private static void setButtonState(tk2dUIItem button, bool isEnabled, string spriteName) {
			if (button == null) {
				return;
			}
			button.enabled = isEnabled;
			if (spriteName != null) {
				button.GetComponentInChildren<tk2dSprite>().SetSprite(spriteName);
			}
		}

		/// <summary>
		/// Coins fly one after another from one point to the other and are removed on arrival.
		/// </summary>
		public static void ShootCoinsAt(Vector3 from, Vector3 to, float duration, int coinCount, MonoBehaviour coroutineHost) {
			coroutineHost.StartCoroutine(shootCoins(from, to, duration, coinCount));
		}

		private static IEnumerator shootCoins(Vector3 from, Vector3 to, float duration, int coinCount) {
			for (int i = 0; i < coinCount; i++) {
				GameObject coin = new GameObject("Coin");
				coin.AddComponent<tk2dSprite>();
				coin.transform.position = from;
				GoTweenConfig config = new GoTweenConfig()
					.addTweenProperty(new PositionTweenProperty(to, false, false))
					.setEaseType(GoEaseType.SineIn);
				Go.addTween(new GoTween(coin.transform, duration, config, tween => Object.Destroy(coin)));
				yield return new WaitForSeconds(COIN_LAUNCH_INTERVAL);
			}
		}
	}
}
