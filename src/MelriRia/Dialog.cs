using System;
using UnityEngine;

namespace MelriRia {
	/// <summary>
	/// A dialog or alert prefab's script: shows the message and the button texts; a button press
	/// calls its action and closes the dialog.
	/// </summary>
	public class Dialog : MonoBehaviour {
		public tk2dTextMesh messageText;
		public tk2dUIItem button1;
		public tk2dTextMesh button1Text;
		public tk2dUIItem button2;
		public tk2dTextMesh button2Text;

		public Action onButton1Press;
		public Action onButton2Press;

		void Start() {
			button1.OnClick += () => close(onButton1Press);
			if (button2 != null) {
				button2.OnClick += () => close(onButton2Press);
			}
		}

		public void setTexts(string message, string button1Label, string button2Label) {
			messageText.text = message;
			button1Text.text = button1Label;
			if (button2 != null) {
				button2Text.text = button2Label;
			}
		}

		private void close(Action onPress) {
			if (onPress != null) {
				onPress();
			}
			Destroy(gameObject);
		}
	}
}
