/*
 * Read access to a player's balance, device id and level.
 */
namespace MelriRia {
	public interface IPlayer {
		long getBalance();
		string getDeviceId();
		int getLevel();
	}
}
