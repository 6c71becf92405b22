using UnityEngine;

[RequireComponent (typeof (tk2dTextMesh))]
public class SynchedText : MonoBehaviour {
	public tk2dTextMesh textToCopy;
	private tk2dTextMesh textToSync;

	// Use this for initialization
	void Start () {
		this.textToSync = GetComponent<tk2dTextMesh>();
	}

	
	// Update is called once per frame
	void Update () {
		// Copies the text every frame, so the copy changes within a frame of its source.
		this.textToSync.text = this.textToCopy.text;
	}
}
