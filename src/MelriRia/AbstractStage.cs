using UnityEngine;

namespace MelriRia {
	/// <summary>
	/// The root of a stage (a lobby or a machine): what AppEnvironment hands the player and the way
	/// the stage was opened to.
	/// </summary>
	public abstract class AbstractStage : MonoBehaviour {
		public string stageName;

		protected Player player;
		protected StageOpenTriggerType openTriggerType;

		public string getStageName() {
			return stageName;
		}

		public virtual void setPlayer(Player player) {
			this.player = player;
		}

		public virtual void setOpenTriggerType(StageOpenTriggerType openTriggerType) {
			this.openTriggerType = openTriggerType;
		}
	}
}
