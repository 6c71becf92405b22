/*
 * Animated popup. Show runs a coroutine that fires the pop-out trigger and waits 1.5 seconds
 * before firing the pop-in trigger. It then polls _touched once per frame and invokes
 * OnPopupClosed, if assigned, once that flag is set.
 */
using UnityEngine;
using System.Collections;

public class PandaSlotsLobbyMachineLockedPopup : MonoBehaviour {
	public tk2dTextMesh _textMesh;
	public System.Action OnPopupClosed;

	private Animator animator;
	private bool _touched = false;
	private bool _shown;
	// Use this for initialization
	void Awake () {
		animator = GetComponent<Animator>();
	}

	void Start()
	{
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void Show()
	{
		StartCoroutine(ShowPopupCoroutine());
	}

	IEnumerator ShowPopupCoroutine()
	{
		// Resetting the flags lets each Show call start a fresh cycle.
		_touched = false;
		_shown = false;
		PopOut();
		yield return new WaitForSeconds(1.5f);
		PopIn();

        // Yielding null re-checks the flag once per frame without blocking.
        while (!_touched)
            yield return null;

        if (OnPopupClosed != null)
        {
            OnPopupClosed();
        }
	}


	void PopIn()
	{
		animator.SetTrigger("PopInTrigger");
	}
	
	void PopOut()
	{
		animator.SetTrigger("PopOutTrigger");
	}

	public void SetText(string text)
	{
		_textMesh.text = text;
	}
}
