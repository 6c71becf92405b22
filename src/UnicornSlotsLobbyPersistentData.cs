using UnityEngine;

/// <summary>
/// Holds the lobby scroll position on an object found by name, so the value can be carried between
/// lobby loads.
/// </summary>
public class UnicornSlotsLobbyPersistentData : MonoBehaviour {

    public float _lastScrollAreaPosition = 0.0f;
	// Use this for initialization
	void Start () {
		// Start resets the saved position to zero when this component first starts.
		this._lastScrollAreaPosition = 0.0f;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
