namespace MelriRia {
	public enum UnicornSlotsLobbyMachineButtonTypes {
		Stage,
		MoreGames,
		ComingSoon
	}
}
