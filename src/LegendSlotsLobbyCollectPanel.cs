/*
 * Slides a collect panel up from below the screen when collecting becomes possible, and when it
 * stops being possible shows the countdown text for three seconds before sliding the panel away.
 * SetPanelStatus is the entry point: it compares the request with the panel's active state and
 * drops it while a tween is running, using _isSliding, which SlideIn and SlideOut set and their
 * tween callbacks clear.
 */
using UnityEngine;
using System.Collections;
using System;

public class LegendSlotsLobbyCollectPanel : MonoBehaviour
{
	public tk2dTextMesh _collectText;
	public tk2dTextMesh _collectTimeText;
	
	private Vector3 _offscreenPosition;
	private bool _isSliding;
	private string _collectMessage;
	private bool _showCollectTimeComplete;

	// Use this for initialization
	private void Awake()
	{
		_offscreenPosition = gameObject.transform.position;
		_isSliding = false;
		_showCollectTimeComplete = false;
		_collectMessage = _collectText.text;
	}

	void Start()
	{
		// Starting inactive means the first SetPanelStatus(true) passes the early-return check,
		// while a false request is ignored until the panel has been shown.
		gameObject.SetActive(false);
		_collectText.enabled = true;
		_collectTimeText.enabled = false;
	}
	
	// Update is called once per frame
	void Update()
	{
	}

	public void SetPanelStatus(bool enabled, string collectTimeString)
	{
		// A request made during a slide is dropped, not queued, so the caller must send it again
		// once the tween ends.
		if(enabled == gameObject.activeInHierarchy || _isSliding)
		{
			return;
		}
		
		if(enabled)
		{
			_collectText.gameObject.SetActive(true);
			_collectTimeText.gameObject.SetActive(false);
			
			Vector3 pos = gameObject.transform.position;
			
			// Parks the panel just below y = 0 by its own rendered height, so the slide starts off
			// screen; a panel 40 units tall starts at y = -40.
			pos.y = -gameObject.renderer.bounds.size.y;
			transform.position = pos;
			SlideIn();
		}
		else
		{
			_collectText.gameObject.SetActive(false);
			_collectTimeText.gameObject.SetActive(true);
			_collectTimeText.text = collectTimeString;
			
			// The flag stays set from the coroutine's start until the slide-out finishes, so
			// repeated false calls during the wait only refresh the countdown text.
			if(!_showCollectTimeComplete)
			{
				//2nd+ time only for 3 sec
				StartCoroutine(StartPanelSlideOutCoroutine(collectTimeString));
			}
		}
	}
	
	//Hard- coded for 2nd+ times after collecting
	private IEnumerator StartPanelSlideOutCoroutine(string collectTimeString) {
		_showCollectTimeComplete = true;
		yield return new WaitForSeconds(3.0f);
		SlideOut(delegate() { _showCollectTimeComplete = false; });
		
	}	
	
	private void SlideIn()
	{
		_isSliding = true;
		gameObject.SetActive(true);
		
		GoTweenConfig config = new GoTweenConfig();
		// Target is x = 0, y = 61, keeping the current z.
		PositionTweenProperty posTweenProp = new PositionTweenProperty(new Vector3(0, 61, transform.position.z), false, true);
		config.addTweenProperty(posTweenProp);
		config.setEaseType(GoEaseType.SineInOut);
		GoTween tween = new GoTween( transform, 2.0f, config, delegate( AbstractGoTween aTween ) {_isSliding = false; });
		Go.addTween(tween);
	}

	private void SlideOut(Action onCompletion)
	{
		_isSliding = true;
		GoTweenConfig config = new GoTweenConfig();
		PositionTweenProperty posTweenProp = new PositionTweenProperty(new Vector3(0, -gameObject.renderer.bounds.size.y, transform.position.z), false, true);
		config.addTweenProperty(posTweenProp);		
		config.setEaseType(GoEaseType.SineInOut);
		// onCompletion is invoked without a null check, so callers must pass a delegate.
		GoTween tween = new GoTween( transform, 4.0f, config, delegate( AbstractGoTween aTween ) 
           {
				gameObject.SetActive(false);
						  _isSliding = false;
						  onCompletion();
					  });
		Go.addTween(tween);
	}
}
