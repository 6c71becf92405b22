using UnityEngine;

/// <summary>
/// The ITextComponent of an object that shows its text with a tk2dTextMesh.
/// </summary>
public class Tk2dTextComponent : MonoBehaviour, ITextComponent {
	public string text {
		get { return GetComponent<tk2dTextMesh>().text; }
		set { GetComponent<tk2dTextMesh>().text = value; }
	}
}
