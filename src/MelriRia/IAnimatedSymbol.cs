using System.Collections;

namespace MelriRia {
	/// <summary>
	/// An animation attached to a reel symbol; it gives the routine to run for an event, or null.
	/// </summary>
	public interface IAnimatedSymbol {
		IEnumerator getAnimationForEvent(SymbolAnimationEvents symbolEvent);
		void addUnderlyingSymbol(Symbol symbol);
	}
}
