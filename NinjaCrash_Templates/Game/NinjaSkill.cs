namespace NinjaCrash.Game
{
	/// <summary>
	/// Defines the skillsets that can be used by ninjas in the game.
	/// </summary>
	public enum NinjaSkill
	{
		MmmCheese,
		TwoNinjasStrikeBack,
		NinjasAssemble,
		AirJitsu,
		CrashProof,
		WeaponsExpert,
		AlwaysUseProtection,
		MasterOfExploding,
		LanternHunter,
		ButtonMasher,
		ModernArt,
		WellTravelled,
		DoubleTeamYall,
		ShogunOfTheSky,
		AdaptAndSurvive,
		SuperiorNinja,
		DownButNotOut,
		Kamikaze,
		InsultToInjury,
		BigLaat,
		/// <summary>
		/// Count equals the number of skills only while it stays last, so add new skills above it.
		/// </summary>
		Count
	}
}
