using UnityEngine;

/// <summary>
/// Holds the lobby scroll position; the GUI creates this object by name when none exists.
/// </summary>
public class PandaSlotsLobbyPersistentData : MonoBehaviour 
{
    public float _lastScrollAreaPosition = 0;

	// Use this for initialization
	void Start () {
        // Start resets the value to 0, so a restore only works if it is read before that runs.
        _lastScrollAreaPosition = 0;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
