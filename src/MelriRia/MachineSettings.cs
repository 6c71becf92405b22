namespace MelriRia {
	public class MachineSettings {
		public HeightConfiguration HEIGHT_CONFIGURATION = new HeightConfiguration();
		// Wilds may stay in place for the next spin while the spin service is asked to stick them
		public bool ENABLE_STICKY_WILDS;
	}
}
