/*
 * Configures the giant finger hazard in two parts: the watched altitude band with its delay before
 * pushing, and the finger itself with its body, renderable, look-ahead time, start altitude and
 * speeds.
 */
using NinjaCrash.Templates.Physics;
using NinjaCrash.Templates.Video;

namespace NinjaCrash.Templates.Parameters
{
	public sealed class GiantFingerParameters
	{
		public WatchRegionParameters WatchRegion;
		public FingerParameters Finger;

		public struct FingerParameters
		{
			public BodyTemplate Body;
			public IRenderableTemplate Renderable;
			public float LookAheadTime;
			public float StartAltitude, PushSpeed, RetractSpeed;
		}

		public struct WatchRegionParameters
		{
			public float Altitude, Height, DelayToPush;
		}
	}
}
