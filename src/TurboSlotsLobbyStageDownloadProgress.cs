/*
 * Shows download state on a lobby stage button. StartDownloadSequence reveals the download group,
 * resets progress, shrinks the button to 0.75 and starts a looping fade on the downloading text.
 * SetProgress clips the progress sprite's height to the clamped fraction. FinishDownloadSequence
 * hides the group, scales the button back to 1 and kills the text tweens.
 */
using UnityEngine;

public class TurboSlotsLobbyStageDownloadProgress : MonoBehaviour {

	public GameObject _stageDownloadGroup;
	public tk2dSprite _downloadingTextSprite;
	public tk2dClippedSprite _downloadProgressSprite;
	public GameObject _stageButton;

	enum ScaleDirection { Down, Up };
	enum FadeDirection { In, Out };

	void Awake()
	{
		// The download group stays hidden until a download starts.
		SetVisibility(false);
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void RunTextFadeAnimation(FadeDirection direction)
	{
		Color targetColor;
		// In goes to white and Out to mid grey, each over 1 second.
		if (direction == FadeDirection.In)
			targetColor = new Color(1f, 1f, 1f);
		else
			targetColor = new Color(0.5f, 0.5f, 0.5f);
		
		GoTweenConfig config = new GoTweenConfig();
		
		var tweenColor = new ColorTweenProperty("color", targetColor, false);
		
		config.addTweenProperty (tweenColor);
		config.setEaseType (GoEaseType.SineInOut);
		
		GoTween tween = new GoTween(_downloadingTextSprite, 1f, config, (t) =>
		                            {
			// Each finished fade starts the opposite one, so the loop runs until
			// FinishDownloadSequence kills tweens on the text sprite.
			var newDirection = (direction == FadeDirection.In) ?  FadeDirection.Out : FadeDirection.In;
			RunTextFadeAnimation(newDirection);
		});
		
		Go.addTween(tween);
	}

	void RunButtonScaleAnimation(ScaleDirection direction)
	{
		Vector3 tagetScale;
		
		// Up targets 0.75 scale and Down targets 1.
		if (direction == ScaleDirection.Up)
			tagetScale = new Vector3(0.75f, 0.75f, 1f);
		else
			tagetScale = new Vector3(1f, 1f, 1f);
		
		GoTweenConfig config = new GoTweenConfig();
		
		var tweenScale = new ScaleTweenProperty(tagetScale, false);
		
		config.addTweenProperty (tweenScale);
		config.setEaseType (GoEaseType.SineInOut);
		
		GoTween tween = new GoTween(_stageButton.transform, 0.5f, config, (t) => {});
		
		Go.addTween(tween);
	}

	void SetVisibility(bool show)
	{
		_stageDownloadGroup.SetActive(show);
	}

	public void StartDownloadSequence()
	{
		SetVisibility(true);

		SetProgress(0);
		
		RunButtonScaleAnimation(ScaleDirection.Up);
		RunTextFadeAnimation(FadeDirection.Out);
	}

	public void FinishDownloadSequence()
	{
		SetVisibility(false);

		RunButtonScaleAnimation(ScaleDirection.Down);
		// Only the text fade loop is killed; the scale-down tween just added runs to completion.
		Go.killAllTweensWithTarget(_downloadingTextSprite);

	}

	public void SetProgress(float progress)
	{
		// Example: 1.4 becomes 1 and -0.2 becomes 0.
		float currCorrectedProgress = Mathf.Clamp(progress, 0f, 1f);

		// Create a copy since a Rect is a struct.
		Rect r = _downloadProgressSprite.ClipRect;

		// Only the height is changed, so the bar fills along one axis, e.g. progress 0.3 gives
		// height 0.3.
		r.height = currCorrectedProgress;

		_downloadProgressSprite.ClipRect = r;

	}
}
