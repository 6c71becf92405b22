using MelriRia;
using UnityEngine;

/// <summary>
/// The objects a scene holds, built in code as the scene and its prefabs hold them.
/// </summary>
public static class Scenes {
	public static GameObject Child(GameObject parent, string name) {
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child;
	}

	public static ResourceManager ResourceManager() {
		return new GameObject("ResourceManager").AddComponent<ResourceManager>();
	}

	/// <summary>
	/// A dialog prefab: message, first button and, unless it is an alert, a second button.
	/// </summary>
	public static GameObject DialogPrefab(string name, bool twoButtons) {
		return EngineHost.Prefab(name, root => {
			Dialog dialog = root.AddComponent<Dialog>();
			dialog.messageText = Child(root, "message").AddComponent<tk2dTextMesh>();
			dialog.button1 = Child(root, "button1").AddComponent<tk2dUIItem>();
			dialog.button1Text = dialog.button1.gameObject.AddComponent<tk2dTextMesh>();
			if (twoButtons) {
				dialog.button2 = Child(root, "button2").AddComponent<tk2dUIItem>();
				dialog.button2Text = dialog.button2.gameObject.AddComponent<tk2dTextMesh>();
			}
		});
	}
}
