/*
 * Plays a popup through two Animator triggers and reports when it closes: Show starts a coroutine
 * that fires the pop-out trigger, waits 1.5 seconds, fires the pop-in trigger, then polls each
 * frame until PopInAnimationCompletedEvent has been called before invoking the caller's callback.
 */
using UnityEngine;
using System.Collections;
using System;

public class LegendSlotsLobbyMachineLockedPopup : MonoBehaviour {

	public tk2dTextMesh _textMesh;
	
	Animator _popupAnimator;
	private bool _popInComplete;
	private bool _popOutComplete;
	
	// Use this for initialization
	private void Awake ()
	{
		_popupAnimator = GetComponent<Animator> ();
	}
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	public void Show(Action onPopupClose)
	{
		StartCoroutine(ShowPopupCoroutine(onPopupClose));
	}
	
	private IEnumerator ShowPopupCoroutine(Action onPopupClose)
	{
		_popInComplete = false;
		_popOutComplete = false;
		PopOut();
		yield return new WaitForSeconds(1.5f);
		PopIn();
		// If nothing calls PopInAnimationCompletedEvent, this loop never ends and the callback
		// never runs.
		while(!_popInComplete)
		{
			yield return null;
		}
		if(onPopupClose != null)
			onPopupClose();
	}
	
	
	
	
	private void PopIn()
	{
		_popupAnimator.SetTrigger("PopInTrigger");
	}
	
	private void PopOut()
	{
		_popupAnimator.SetTrigger("PopOutTrigger");		
	}

	public void SetText(string text)
	{
		_textMesh.text = text;
	}
	
	/// <summary>
	/// Public so it can be invoked from outside, for example by an animation event, to end the wait
	/// in ShowPopupCoroutine.
	/// </summary>
	public void PopInAnimationCompletedEvent()
	{
		_popInComplete = true;
	}
	
	public void PopOutAnimationCompletedEvent()
	{
		_popOutComplete = true;
	}
}
