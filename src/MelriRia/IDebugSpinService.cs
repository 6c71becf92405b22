namespace MelriRia {
	/// <summary>
	/// A spin service whose next results can be forced to hold chosen symbols.
	/// </summary>
	public interface IDebugSpinService {
		void setScatterDebug(bool isEnabled);
		void setBonusDebug(bool isEnabled);
		void setWildDebug(bool isEnabled);
		void setJackpotDebug(bool isEnabled);
	}
}
