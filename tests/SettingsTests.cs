/*
 * Checks PauseManager's per-caller pausing, the saved mute setting, and how NotificationManager
 * schedules and cancels through ELANManager.
 */
using MelriRia;
using UnityEngine;
using Xunit;

public class SettingsTests : GameTest {
	[Fact]
	public void PauseStopsTimeOnFirstPauserAndResumesAfterTheLast() {
		PauseManager pause = PauseManager.sharedManager();
		int pauses = 0, resumes = 0;
		pause.OnPause += () => pauses++;
		pause.OnUnPause += () => resumes++;

		// Pausing twice with one caller counts once. After one unpause of ONEXIT, only CB still
		// holds the pause; unpausing UNIRATE, which never paused, changes nothing; the last CB
		// unpause resumes time.
		pause.Pause(PauseManager.PAUSE_CALLER_ONEXIT);
		pause.Pause(PauseManager.PAUSE_CALLER_ONEXIT);
		pause.Pause(PauseManager.PAUSE_CALLER_CB);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(pause.isPaused);

		pause.UnPause(PauseManager.PAUSE_CALLER_ONEXIT);
		Assert.Equal(0f, Time.timeScale);
		pause.UnPause(PauseManager.PAUSE_CALLER_UNIRATE);
		Assert.True(pause.isPaused);
		pause.UnPause(PauseManager.PAUSE_CALLER_CB);

		Assert.Equal(1f, Time.timeScale);
		Assert.False(pause.isPaused);
		Assert.Equal((1, 1), (pauses, resumes));
	}

	[Fact]
	public void MuteIsAppliedAndKeptForTheNextStart() {
		GameSettingsManager.sharedManager().toggleMute();
		Assert.Equal(0f, AudioListener.volume);

		EngineHost.Reset();
		// Clearing the instance makes sharedManager build a new manager, which must read back the
		// saved mute state.
		GameSettingsManager.instance = null;
		Assert.True(GameSettingsManager.sharedManager().getMuteSetting());
		Assert.Equal(0f, AudioListener.volume);
		GameSettingsManager.sharedManager().toggleMute();
		Assert.Equal(1f, AudioListener.volume);
	}

	[Fact]
	public void NotificationsAreSentAndCancelledThroughTheDevice() {
		// The delay is in seconds: 10800 is 3 hours.
		NotificationManager.SendNotification("BONUS TIME!", "Collect your free coins now.", 10800);
		Assert.Equal(10800, ELANManager.Scheduled[0].delay);
		NotificationManager.CancelAllNotifications();
		Assert.Empty(ELANManager.Scheduled);
	}
}
