using System;
using UnityEngine;

namespace MelriRia {
	/// <summary>
	/// Shows its loading text and, after timeout seconds, tells its listeners the loading timed out.
	/// </summary>
	public class LoadingScreen : MonoBehaviour {
		public float timeout;
		public string LoadingText;
		public tk2dTextMesh loadingTextMesh;

		public event Action onTimeout;

		private float elapsed = 0f;
		private bool timedOut = false;

		void Start() {
			if (loadingTextMesh != null) {
				loadingTextMesh.text = LoadingText;
			}
		}

		void Update() {
			elapsed += Time.deltaTime;
			if (!timedOut && timeout <= elapsed) {
				timedOut = true;
				if (onTimeout != null) {
					onTimeout();
				}
			}
		}
	}
}
