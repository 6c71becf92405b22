using UnityEngine;

namespace MelriRia {
	/// <summary>
	/// Opens dialogs and alerts from their prefabs, looked up by name through ResourceManager.
	/// </summary>
	public class DialogManager {
		public static string PURCHASE_ALERT = "PurchaseAlert";
		public static string EXIT_DIALOG_NAME = "ExitDialog";

		private static DialogManager instance;

		public static DialogManager sharedManager() {
			if (instance == null) {
				instance = new DialogManager();
			}
			return instance;
		}

		public Dialog displayAlert(string dialogName, string message, string buttonText, string resourceRequestTag) {
			return displayDialog(dialogName, message, buttonText, null, resourceRequestTag);
		}

		/// <summary>
		/// Returns null when there is no prefab for the dialog.
		/// </summary>
		public Dialog displayDialog(string dialogName, string message, string button1Text, string button2Text, string resourceRequestTag) {
			GameObject prefab = ResourceManager.sharedManager.LoadPrefab(dialogName, resourceRequestTag);
			if (prefab == null) {
				return null;
			}
			Dialog dialog = ((GameObject)Object.Instantiate(prefab)).GetComponent<Dialog>();
			dialog.setTexts(message, button1Text, button2Text);
			return dialog;
		}
	}
}
