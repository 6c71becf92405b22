// Stand-in for TextMesh Pro (old plug-in, namespace TMPro): the text component and its font asset.
using UnityEngine;

namespace TMPro {
	public class TextMeshProFont {
	}

	public class TextMeshPro : MonoBehaviour {
		public string text { get; set; }
		public TextMeshProFont font { get; set; }
		public Material fontMaterial { get; set; }
	}
}
