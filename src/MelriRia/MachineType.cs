/*
 * The machine kinds: CLASSIC, then CASCADE, with underlying values 0 and 1.
 */
namespace MelriRia {
	public enum MachineType {
		CLASSIC,
		CASCADE
	}
}
