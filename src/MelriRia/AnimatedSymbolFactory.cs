using UnityEngine;

namespace MelriRia {
	public class AnimatedSymbolFactory {
		/// <summary>
		/// Using the underlying symbol being animated, determines which type of symbol animation to attach and 
		/// attaches to the given gameobject.
		/// </summary>
		/// <returns>The IAnimatedSymbol that was attached.</returns>
		/// <param name="symbolObject">Symbol object.</param>
		/// <param name="symbolDimension">Symbol dimension.</param>
		/// <param name="hasSpriteAnimation">If set to <c>true</c> has sprite animation.</param>
		public static IAnimatedSymbol addAnimatedSymbolToObject( GameObject symbolObject, SymbolDimensions symbolDimension, bool hasSpriteAnimation) {
			// A symbol wider and taller than one cell always gets the huge-symbol animation, even
			// when it also has a sprite animation; that check must stay first.
			if( 1 < symbolDimension.width && 1 < symbolDimension.height ) {
				return symbolObject.AddComponent<AnimatedHugeSymbol>();
			} else if( hasSpriteAnimation ) {
				return symbolObject.AddComponent<AnimatedSymbolWithSpriteAnimation>();
			}

			// Callers get null for plain symbols, and Symbol.setAnimatedSymbol ignores null.
			return null;
		}
	}
}
