/*
 * A popup for a locked machine. Show starts a coroutine that sets the PopOutTrigger, waits 1.5
 * seconds, then sets the PopInTrigger. It waits until PopInAnimationCompletedEvent sets its flag,
 * then raises OnPopupClosed and destroys itself.
 */
using UnityEngine;
using System.Collections;

public class TurboSlotsLobbyMachineLockedPopup : MonoBehaviour {

	public tk2dTextMesh _textMesh;
	public System.Action OnPopupClosed;

	private Animator _animator;
	private bool _popInAnimationCompleted;
	private bool _popOutAnimationCompleted;
	
	// Use this for initialization
	void Awake () {
		// Requires an Animator on the same object.
		_animator = GetComponent<Animator>();
	}
	
	void Start () {
	
	}

	// Update is called once per frame
	void Update()
	{

	}

	public void Show()
	{
		StartCoroutine(ShowPopupCoroutine());
	}


	IEnumerator ShowPopupCoroutine()
	{
		_popInAnimationCompleted = false;
		_popOutAnimationCompleted = false;
		PopOut();

		yield return new WaitForSeconds(1.5f);

		PopIn();

		// The flag changes only in PopInAnimationCompletedEvent. If nothing calls that method,
		// this loop never ends, OnPopupClosed never fires and the popup stays.
		while (!_popInAnimationCompleted)
			yield return null;

		if (OnPopupClosed != null){
			OnPopupClosed();
		}
		Destroy(gameObject);
	}

	void PopIn()
	{
		_animator.SetTrigger("PopInTrigger");
	}

	void PopOut()
	{
		_animator.SetTrigger("PopOutTrigger");
	}

	public void SetText(string text)
	{
		_textMesh.text = text;
	}

	/// <summary>
	/// Sets the flag that the coroutine polls before it closes.
	/// </summary>
	public void PopInAnimationCompletedEvent()
	{
		_popInAnimationCompleted = true;
	}

	public void PopOutAnimationCompletedEvent()
	{
		_popOutAnimationCompleted = true;
	}
}
