/*
 * Holds content parameters for the ocean's physics: an altitude and a body template.
 */
using NinjaCrash.Templates.Physics;


namespace NinjaCrash.Templates.Parameters {

	public sealed class OceanParameters {

		public float Altitude;

		public BodyTemplate Body;
	}
}
