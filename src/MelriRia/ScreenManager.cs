/*
 * A lazily created shared instance with no other members or state.
 */
namespace MelriRia {
	public class ScreenManager {
		private static ScreenManager instance;

		public static ScreenManager sharedManager() {
			if (instance == null) {
				instance = new ScreenManager();
			}
			return instance;
		}
	}
}
