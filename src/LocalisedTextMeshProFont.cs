/*
 * Switches a TextMeshPro object between a Latin and a CJK font set to suit the loaded language, at
 * Start and on each language change while enabled. Fonts or materials left unassigned keep the
 * current ones in place.
 */
using UnityEngine;
using System;
using SmartLocalization;
using TMPro;

public class LocalisedTextMeshProFont : MonoBehaviour
{
	public TextMeshProFont LatinFont;
	public Material LatinMaterial;
	public TextMeshProFont CJKFont;
	public Material CJKMaterial;

	private TextMeshPro textMesh;

	void Start ()
	{
		this.textMesh = (TextMeshPro)GetComponent (typeof(TextMeshPro));
		setCorrectFont ();
	}

	/// <summary>
	/// Applies the font and material matching the loaded language
	/// </summary>
	private void setCorrectFont ()
	{
		if (isLanguageCJK ())
		{
			// In this branch the CJK material is applied only when the CJK font is set, while the
			// Latin branch sets font and material independently.
			if (this.CJKFont != null)
			{
				this.textMesh.font = this.CJKFont;
				if (this.CJKMaterial != null)
				{
					this.textMesh.fontMaterial = this.CJKMaterial;
				}
			}
		}
		else
		{
			if (this.LatinFont != null)
			{
				this.textMesh.font = this.LatinFont;
			}
			if (this.LatinMaterial != null)
			{
				this.textMesh.fontMaterial = this.LatinMaterial;
			}
		}
	}

	void HandleOnChangeLanguage (object sender, EventArgs e)
	{
		setCorrectFont ();
	}

	void OnEnable ()
	{
		ResourceManager.sharedManager.onLanguageChange += HandleOnChangeLanguage;
	}

	void OnDisable ()
	{
		ResourceManager.sharedManager.onLanguageChange -= HandleOnChangeLanguage;
	}

	private bool isLanguageCJK ()
	{
		string language = LanguageManager.Instance.LoadedLanguage;
		// Only the exact codes ja, zh-CHS and ko count as CJK; any other code gets the Latin set.
		return language.Equals ("ja") || language.Equals ("zh-CHS") || language.Equals ("ko");
	}
}
