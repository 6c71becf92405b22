namespace MelriRia {
	public class StageConfiguration {
		public string name;
		// 0 = built in, above 0 = the version of the stage's downloaded bundle
		public int version;
		public int requiredLevel;
	}
}
