/*
 * Checks that Player keeps its balance, score, level, last bet index, next collect date and device
 * id across an engine reset, starts from the GameData initial values, and levels up one step at a
 * time against LevelComponent's rising thresholds.
 */
using System;
using MelriRia;
using UnityEngine;
using Xunit;

public class PlayerTests : GameTest {
	[Fact]
	public void ProgressIsKeptForTheNextStart() {
		Player player = new Player();
		string deviceId = player.getDeviceId();
		DateTime nextCollect = new DateTime(2030, 1, 2, 3, 4, 5);
		player.addBalance(2500);
		player.addScore(700);
		player.addLevel(2);
		player.setLastBetIndex(4);
		player.setNextCollectDate(nextCollect);

		// Reset drops the engine state, so the second Player can only return what the first one
		// saved. The device id must match too, not be made anew.
		EngineHost.Reset();
		Player restarted = new Player();

		Assert.Equal(GameData.INITIAL_BALANCE + 2500, restarted.getBalance());
		Assert.Equal(700, restarted.getScore());
		Assert.Equal(GameData.INITIAL_LEVEL + 2, restarted.getLevel());
		Assert.Equal(4, restarted.getLastBetIndex());
		Assert.Equal(nextCollect, restarted.getNextCollectDate());
		Assert.Equal(deviceId, restarted.getDeviceId());
	}

	[Fact]
	public void FirstRunStartsFromTheInitialValuesWithANewDeviceId() {
		Player player = new Player();
		Assert.Equal(GameData.INITIAL_BALANCE, player.getBalance());
		Assert.Equal(GameData.INITIAL_SCORE, player.getScore());
		Assert.Equal(GameData.INITIAL_LEVEL, player.getLevel());
		Assert.False(player.hasJackpotSet());
		Assert.False(string.IsNullOrEmpty(player.getDeviceId()));
		Assert.True(new Player().getNextCollectDate() <= DateTime.Now);
	}

	[Fact]
	public void LevelUpMovesOneLevelAndKeepsTheRestOfTheScore() {
		Player player = new Player();
		// Worked case: if needed is 100, adding 99 is not enough. Adding 201 more makes 300, and
		// levelUp is expected to raise exactly one level and leave 200.
		double needed = LevelComponent.getLevelUpNeededScore(player.getLevel());
		player.addScore((long)needed - 1);
		player.levelUp();
		Assert.Equal(GameData.INITIAL_LEVEL, player.getLevel());

		player.addScore((long)(needed * 3) - (long)needed + 1);
		player.levelUp();
		Assert.Equal(GameData.INITIAL_LEVEL + 1, player.getLevel());
		Assert.Equal((long)(needed * 2), player.getScore());
	}

	[Fact]
	public void EachLevelNeedsMoreScoreThanTheOneBefore() {
		for (int level = 1; level < 50; level++) {
			Assert.True(LevelComponent.getLevelUpNeededScore(level + 1) > LevelComponent.getLevelUpNeededScore(level));
		}
	}
}
