/// <summary>
/// State of the zombie-invasion mode, shared with the battle scripts: the current wave, the zombie
/// tally (CompanyAI counts deaths of companies with RemoveZombieCount), and the flag AirDropp raises
/// when a drop expires unclaimed.
/// </summary>
public static class InvasionGame {

	public static int CurrentRound;		// wave number; air-drop weapons unlock by it
	public static bool killsoldiers;	// set when an air-drop expired without the player reaching it
	public static int ZombiesRemaining;
	public static int TotalZombiesKilled;
}
