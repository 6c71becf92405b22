using System;
using UnityEngine;

namespace MelriRia {
	/// <summary>
	/// The auto-spin toggle of the vertical machine screen: passes presses on and shows whether
	/// auto-spin is on with its pressed sprite and its particles.
	/// </summary>
	public class AutoSpinButton : MonoBehaviour {
		private const string PRESSED_SPRITE = "Bt_Auto_Spin_02";
		private const string RELEASED_SPRITE = "Bt_Auto_Spin_01";

		public tk2dUIItem UIButton;
		public ParticleSystem particles;
		public Action onPress;

		void Start() {
			UIButton.OnClick += onClick;
		}

		private void onClick() {
			onPress();
		}

		public void setButtonPressedState(bool isPressed) {
			UIButton.GetComponentInChildren<tk2dSprite>().SetSprite(isPressed ? PRESSED_SPRITE : RELEASED_SPRITE);
		}

		public void SetParticleState(bool isOn) {
			if (isOn) {
				particles.Play();
			} else {
				particles.Stop();
			}
		}
	}
}
