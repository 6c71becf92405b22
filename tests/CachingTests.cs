/*
 * Tests CachingManager's image loading against the test server, checking both the server's request
 * log and the asset files written under the persistent data path.
 */
using System.IO;
using System.Linq;
using MelriRia;
using UnityEngine;
using Xunit;

public class CachingTests : GameTest {
	public CachingTests() {
		StartServer();
	}

	[Fact]
	public void ImageIsDownloadedOnceForAllRequestsThenServedFromItsFile() {
		const string url = "http://game-server.example/images/tile.png";
		Texture2D first = null, second = null;
		// Two requests for one URL, started before either finishes and with different sender
		// values, must share a single download, texture and file.
		CachingManager.instance.LoadImageFromCacheOrWeb(url, 1, (texture, sender) => first = texture, sender => { });
		CachingManager.instance.LoadImageFromCacheOrWeb(url, 2, (texture, sender) => second = texture, sender => { });
		RunUntil(() => first != null && second != null);
		Assert.Same(first, second);
		Assert.Single(server.Received, request => request.path == "/images/tile.png");
		Assert.Single(Directory.GetFiles(Application.persistentDataPath, "asset*"));

		Texture2D cached = null;
		// The third request sends nothing to the server; its width of 64 comes from the PNG
		// header, since non-PNG data would give 8.
		CachingManager.instance.LoadImageFromCacheOrWeb(url, null, (texture, sender) => cached = texture, sender => { });
		RunUntil(() => cached != null);
		Assert.Equal(64, cached.width);
		Assert.Single(server.Received, request => request.path == "/images/tile.png");
	}

	[Fact]
	public void ImageThatIsNotFoundFails() {
		object failed = null;
		CachingManager.instance.LoadImageFromCacheOrWeb("http://game-server.example/images/missing.bin", "tile",
			(texture, sender) => failed = "loaded", sender => failed = sender);
		RunUntil(() => failed != null);
		Assert.Equal("tile", failed);
		Assert.Empty(Directory.GetFiles(Application.persistentDataPath, "asset*"));
	}
}
