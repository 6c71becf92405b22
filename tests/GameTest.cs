using System;
using System.IO;
using System.Linq;
using System.Reflection;
using GameServerStandIn;
using MelriRia;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a new device: an empty scene, no saved data, fresh game singletons and
/// stand-ins; a test that talks to the server starts the server stand-in.
/// </summary>
public abstract class GameTest : IDisposable {
	protected GameServer server;
	private readonly string dataPath = Directory.CreateTempSubdirectory("slots-test").FullName;

	protected GameTest() {
		EngineHost.Reset();
		EngineHost.PersistentDataPath = dataPath;
		EngineHost.ResourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");
		Environment.SetEnvironmentVariable("http_proxy", null);
		foreach (Type type in typeof(AppEnvironment).Assembly.GetTypes()) {
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)) {
				if (field.FieldType == type && !field.IsInitOnly && !field.IsLiteral) {
					field.SetValue(null, type == typeof(PauseManager) ? new PauseManager() : null);
				}
			}
		}
		foreach (MethodInfo reset in typeof(GameServer).Assembly.GetTypes()
				.Select(type => type.GetMethod("ResetForTest", BindingFlags.Static | BindingFlags.Public))
				.Where(method => method != null)) {
			reset.Invoke(null, null);
		}
	}

	protected GameServer StartServer() {
		server = new GameServer();
		server.Start();
		Environment.SetEnvironmentVariable("http_proxy", server.ProxyUrl);
		return server;
	}

	/// <summary>
	/// Runs frames until the condition holds (the server round trip included).
	/// </summary>
	protected static void RunUntil(Func<bool> condition) {
		Assert.True(EngineHost.RunUntil(condition), "timed out");
	}

	protected bool Received(string endpoint) {
		return server.Received.Any(request => request.path == "/" + endpoint);
	}

	protected System.Collections.Generic.Dictionary<string, string> LastForm(string endpoint) {
		return server.Received.Last(request => request.path == "/" + endpoint).form;
	}

	public void Dispose() {
		EngineHost.Reset();
		Environment.SetEnvironmentVariable("http_proxy", null);
		if (server != null) {
			server.Dispose();
		}
		Directory.Delete(dataPath, true);
	}
}
