/*
 * Presents the collect-bonus button. Presses are forwarded through OnCollectPress, and Display
 * switches the label between the collect prompt, with its sprite shown, and a supplied time
 * string.
 */
using UnityEngine;
using TMPro;

public class PandaSlotsLobbyCollectButton : MonoBehaviour {
	public tk2dUIItem button;
	public TextMeshPro textMesh;

	//Collect command graphics
	public tk2dSprite buttonGraphic;
	public GameObject collectSprite;
	public System.Action OnCollectPress;
	
	private bool isTicking = false;
	// Use this for initialization
	void Start () {	
		// OnDown fires on press rather than on release, and OnCollectPress must be assigned by
		// then.
		button.OnDown += onCollect;
	}

    void onCollect()
    {
		OnCollectPress();
        
    }

	public void Display(bool canCollect, string newTimeString)
    {
        if(canCollect)
		{
			isTicking = true;
			gameObject.SetActive(true);
			collectSprite.SetActive(true);
			textMesh.text = "COLLECT BONUS";
		}
		else
		{
			// Only the text changes here, so collectSprite and the object's active state stay as
			// they were.
			textMesh.text = newTimeString;
		}
    }

	public void setEnabled(bool isEnabled)
	{
		button.enabled = isEnabled;
	}
	

    // Update is called once per frame
	void Update () 
	{
	}
}
