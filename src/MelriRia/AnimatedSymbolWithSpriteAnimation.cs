/*
 * Plays a sprite animation in place of the static graphics of one or more symbols. Before Start,
 * callers register symbols with addUnderlyingSymbol and a resource tag with
 * setResourceRequestString. Start loads a prefab named after the first symbol's current sprite,
 * parents a copy at a small z offset and stops it playing on its own. For the winning-line event,
 * getAnimationForEvent hands out a coroutine that hides the symbols' sprites and plays the clip
 * once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MelriRia;
using UnityEngine;

namespace MelriRia {
	public class AnimatedSymbolWithSpriteAnimation : MonoBehaviour, IAnimatedSymbol {
		#region Variables
		private string resourceRequestTag;
		private GameObject spriteAnimationClip;
		private List<Symbol> symbols = new List<Symbol>();
		#endregion

		#region Private methods
		/// <summary>
		/// At least one symbol must be registered before Start, because it reads symbols[0].
		/// </summary>
		private void Start() {
			// Load the appropriate sprite animation prefab
			string symbolSpriteName = this.symbols[0].GetGraphicsNodeSpriteName();
			// For a sprite named X the prefab is X_symbol_spriteAnimationPrefab. If it is not
			// found no clip is made, and getAnimationForEvent returns null for every event.
			string spriteAnimationPrefabString = symbolSpriteName + "_symbol_spriteAnimationPrefab";
			GameObject spriteAnimationPrefab = ResourceManager.sharedManager.LoadPrefab(spriteAnimationPrefabString, this.resourceRequestTag);
			if (spriteAnimationPrefab != null) {
				// Clone the sprite animation prefab onto this symbol
				this.spriteAnimationClip = (GameObject)UnityEngine.Object.Instantiate(spriteAnimationPrefab);
				this.spriteAnimationClip.transform.parent = this.gameObject.transform;
				this.spriteAnimationClip.transform.localPosition = new Vector3(0,0,-0.1f);

				// Setup the animation clip to not play automatically on load
				tk2dSpriteAnimator spriteAnimator = spriteAnimationClip.GetComponent<tk2dSpriteAnimator>();
				spriteAnimator.playAutomatically = false;
			}
		}

		void Update () {
		}

		public void addUnderlyingSymbol( Symbol symbol ) {
			this.symbols.Add( symbol );
		}

		public void setResourceRequestString( string resourceString ) {
			this.resourceRequestTag = resourceString;
		}

		public IEnumerator getAnimationForEvent( SymbolAnimationEvents animationEvent ) {
			if( this.spriteAnimationClip == null ) { return null; }

			IEnumerator animation = null;
			if( animationEvent == SymbolAnimationEvents.ON_WINNING_LINE_DRAWING ) {
				animation = spriteAnimationCoroutine();
			}

			return animation;
		}

		private IEnumerator spriteAnimationCoroutine() {
			// Turn off the original symbol graphics
			foreach( Symbol symbol in this.symbols ) {
				symbol.sprite.gameObject.SetActive(false);
			}

			// Play the sprite animation once
			tk2dSpriteAnimator spriteAnimator = spriteAnimationClip.GetComponent<tk2dSpriteAnimator>();
			spriteAnimator.Play();
			// The wrap mode is set after Play, on the clip that Play made current.
			spriteAnimator.CurrentClip.wrapMode = tk2dSpriteAnimationClip.WrapMode.Once;
			yield break;
		}
		#endregion
	}
}
