using UnityEngine;

/// <summary>
/// Holds the carousel scroll value so it can outlive a reload of the lobby scene.
/// </summary>
public class LegendSlotsLobbyPersistentData : MonoBehaviour {

    public float _lastScrollAreaPosition;

	// Use this for initialization
	void Start () {
        _lastScrollAreaPosition = 0;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
