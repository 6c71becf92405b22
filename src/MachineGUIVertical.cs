/*
 * Replaces hold-to-auto with a separate AutoSpinBtn toggle. initSpinButton subscribes only onSpin,
 * and Start adds the toggle handler. The class keeps its own f_isAutoSpinInProgress flag, which
 * blocks manual spins and keeps the auto button enabled during a spin. showAutoSpin and
 * disableAutoSpin do not call base, so the base flag stays false and the spin buttons follow the
 * base disabling rules even while auto-spin runs.
 */
using UnityEngine;
using MelriRia;

public  class MachineGUIVertical : MachineGUI
{

	public AutoSpinButton		AutoSpinBtn;
    protected bool f_isAutoSpinInProgress = false;

	public GameObject			payTableForGroundGO;
    // Use this for initialization
    protected override void Start () {
		base.Start();
        AutoSpinBtn.onPress += onAutoSpinPressed;
	}

	protected override void initSpinButton () {
		spinButton.onSpin += SpinPressed;
	}

	/// <summary>
	/// Manual spin presses are ignored while auto-spin is on.
	/// </summary>
	public override void SpinPressed () {
		if (!f_isAutoSpinInProgress) {
			base.SpinPressed();
		}
	}
	
	public override void setButtonsToInSpinState (bool isInSpin, MelriRia.MachineType machineType, bool enableStopSpin) {
        base.setButtonsToInSpinState(isInSpin, machineType, enableStopSpin);

		if (isInSpin) {
			if (!f_isAutoSpinInProgress) {
				Tools.disableButton(AutoSpinBtn.UIButton,"Bt_Auto_Spin_00");
			}
		} else {
			if (!f_isAutoSpinInProgress) {
				Tools.enableButton(AutoSpinBtn.UIButton,"Bt_Auto_Spin_01");
			}
		}
	}

    /// <summary>
    /// Each press flips the toggle. The button's pressed look and particles are updated before the
    /// listeners are notified.
    /// </summary>
    void onAutoSpinPressed() {
        if(!f_isAutoSpinInProgress) {
            AutoSpinBtn.setButtonPressedState(true);
            showAutoSpin();
            onAutoSpin();
        }
        else {
            AutoSpinBtn.setButtonPressedState(false);
            disableAutoSpin();
            onAutoSpinStopped();
        }
    }
    public override void showAutoSpin() {
        f_isAutoSpinInProgress = true;
        AutoSpinBtn.SetParticleState(true);
    }

    public override void disableAutoSpin() {
        f_isAutoSpinInProgress = false;
        AutoSpinBtn.SetParticleState(false);
    }
}
