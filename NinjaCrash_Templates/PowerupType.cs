namespace NinjaCrash
{
	/// <summary>
	/// Defines the set of powerups that can be taken by the ninjas in the game.
	/// </summary>
	public enum PowerupType
	{
		/// <summary>
		/// Values run 0 to 12 in declaration order, so add new powerups at the end.
		/// </summary>
		ExtraLife,
		SpeedBoost,
		Kunai,
		DoubleKunai,
		Kama,
		Whirlriken,
		KiteChute,
		SpiritShield,
		Bomb,
		DoubleBomb,
		IronLanterns,
		TenguSpirit,
		Fireballs
	}
}
