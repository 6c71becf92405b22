using UnityEngine;

/// <summary>
/// Holds the lobby scroll fraction on an object outside the lobby GUI.
/// </summary>
public class TurboSlotsLobbyPersistentData : MonoBehaviour {
	
	public float _lastScrollAreaPosition;
	
	// Use this for initialization
	void Start () {
		
		_lastScrollAreaPosition = 0;
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
