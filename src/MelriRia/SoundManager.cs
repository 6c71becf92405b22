using System.Collections;
using UnityEngine;

namespace MelriRia {
	/// <summary>
	/// Plays the background music, crossfading it in and out, and the sound effects.
	/// </summary>
	public class SoundManager : MonoBehaviour {
		private const float CROSS_FADE_SECONDS = 1f;

		private static SoundManager instance;

		private AudioSource music;
		private AudioSource effects;
		private float musicTargetVolume = 0f;

		public static SoundManager sharedManager() {
			if (instance == null) {
				instance = new GameObject("SoundManager").AddComponent<SoundManager>();
			}
			return instance;
		}

		void Awake() {
			music = gameObject.AddComponent<AudioSource>();
			music.loop = true;
			effects = gameObject.AddComponent<AudioSource>();
		}

		void Update() {
			float step = Time.deltaTime / CROSS_FADE_SECONDS;
			music.volume = Mathf.MoveTowards(music.volume, musicTargetVolume, step);
			if (music.volume == 0f && musicTargetVolume == 0f) {
				music.Stop();
			}
		}

		public void crossInBackgroundMusic(AudioClip clip) {
			music.clip = clip;
			music.volume = 0f;
			music.Play();
			musicTargetVolume = 1f;
		}

		public void crossOutBackgroundMusic() {
			musicTargetVolume = 0f;
		}

		public void playEffect(AudioClip clip) {
			effects.PlayOneShot(clip);
		}

		/// <summary>
		/// Plays the clip on a source of its own that is removed once the clip has played, so it
		/// lasts even when the stage that asked for it goes.
		/// </summary>
		public void playEffectAndDestroy(AudioClip clip) {
			AudioSource source = new GameObject("Effect").AddComponent<AudioSource>();
			source.clip = clip;
			source.Play();
			StartCoroutine(destroyAfter(source.gameObject, clip != null ? clip.length : 0f));
		}

		private IEnumerator destroyAfter(GameObject effect, float seconds) {
			yield return new WaitForSeconds(seconds);
			Destroy(effect);
		}
	}
}
