/*
 * Sets the button's own enabled flag and, when asked, swaps a child sprite between two named
 * frames and whitens or greys the text under it. Both visual changes need a tk2dSprite among the
 * children; without one only the flag changes.
 */
using UnityEngine;

public class ExtendedTk2dButton : tk2dUIItem {
	public string disabledSpriteName;
	public string enabledSpriteName;

	public ExtendedTk2dButton ()
	{
	}

	public void setEnabled( bool isEnabled, bool changeSprite ) {
		this.enabled = isEnabled;
		
		tk2dSprite sprite = GetComponentInChildren<tk2dSprite>();
		if( sprite ) {
			// Switch sprite according to enabled state
			if( changeSprite ) {
				if( isEnabled ) {
					sprite.SetSprite(sprite.GetSpriteIdByName(this.enabledSpriteName));
				} else {
					sprite.SetSprite(sprite.GetSpriteIdByName(this.disabledSpriteName));
				}
			}

			// Change text color
			tk2dTextMesh textMesh = sprite.GetComponentInChildren<tk2dTextMesh>();
			if( textMesh ) {
				// this.enabled was just set to isEnabled, so white means enabled.
				if( this.enabled ) {
					textMesh.color = Color.white;
				} else {
					textMesh.color = Color.grey;
				}
			}
		}
	}
}
