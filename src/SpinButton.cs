/*
 * Turns one button into spin plus hold-to-auto. OnDown starts a timer coroutine and OnUp stops it,
 * while a click raises onSpin. Holding for autoSpinTime seconds calls UIButton.Exit and raises
 * onAutoSpin. Text positions are captured once, lazily, from the head text, and SetButtonText
 * moves the head text between that spot and a spot at the button's height.
 */
using UnityEngine;
using System.Collections;

public class SpinButton : MonoBehaviour
{
    public LocalisedText 		headText;
    public LocalisedText 		autoSpinText;
    public LocalisedITextComponent headITextComponent;
    public LocalisedITextComponent autoSpinITextComponent;
    public tk2dUIItem 			UIButton;
    public ParticleSystem		AutoSpinParticles;
    
    /// <summary>
    /// Hold time in seconds before auto-spin triggers.
    /// </summary>
    float 						autoSpinTime = 1.0f;
    bool	 					f_isAutoSpinInProgress = false;

    public System.Action 		onAutoSpin;
    public System.Action 		onSpin;

    /// <summary>
    /// Keeps the handle so onSpinUp stops the same coroutine that onSpinDown started.
    /// </summary>
    IEnumerator					autoSpinCoroutine;
    
    Vector3 desiredHeadTextPosition;
    Vector3 desiredAutoSpinTextPosition;
    bool positionsAreSet=false;

    // Use this for initialization
    protected virtual void Start()
    {
        UIButton.OnDown += onSpinDown;
        UIButton.OnClick += spinPressed;
        UIButton.OnUp += onSpinUp;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    protected virtual void spinPressed()
    {
        if(!positionsAreSet) {
            updateTextualPositions();
        }
        onSpin();
    }

    public virtual void ShowAutoSpin() {
        if (!positionsAreSet) {
            updateTextualPositions ();
        }
        f_isAutoSpinInProgress = true;

        SetHeadTextPosition (desiredHeadTextPosition);
        SetAutoSpinText("Stop Auto");
        AutoSpinParticles.Play();
    }

    public virtual void StopAutoSpin() {
        f_isAutoSpinInProgress = false;
        AutoSpinParticles.Stop();
        SetAutoSpinText("Hold For Auto");
    }

    IEnumerator AutoSpinCoroutine() {
        yield return new WaitForSeconds(autoSpinTime);
        UIButton.Exit();
        onAutoSpin();
    }
    private void onSpinUp() {
        StopCoroutine(autoSpinCoroutine);
    }
    private void onSpinDown() {
        // While auto-spin runs, no timer starts, so a press only produces the ordinary onSpin
        // click.
        if(!f_isAutoSpinInProgress) {
            autoSpinCoroutine = AutoSpinCoroutine();
            this.StartCoroutine(autoSpinCoroutine);
        }
    }
    #region Setters

    /// <summary>
    /// Runs once, so the positions are captured before SetButtonText or ShowAutoSpin move the head
    /// text; capturing them later would record a moved position.
    /// </summary>
    public void updateTextualPositions() {
        if(!positionsAreSet) {
            setDefaultTextPositions();
            positionsAreSet = true;
        }
    }

    public virtual void SetButtonText(string text) {
        updateTextualPositions();

        SetHeadText(text);

        // Texts other than "STOP" and "SPIN" change only the head text and leave positions and the
        // auto-spin label as they are.
        switch (text)
        {
            case "STOP":
                if (!f_isAutoSpinInProgress)
                {
                    SetAutoSpinText(string.Empty);
                }
                else {
                    SetAutoSpinText("Stop Auto");
                }
					
                SetHeadTextPosition(desiredAutoSpinTextPosition);
                break;
            case "SPIN":
                SetAutoSpinText("Hold For Auto");
                SetHeadTextPosition(desiredHeadTextPosition);
                break;
        }
    }
    #endregion
    void SetAutoSpinText(string text) {
        if(autoSpinText != null) {
            autoSpinText.SetText(text);
        }
        else {
            autoSpinITextComponent.SetText(text);
        }
    }
    void SetHeadText(string text) {
        if (headText != null) {
            headText.SetText(text);
        }
        else {
            headITextComponent.SetText(text);
        }
    }

    void SetHeadTextPosition(Vector3 position) {
        if (headText != null) {
            headText.gameObject.transform.position = position;
        }
        else {
            headITextComponent.gameObject.transform.position = position;
        }
    }

    void SetAutoSpinTextPosition(Vector3 position) {
        if(autoSpinText != null) {
            autoSpinText.gameObject.transform.position = position;
        }
        else {
            autoSpinITextComponent.gameObject.transform.position = position;
        }
    }

    Vector3 GetHeadTextPosition() {
        if (headText != null) {
            return headText.gameObject.transform.position;
        }
        else {
            return headITextComponent.gameObject.transform.position;
        }
    }

    void setDefaultTextPositions() {
        desiredHeadTextPosition = GetHeadTextPosition();
        // Keeps the head text's x and z but takes the button's own y. For example, a head at (2,
        // 5, 0) on a button at y 3 gives (2, 3, 0).
        desiredAutoSpinTextPosition = new Vector3(desiredHeadTextPosition.x, UIButton.gameObject.transform.position.y, desiredHeadTextPosition.z);
    }
}
