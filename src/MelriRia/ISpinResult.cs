/*
 * A spin outcome that exposes its win as a long.
 */
namespace MelriRia {
	public interface ISpinResult {
		long winAmount { get; }
	}
}
