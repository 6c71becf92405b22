/*
 * A collect button outside the namespace. It raises OnCollectPress when pressed down, shows either
 * the collect sprite or the countdown text, and dims the sprite while disabled.
 */
using UnityEngine;

public class TurboSlotsLobbyCollectButton : MonoBehaviour {

	public tk2dUIItem button;
	public tk2dTextMesh textMesh;
	public tk2dSprite buttonGraphic;
	public GameObject collectSprite;
	private bool canCollect;
	
	public System.Action OnCollectPress;
	
	// Use this for initialization
	void Start () {
		// OnDown fires on press, not on release.
		button.OnDown += onCollect;
	}
	
	private void onCollect()
	{
		// Invoked with no null check, so the lobby must assign it first.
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
			// This branch does not reset colors or active state.
			collectSprite.SetActive(false);
			textMesh.text = newTimeString;
		}
	}

    public void setEnabled(bool isEnabled)
    {
        button.enabled = isEnabled;

        if (isEnabled)
        {
            collectSprite.renderer.material.color = new Color(1, 1, 1, 1);
        }
        else
        {
            // Disabled state is shown at half alpha.
            collectSprite.renderer.material.color = new Color(1, 1, 1, 0.5f);
        }
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
