/*
 * Symbol animation events; only the winning-line drawing event is defined.
 */
namespace MelriRia {
	public enum SymbolAnimationEvents {
		ON_WINNING_LINE_DRAWING
	}
}
