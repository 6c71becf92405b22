/*
 * Keeps a text component showing the translation of its English source text. Start takes the
 * component's initial text as the English key and translates it. While the object is enabled, a
 * language-change subscription retranslates. SetText replaces the key, retranslates and rescales.
 * A missing or empty translation falls back to the English text itself.
 */
using UnityEngine;
using System;
using SmartLocalization;

public class LocalisedITextComponent : MonoBehaviour {
	private ITextComponent textComponent;
	private string englishText;
	private IScaledText scaledText = null;
	
	void Start () {
		this.textComponent = (ITextComponent)GetComponent (typeof(ITextComponent));
		this.englishText = this.textComponent.text;
		
		TranslateText ();
		
		// Fetched after the first translation, so Start does not rescale; scaling happens only in
		// later SetText calls, and only when an IScaledText is present.
		this.scaledText = (IScaledText)GetComponent (typeof(IScaledText));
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
	/// Translates the text, falling back to the English text
	/// </summary>
	private void TranslateText ()
	{
		string translatedText = LanguageManager.Instance.GetTextValue(this.englishText);
		
		if (string.IsNullOrEmpty (translatedText))
		{
			this.textComponent.text = this.englishText ;
		}
		
		else
		{
			this.textComponent.text = translatedText;
		}
	}

	/// <summary>
	/// Sets the text.
	/// Translates and scales text if possible
	/// </summary>
	public void SetText(string newEnglishText) {
		this.englishText = newEnglishText;

		TranslateText();

		if( this.scaledText != null ) {
			this.scaledText.ScaleText();
		}
	} 
}
