/*
 * Tests that displayed text follows the loaded language and that two text helpers update each
 * frame. The first test builds a temporary resources folder with the English table and a small
 * Japanese one, and points the engine host at it. It then changes the system language override
 * between frames and checks three kinds of component: a localised tk2d mesh, a localised text
 * wrapped as an ITextComponent, and a TextMeshPro font swapper. The other tests check that
 * ScaledText shrinks a mesh back into its recorded bounds and that SynchedText copies its source
 * mesh.
 */
using System.IO;
using MelriRia;
using SmartLocalization;
using TMPro;
using UnityEngine;
using Xunit;

public class LanguageTests : GameTest {
	[Fact]
	public void SystemLanguageIsLoadedWhenSupportedAndTextsFollowIt() {
		// The folder is deleted in the finally block, so the Japanese table exists only for this
		// test.
		string resources = Directory.CreateTempSubdirectory("slots-resources").FullName;
		Directory.CreateDirectory(Path.Combine(resources, "Languages"));
		// The English table is copied from the default folder, so "en" can still load here and be
		// fallen back to.
		File.Copy(Path.Combine(EngineHost.ResourcesFolder, "Languages", "en.json"), Path.Combine(resources, "Languages", "en.json"));
		File.WriteAllText(Path.Combine(resources, "Languages", "ja.json"), "{\"SPIN\": \"スピン\", \"STOP\": \"ストップ\"}");
		// This is set before the resource manager is created below, so the language tables are
		// read from the temporary folder.
		EngineHost.ResourcesFolder = resources;
		try {
			ResourceManager resourceManager = Scenes.ResourceManager();
			int changes = 0;
			// By the check after the switch to Japanese, exactly one change event has been raised,
			// counting both the first frame and the switch.
			resourceManager.onLanguageChange += (sender, e) => changes++;
			GameObject label = new GameObject("label");
			tk2dTextMesh mesh = label.AddComponent<tk2dTextMesh>();
			mesh.text = "SPIN";
			// The mesh's current text, "SPIN", is what gets translated, into "スピン" once Japanese
			// is loaded.
			label.AddComponent<LocalisedText>().localisedMesh = mesh;
			GameObject other = new GameObject("other");
			other.AddComponent<tk2dTextMesh>().text = "STOP";
			other.AddComponent<Tk2dTextComponent>();
			// No field is wired on this component; it reaches the mesh through the
			// Tk2dTextComponent on the same object, as the assert on "STOP" shows.
			LocalisedITextComponent otherText = other.AddComponent<LocalisedITextComponent>();
			TextMeshPro proText = new GameObject("pro").AddComponent<TextMeshPro>();
			LocalisedTextMeshProFont fonts = proText.gameObject.AddComponent<LocalisedTextMeshProFont>();
			// Two separate font objects let Assert.Same tell which one was applied for each
			// script.
			fonts.LatinFont = new TextMeshProFont();
			fonts.CJKFont = new TextMeshProFont();
			// The first frame loads the default language, English, and leaves both keys as they
			// are.
			EngineHost.Frame();
			Assert.Equal(("en", "SPIN", "STOP"), (LanguageManager.Instance.LoadedLanguage, mesh.text, other.GetComponent<tk2dTextMesh>().text));
			Assert.Same(fonts.LatinFont, proText.font);

			// Japanese is supported here only because ja.json was written into this folder.
			LanguageManager.SystemLanguageOverride = "Japanese";
			EngineHost.Frame();
			Assert.Equal(("ja", 1), (LanguageManager.Instance.LoadedLanguage, changes));
			Assert.Equal("スピン", mesh.text);
			Assert.Equal("ストップ", other.GetComponent<tk2dTextMesh>().text);
			Assert.Same(fonts.CJKFont, proText.font);

			// Text set directly through the component is shown at once, with no frame in between.
			otherText.SetText("Hold For Auto");
			Assert.Equal("Hold For Auto", other.GetComponent<tk2dTextMesh>().text);

			// A language with no table falls back to "en", and the label returns to "SPIN".
			LanguageManager.SystemLanguageOverride = "Klingon";
			EngineHost.Frame();
			Assert.Equal(("en", "SPIN"), (LanguageManager.Instance.LoadedLanguage, mesh.text));
		}
		finally {
			Directory.Delete(resources, true);
		}
	}

	[Fact]
	public void UnsupportedSystemLanguageKeepsTheLoadedOne() {
		// The default resources folder has no Japanese table, so the override leaves English
		// loaded.
		Scenes.ResourceManager();
		LanguageManager.SystemLanguageOverride = "Japanese";
		EngineHost.Frame();
		Assert.Equal("en", LanguageManager.Instance.LoadedLanguage);
	}

	[Fact]
	public void ScaledTextShrinksTextThatNoLongerFits() {
		GameObject label = new GameObject("label");
		tk2dTextMesh mesh = label.AddComponent<tk2dTextMesh>();
		mesh.text = "COINS";
		ScaledText scaled = label.AddComponent<ScaledText>();
		scaled.textToScale = mesh;
		// The first frame records "COINS" against bounds 5 wide. Doubling the text to "FREE COINS"
		// gives scale 0.5, and a text that fits again, "BIG", gives back 1 rather than growing.
		scaled.originalBounds = new Bounds(Vector3.zero, new Vector3(5, 2, 0));
		EngineHost.Frame();

		mesh.text = "FREE COINS";
		EngineHost.Frame();
		Assert.Equal(0.5f, mesh.scale.x, 3);

		mesh.text = "BIG";
		EngineHost.Frame();
		Assert.Equal(1f, mesh.scale.x, 3);
	}

	[Fact]
	public void SynchedTextCopiesItsSourceEachFrame() {
		tk2dTextMesh source = new GameObject("source").AddComponent<tk2dTextMesh>();
		// No mesh is added to the copy here, yet after one frame the copy's own tk2dTextMesh shows
		// the source's text.
		SynchedText copy = new GameObject("copy").AddComponent<SynchedText>();
		copy.textToCopy = source;
		source.text = "1,000";
		EngineHost.Frame();
		Assert.Equal("1,000", copy.GetComponent<tk2dTextMesh>().text);
	}
}
