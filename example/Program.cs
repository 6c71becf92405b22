using System;
using System.IO;
using System.Threading;
using GameServerStandIn;
using MelriRia;
using UnityEngine;

/// <summary>
/// Plays Unity's part: starts the game server stand-in and points the game at it, builds the
/// scene, boots the game as on a device and runs its frames; it collects the bonus, plays the
/// built-in machine and prints what the lobby shows.
/// </summary>
public static class Program {
	public static int Main() {
		using GameServer server = new GameServer();
		server.Start();
		Environment.SetEnvironmentVariable("http_proxy", server.ProxyUrl);
		EngineHost.PersistentDataPath = Path.Combine(Path.GetTempPath(), "slots-example");
		EngineHost.Platform = RuntimePlatform.Android;

		Scenes.RegisterPrefabs();
		TurboSlotsLobbyGUI lobby = Scenes.Boot().GetComponent<TurboSlotsLobbyGUI>();
		RunFrames(120);
		Print(lobby);

		Console.WriteLine("== press collect");
		lobby.collectButton.button.SimulateClick();
		RunFrames(90);
		Print(lobby);

		Console.WriteLine("== press the Dwarf machine");
		GameObject.Find("Dwarf").GetComponent<tk2dUIItem>().SimulateClick();
		RunFrames(90);
		Console.WriteLine("stage: " + AppEnvironment.instance.getStageName());
		return 0;
	}

	private static void RunFrames(int frames) {
		for (int i = 0; i < frames; i++) {
			EngineHost.Frame();
			// The server's answers arrive in real time
			Thread.Sleep(5);
		}
	}

	private static void Print(TurboSlotsLobbyGUI lobby) {
		Console.WriteLine("balance: " + lobby.balanceText.text);
		Console.WriteLine("level: " + lobby.levelLabel.text + " (" + lobby.levelProgressLabel.text + ")");
		Console.WriteLine("collect: " + (lobby.collectButton.collectSprite.activeSelf ? "COLLECT" : lobby.collectButton.textMesh.text));
	}
}
