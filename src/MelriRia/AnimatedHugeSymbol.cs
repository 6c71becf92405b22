using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MelriRia {
	/// <summary>
	/// Animates a symbol larger than one cell on the winning line: its graphics swell and settle
	/// back, and the routine ends when they have.
	/// </summary>
	public class AnimatedHugeSymbol : MonoBehaviour, IAnimatedSymbol {
		private const float PULSE_SCALE = 1.15f;
		private const float PULSE_DURATION = 0.25f;

		private List<Symbol> symbols = new List<Symbol>();

		public void addUnderlyingSymbol(Symbol symbol) {
			symbols.Add(symbol);
		}

		public IEnumerator getAnimationForEvent(SymbolAnimationEvents symbolEvent) {
			return pulseCoroutine();
		}

		private IEnumerator pulseCoroutine() {
			foreach (Symbol symbol in symbols) {
				Transform graphics = symbol.graphicsNode.transform;
				Vector3 scale = graphics.localScale;
				new GoTweenChain().append(graphics.scaleTo(PULSE_DURATION, scale * PULSE_SCALE)).append(graphics.scaleTo(PULSE_DURATION, scale)).play();
			}
			yield return new WaitForSeconds(2 * PULSE_DURATION);
		}
	}
}
