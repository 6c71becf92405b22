/*
 * Tests CollectComponent's countdown and bonus arithmetic by running frames 1/30 s apart and
 * recording every change event.
 */
using System;
using System.Collections.Generic;
using MelriRia;
using UnityEngine;
using Xunit;

public class CollectTests : GameTest {
	[Fact]
	public void TimerTellsTheTimeLeftEachSecondAndCollectsOnceItPassed() {
		CollectComponent collect = new GameObject("collect").AddComponent<CollectComponent>();
		List<(string label, bool canCollect)> changes = new List<(string, bool)>();
		collect.onCollectChange += (label, canCollect) => changes.Add((label, canCollect));
		collect.setNextCollectDate(DateTime.Now.AddHours(2).AddMinutes(5));

		// Sixty frames of 1/30 s make two seconds, so there are two changes, one a second; with 2
		// h 5 min left, the label starts with 02:0.
		EngineHost.Run(60, 1f / 30f);

		Assert.Equal(2, changes.Count);
		Assert.False(changes[0].canCollect);
		Assert.StartsWith("02:0", changes[0].label);
		Assert.False(collect.canCollect());

		// A date one second ago makes the next change report an empty label and allow a collect.
		collect.setNextCollectDate(DateTime.Now.AddSeconds(-1));
		EngineHost.Run(30, 1f / 30f);
		Assert.True(collect.canCollect());
		Assert.Equal((string.Empty, true), changes[changes.Count - 1]);
	}

	[Fact]
	public void BonusGrowsWithLevelAndNextDateIsTheIntervalAway() {
		CollectComponent collect = new GameObject("collect").AddComponent<CollectComponent>();
		Assert.True(collect.getCollectBonus(10) > collect.getCollectBonus(1));
		double hours = (collect.makeNextCollectDate() - DateTime.Now).TotalHours;
		// The next date lies three hours ahead; the lower bound of 2.99 allows for time passing
		// between the call and DateTime.Now.
		Assert.InRange(hours, 2.99, 3.0);
	}
}
