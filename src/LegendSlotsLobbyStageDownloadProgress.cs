/*
 * Shows a pulsing text sprite and a clipped progress bar while a stage downloads.
 * StartDownloadSequence makes both visible, resets the bar to empty and starts a scale tween that
 * restarts itself in the opposite direction each time it completes. FinishDownloadSequence hides
 * both and kills every tween on the text transform, which is the only thing that ends that chain.
 */
using UnityEngine;

public class LegendSlotsLobbyStageDownloadProgress : MonoBehaviour {
	public tk2dSprite _downloadingTextSprite;
	public tk2dClippedSprite _downloadProgressSprite;
    
    private enum ScaleDirection
    {
        UP,
        DOWN
    }

	// Use this for initialization
	void Start () 
	{
		SetVisibility(false);
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
	
	private void RunTextScaleAnimation(ScaleDirection direction)
	{
        // Each leg scales to 1.05 or back to 1 over one second. The completion callback flips the
        // direction and recurses, so the pulse keeps running until its tweens are killed.
        float targetScale = (direction == ScaleDirection.UP) ? 1.05f : 1f;
        
        var tweenConfig = new GoTweenConfig()
            .addTweenProperty(new ScaleTweenProperty(new Vector3(targetScale, targetScale, 1), false))
            .setEaseType(GoEaseType.SineInOut);
            
        var tween = new GoTween(_downloadingTextSprite.transform, 1, tweenConfig, (a) => 
                                        { 
                                            ScaleDirection newDir = (direction == ScaleDirection.UP) ? ScaleDirection.DOWN : ScaleDirection.UP;
                                            RunTextScaleAnimation(newDir);
                                        }
                             );
                                             
        Go.addTween(tween);
    }
	
	private void SetVisibility(bool show)
	{
		_downloadingTextSprite.gameObject.SetActive(show);
		_downloadProgressSprite.gameObject.SetActive(show);
	}
	
	public void StartDownloadSequence()
	{
		SetVisibility(true);
		SetProgress(0f);
		RunTextScaleAnimation(ScaleDirection.UP);
	}
	
	public void FinishDownloadSequence()
	{
		SetVisibility(false);
		Go.killAllTweensWithTarget(_downloadingTextSprite.transform);
	}
	
	public void SetProgress(float progress)
	{
		// The clamped value becomes the clip height, so 0.4 shows 40% of the bar and an
		// out-of-range 1.3 shows it full.
		float normalizedProgress = Mathf.Clamp(progress, 0f, 1f);
		
        // Rect is a struct, so the copy must be changed and assigned back before the sprite sees
        // the new height.
        Rect clipRect = _downloadProgressSprite.ClipRect;
        clipRect.height = normalizedProgress;
        _downloadProgressSprite.ClipRect = clipRect;
	}
}
