/*
 * Holds content data for the Cheddarmancer entity: one platform, given by an index, an altitude
 * and a horizontal span from StartX to EndX, with the entity class looked up by name at runtime.
 */
using System;
using NinjaCrash.Templates.Physics;
using NinjaCrash.Templates.Video;


namespace NinjaCrash.Templates.GameEntities {

	public sealed class CheddarmancerTemplate: IGameEntityTemplate {

		public PlatformTemplate Platform;

		Type IGameEntityTemplate.GameEntityType {
			get {

				return Type.GetType("NinjaCrash.Game.GameEntities.Cheddarmancer, NinjaCrash_Game", true);
			}
		}


		public struct PlatformTemplate {
			
			public int Index;

			public float Altitude;

			public float StartX;

			public float EndX;
		}
	}
}
