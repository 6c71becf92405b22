/// <summary>
/// Spins on release with no hold-to-auto timer; SetButtonText sets only head text, and auto-spin
/// display does nothing.
/// </summary>
public class SpinButtonVertical : SpinButton
{
	protected override void Start () {
		UIButton.OnUp += spinPressed;
	}
	
	protected override void spinPressed () {
		onSpin ();
	}

	public override void SetButtonText(string text) {
		headText.SetText(text);
	}

	public override void ShowAutoSpin() {

	}

	public override void StopAutoSpin() {
		
	}
}
