/*
 * Runs ServerRequest, Reporter's standard report, AnalyticsManager's event and error reporting,
 * and LogManager's log buffer against the test server started in the constructor.
 */
using System;
using System.Collections.Generic;
using MelriRia;
using UnityEngine;
using Xunit;

public class ServerTests : GameTest {
	public ServerTests() {
		StartServer();
	}

	[Fact]
	public void RequestPostsItsFieldsAndCallsBackOnCompletionOrFailure() {
		ServerRequest request = ServerRequest.createRequest();
		request.addField("stage", "Vikings");
		// An int field reaches the server form as its decimal text, 3.
		request.addField("stage_version", 3);
		string answer = null;
		request.sendRequest("getupdates.php", www => answer = www.text, www => answer = "failed");
		RunUntil(() => answer != null);

		Assert.Contains("Vikings.unity3d", answer);
		Assert.Equal("3", LastForm("getupdates.php")["stage_version"]);
		// The request is a Unity object that is destroyed once it completes, so the overloaded ==
		// makes the variable compare as null.
		Assert.True(request == null);

		string failure = null;
		// An endpoint the server does not serve reaches the failure callback, with an error that
		// starts with the status 404.
		ServerRequest.createRequest().sendRequest("missing.php", www => failure = "completed", www => failure = www.error);
		RunUntil(() => failure != null);
		Assert.StartsWith("404", failure);
	}

	[Fact]
	public void StandardReportCarriesPlayerDeviceAndAppFields() {
		Player player = new Player();
		Dictionary<string, string> report = Reporter.makeStandardReportWithParameters(player,
			new Dictionary<string, string> { { "level", "99" }, { "source", "test" } });

		Assert.Equal(player.getBalance().ToString(), report["balance"]);
		Assert.Equal(player.getDeviceId(), report["device_id"]);
		// The level of 99 passed in is overridden by the player's own level, while the extra
		// source field is kept. With no stage running there is no stage_name.
		Assert.Equal(player.getLevel().ToString(), report["level"]);
		Assert.Equal(GameConfig.data.APP_ID, report["app_id"]);
		Assert.Equal(GameConfig.data.APP_VERSION, report["app_version"]);
		Assert.Equal(SystemInfo.deviceModel, report["device_model"]);
		Assert.Equal("test", report["source"]);
		Assert.False(report.ContainsKey("stage_name"));
	}

	[Fact]
	public void ReportedEventReachesTheServer() {
		AnalyticsManager.sharedManager().reportEvent("SESSION_START", Reporter.makeStandardReport(new Player()));
		RunUntil(() => Received("reportevent.php"));
		Assert.Equal("SESSION_START", LastForm("reportevent.php")["event_tag"]);
	}

	[Fact]
	public void LoggedExceptionsAndAssertsAreReportedAsErrorEvents() {
		AnalyticsManager.sharedManager().setPlayer(new Player());
		// LogError is not turned into an event but LogException is, and only that one request
		// reaches the server.
		Debug.LogError("an error is not reported");
		Debug.LogException(new InvalidOperationException("broken reel"));
		RunUntil(() => Received("reportevent.php"));

		Dictionary<string, string> form = LastForm("reportevent.php");
		Assert.Equal("ERROR_EVENT", form["event_tag"]);
		Assert.Contains("broken reel", form["Message"]);
		Assert.Single(server.Received);
	}

	[Fact]
	public void LogManagerKeepsTheLast200Logs() {
		LogManager logs = LogManager.sharedManager();
		// 201 logs and one error make 202 entries. Keeping the last 200 drops log 1 and log 2, so
		// the oldest kept is log 3.
		for (int i = 1; i <= 201; i++) {
			Debug.Log("log " + i);
		}
		Debug.LogError("last");

		List<LogData> recent = logs.getRecentLogs();
		Assert.Equal(LogManager.MAX_NUMBER_OF_LOGS, recent.Count);
		Assert.Equal("log 3", recent[0].message);
		string printed = logs.getLogsAsString();
		// The printed text holds the error entry but not this plain log entry.
		Assert.Contains("message:  last\nstack trace:", printed);
		Assert.DoesNotContain("message:  log 3\nstack trace:", printed);
	}
}
