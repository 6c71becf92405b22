/*
 * Translates a tk2dTextMesh from its English source text. Start takes the mesh's initial text as
 * the key. A language-change subscription held while enabled retranslates. SetText swaps the key,
 * then rescales through a ScaledText on the same object if one exists. Missing or empty
 * translations show the English text.
 */
using UnityEngine;
using System;
using SmartLocalization;

public class LocalisedText : MonoBehaviour
{
	public tk2dTextMesh localisedMesh;
	private string englishText;
	private ScaledText scaledText=null;

	void Start ()
	{
		this.englishText = this.localisedMesh.text;

		TranslateText ();

		this.scaledText = GetComponent<ScaledText>();
	}

	void OnEnable ()
	{
		ResourceManager.sharedManager.onLanguageChange += HandleOnChangeLanguage;
	}

	void HandleOnChangeLanguage (object sender, EventArgs e)
	{
		TranslateText ();
	}

	void OnDisable ()
	{
		ResourceManager.sharedManager.onLanguageChange -= HandleOnChangeLanguage;
	}

	/// <summary>
	/// Sets the text.
	/// </summary>
	public void SetText (string newEnglishText)
	{
		this.englishText = newEnglishText;
		TranslateText();

		if( this.scaledText ) {
			this.scaledText.ScaleText();
		}
	}

	private void TranslateText ()
	{
		string translatedText = LanguageManager.Instance.GetTextValue (this.englishText);

		if (string.IsNullOrEmpty (translatedText))
		{
			this.localisedMesh.text = this.englishText;
		}

		else
		{
			this.localisedMesh.text = translatedText;
		}
	}
}
