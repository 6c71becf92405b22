/*
 * Exercises ResourceManager lookups, where a stage folder is tried before the resource root, along
 * with asynchronous loads, stage downloads from the test server with progress and completion
 * events, and unloading. LoadingManager's loading screen and its timeout are covered as well.
 */
using System.Collections.Generic;
using MelriRia;
using UnityEngine;
using Xunit;

public class ResourceTests : GameTest {
	private readonly ResourceManager resources;

	public ResourceTests() {
		resources = Scenes.ResourceManager();
	}

	[Fact]
	public void AssetsAreTakenFromTheStageFolderThenTheRoot() {
		GameObject stageDialog = EngineHost.Prefab("Lobby/Dialog");
		GameObject rootDialog = EngineHost.Prefab("Dialog");
		AudioClip click = new AudioClip();
		EngineHost.RegisterResource("Lobby/click", click);

		// Lobby has its own Dialog, so that one wins. Dwarf has none and falls back to the root
		// Dialog, and a name found nowhere gives null. The click sound exists only in the Lobby
		// folder, so Dwarf gets null.
		Assert.Same(stageDialog, resources.LoadPrefab("Dialog", "Lobby"));
		Assert.Same(rootDialog, resources.LoadPrefab("Dialog", "Dwarf"));
		Assert.Null(resources.LoadPrefab("Missing"));
		Assert.Same(click, resources.LoadSound("click", "Lobby"));
		Assert.Null(resources.LoadSound("click", "Dwarf"));
		Assert.Contains("LEVEL {0}", resources.LoadTextAsset("en", "Languages").text);

		GameObject loaded = null;
		resources.LoadPrefabAsync("Dialog", "Lobby", prefab => loaded = prefab);
		RunUntil(() => loaded != null);
		Assert.Same(stageDialog, loaded);
	}

	[Fact]
	public void StageIsDownloadedWithProgressThenLoadedFromItsBundleAndUnloaded() {
		StartServer();
		GameObject bundledStage = EngineHost.Prefab("bundle/stage");
		EngineHost.RegisterAssetBundle("Vikings.unity3d", new Dictionary<string, Object> { { "stage", bundledStage } });
		// A root prefab named stage also exists, so the later load proves the downloaded bundle is
		// searched before the root.
		EngineHost.Prefab("stage");
		List<float> progress = new List<float>();
		List<ResourceManager.DownloadCompletionInfo> completions = new List<ResourceManager.DownloadCompletionInfo>();
		resources.onDownloadProgressChange += (stage, value) => progress.Add(value);
		resources.onDownloadCompleted += (stage, info) => completions.Add(info);
		Assert.True(resources.isStageAvailable("Dwarf"));
		Assert.False(resources.isStageAvailable("Vikings"));
		Assert.True(resources.needToDownloadStage("Vikings"));

		resources.DownloadStage("Vikings", new Player());
		Assert.True(resources.isStageDownloadInProgress("Vikings"));
		RunUntil(() => completions.Count == 1);

		Assert.Equal(ResourceManager.DownloadCompletionResult.DownloadSucceeded, completions[0].result);
		Assert.False(completions[0].localDownload);
		Assert.Equal(1f, progress[progress.Count - 1]);
		// Progress ends at exactly 1, the first download is not local, and the update request
		// names the stage.
		Assert.Equal("Vikings", LastForm("getupdates.php")["stage"]);
		Assert.True(resources.isStageAvailable("Vikings"));
		Assert.False(resources.isStageDownloadInProgress("Vikings"));
		Assert.False(resources.needToDownloadStage("Vikings"));
		Assert.Same(bundledStage, resources.LoadPrefab("stage", "Vikings"));

		// After unloading, a second download is reported as local and sends no new request to the
		// server.
		resources.UnloadStage("Vikings");
		Assert.False(resources.isStageAvailable("Vikings"));
		int requests = server.Received.Count;
		resources.DownloadStage("Vikings", new Player());
		RunUntil(() => completions.Count == 2);
		Assert.True(completions[1].localDownload);
		Assert.Equal(requests, server.Received.Count);
	}

	[Fact]
	public void FailedDownloadIsReported() {
		StartServer();
		// The update answer points the bundle at a page the server does not serve, so the download
		// must fail.
		server.SetAnswer("getupdates.php", "{\"url\": \"http://game-server.example/missing.php\"}");
		ResourceManager.DownloadCompletionInfo completion = new ResourceManager.DownloadCompletionInfo();
		resources.onDownloadCompleted += (stage, info) => completion = info;
		resources.DownloadStage("Vikings", new Player());
		// The completion starts as a default value, so the wait is on its stage name being filled
		// in.
		RunUntil(() => completion.stageName == "Vikings");
		Assert.Equal(ResourceManager.DownloadCompletionResult.DownloadFailed, completion.result);
		Assert.False(resources.isStageAvailable("Vikings"));
	}

	[Fact]
	public void LoadingScreenShowsOnceItsTextAndGoesOnStopOrTimeout() {
		EngineHost.Prefab("LoadingScreen", root => root.AddComponent<LoadingScreen>().loadingTextMesh = root.AddComponent<tk2dTextMesh>());
		LoadingManager loading = LoadingManager.sharedManager();
		loading.startLoading(35, "loading...");
		// A second startLoading while the screen is up is ignored, and the text stays the first
		// one.
		loading.startLoading(1, "again");
		EngineHost.Frame();
		LoadingScreen screen = Object.FindObjectOfType(typeof(LoadingScreen)) as LoadingScreen;
		Assert.Equal("loading...", screen.loadingTextMesh.text);
		loading.stopLoading();
		// A destroyed screen compares equal to null through UnityEngine.Object's ==, so no frame
		// is needed after stopLoading.
		Assert.True(Object.FindObjectOfType(typeof(LoadingScreen)) == null);

		loading.startLoading(1, "loading...");
		// Twenty frames of 1/30 s are about 0.67 s, under the 1 given to startLoading, so the
		// screen stays. Twenty more reach about 1.33 s, and it is gone.
		EngineHost.Run(20, 1f / 30f);
		Assert.NotNull(Object.FindObjectOfType(typeof(LoadingScreen)));
		EngineHost.Run(20, 1f / 30f);
		Assert.True(Object.FindObjectOfType(typeof(LoadingScreen)) == null);
	}
}
