/*
 * A collect button that calls OnCollectPress when its tk2dUIItem is pressed down. Display switches
 * between the collect sprite and the countdown text.
 */
using UnityEngine;

namespace MelriRia{
	public class UnicornSlotsLobbyCollectButton : MonoBehaviour {
		
		public tk2dUIItem button;
		public tk2dTextMesh textMesh;
		public tk2dSprite buttonGraphic;
		public GameObject collectSprite;
		private bool canCollect;
		
		public System.Action OnCollectPress;
		
		// Use this for initialization
		void Start () {
			button.OnDown += onCollect;
		}
		
		private void onCollect()
		{
			// Invoked with no null check, so it must be assigned before the first press.
			OnCollectPress ();
		}
		
		public void Display(bool canCollect, string newTimeString)
		{
			if (canCollect){
				this.canCollect = true;
				
				buttonGraphic.color = new Color(1,1,1,1);
				textMesh.color = new Color(1, 1, 1, 1);
				
				this.gameObject.SetActive(true);
				collectSprite.SetActive(true);
				textMesh.text = string.Empty;
			}
			else{
				// Hides only the sprite and shows the time; the colors and active state set by the
				// other branch stay as they are.
				collectSprite.SetActive(false);
				textMesh.text = newTimeString;
			}
		}
		
		public void setEnabled(bool isEnabled)
		{
			button.enabled = isEnabled;
			
			// When disabled, the sprite's material is set to half alpha.
			if (isEnabled)
			{
				collectSprite.renderer.material.color = new Color(1, 1, 1, 1);
			}
			else
			{
				collectSprite.renderer.material.color = new Color(1, 1, 1, 0.5f);
			}
		}
	}
}
