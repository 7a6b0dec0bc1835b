/*
 * Holds content data for the powerup spawner entity, which is just a list of candidate spawn
 * positions, mapped by name to the game's PowerupSpawner class.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Xna.Framework;


namespace NinjaCrash.Templates.GameEntities {
	public sealed class PowerupSpawnerTemplate: IGameEntityTemplate {
		[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
		public Vector2[] SpawnPositions;

		Type IGameEntityTemplate.GameEntityType {
			get {

				return Type.GetType("NinjaCrash.Game.GameEntities.PowerupSpawner, NinjaCrash_Game", true);
			}
		}
	}
}
