/*
 * Holds the controller vibration settings for a local player, one entry for each game event or
 * state. Timed entries add a Duration to the two motor speeds, while basic entries hold only the
 * speeds. The field type of each entry fixes which kind it is.
 */
namespace NinjaCrash.Templates.Parameters
{
	public sealed class LocalPlayerParameters
	{
		public ControllerVibrationParameters ControllerVibration;

		public struct ControllerVibrationParameters
		{
			public TimedVibrationParameters
				FlappedArms,
				FlappedArmsInEmergency,
				Crashed,
				Kicked,
				HitByProjectile,
				HitByTenguSpirit,
				Splash,
				HardImpact;

			public BasicVibrationParameters
				Burning,
				Pricked;

			public TimedVibrationParameters Attack;

			public BasicVibrationParameters
				Flying,
				Falling,
				KiteChuting,
				BuildingLantern;

			public TimedVibrationParameters SpiritShieldUsed;

			public struct BasicVibrationParameters
			{
				public float LowFrequencyMotorSpeed, HighFrequencyMotorSpeed;
			}

			public struct TimedVibrationParameters
			{
				public float LowFrequencyMotorSpeed, HighFrequencyMotorSpeed, Duration;
			}
		}
	}
}
