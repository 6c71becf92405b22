namespace MelriRia {
	/// <summary>
	/// Spin service of a cascade machine: every result is drawn afresh, without sticky wilds.
	/// </summary>
	public class CascadingSpinService : SpinService {
		public CascadingSpinService(MachineSettings machineSettings, MachineData machineData) : base(machineSettings, machineData) {
		}

		public override ResultSet getResultSet(int columns, int rows) {
			return drawResultSet(columns, rows);
		}
	}
}
