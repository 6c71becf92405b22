/*
 * Shrinks a tk2dTextMesh uniformly so its text fits the width of a configured bounds box, checked
 * every frame. Start records the starting scale and text. ScaleText acts only when the text
 * differs from the last one seen: it resets to the starting scale, measures the new text and
 * scales down if it overflows. In the editor, a gizmo draws the box at the object.
 */
using UnityEngine;

public class ScaledText : MonoBehaviour, IScaledText {
	public tk2dTextMesh textToScale;
	public Bounds originalBounds;

	private string originalText = string.Empty;
	private Vector3 originalScale = Vector3.one;

	void Start () {
		this.originalScale = this.textToScale.scale;
		this.originalText = this.textToScale.text;
		this.originalBounds = new Bounds(this.transform.position,this.originalBounds.size);
	}

	void OnDrawGizmosSelected() {
		this.originalBounds = new Bounds(this.transform.position,this.originalBounds.size);
		// Draw a yellow wire cube at the transforms position
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireCube( this.originalBounds.center, this.originalBounds.size );
	}

	public void ScaleText() {
		// Check if text has changed for lazy evaluation
		if( this.originalText != this.textToScale.text ) {
			this.textToScale.scale = this.originalScale;
			var newBounds = new Bounds(this.transform.position,this.textToScale.GetEstimatedMeshBoundsForString(this.textToScale.text).size);
			this.originalText = this.textToScale.text;
			
			if( !BoundsIsEncapsulated(this.originalBounds,newBounds))
			{
				// Scale text to fit
				float scale = this.originalBounds.size.x / newBounds.size.x;
				if( scale <= 1f ) {
					this.textToScale.scale = new Vector3( this.originalScale.x*scale, this.originalScale.y*scale );
				}
			}
		}
	}
	
	void Update () {
		ScaleText();
	}
	
	bool BoundsIsEncapsulated (Bounds Encapsulator, Bounds Encapsulating)
	{
		return Encapsulator.Contains (Encapsulating.min) && Encapsulator.Contains (Encapsulating.max);
	}
}
