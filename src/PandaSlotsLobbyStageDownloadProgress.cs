using UnityEngine;

/// <summary>
/// Hides its download group on Awake; StartDownloadSequence shows it and FinishDownloadSequence
/// hides it again. Progress fills horizontally.
/// </summary>
public class PandaSlotsLobbyStageDownloadProgress : MonoBehaviour {

	public GameObject _stageDownloadGroup;
	public tk2dSprite _downloadingTextSprite;
	public tk2dClippedSprite _downloadProgressSprite;
	public GameObject _stageButton;

	enum ScaleDirection { Down, Up };
	enum FadeDirection { In, Out };

	void Awake()
	{
		SetVisibility(false);
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void SetVisibility(bool show)
	{
		_stageDownloadGroup.SetActive(show);
	}

	public void StartDownloadSequence()
	{
		SetVisibility(true);

		SetProgress(0);
	}

	public void FinishDownloadSequence()
	{
		SetVisibility(false);
	}

	public void SetProgress(float progress)
	{
		// Progress outside 0..1 is clamped, so 1.4 draws as full and -0.2 as empty.
		float currCorrectedProgress = Mathf.Clamp(progress, 0f, 1f);

		// Create a copy since a Rect is a struct.
		Rect r = _downloadProgressSprite.ClipRect;

		// Width is a fraction of the sprite, e.g. 0.25 clips to the left quarter.
		r.width = currCorrectedProgress;

		_downloadProgressSprite.ClipRect = r;
	}
}
