using System;

namespace NinjaCrash
{
	/// <summary>
	/// Defines the level ids used in the game.
	/// </summary>
	public enum LevelId
	{
		BrightLake,
		NinjaWoods,
		Soulcano,
		NightCastle,
		OniCave,
		HotRock,
		CloudKeep,
		SkyBarge,
		ChaosVoid,

		/// <summary>
		/// -1 lies outside the level values 0 to 8.
		/// </summary>
		Random = -1,

		/// <summary>
		/// This alias shares SkyBarge's value of 7.
		/// </summary>
		Cheddarmancer = SkyBarge
	}
}
