/*
 * Holds content parameters for the holy cheese object: a required renderable, a maximum distance
 * for following a target, and a speed and satisfactory distance for moving to the center.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Xna.Framework.Content;
using NinjaCrash.Templates.Video;


namespace NinjaCrash.Templates.Parameters {

	public sealed class HolyCheeseParameters {

		[ContentSerializer(AllowNull = false)]
		public IRenderableTemplate Renderable;

		public struct FollowTargetParameters {
			
			public float MaxDistance;
		}
		[SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes")]
		public FollowTargetParameters FollowTarget;


		public struct MoveToCenterParameters {
			
			public float Speed;

			/// <summary>
			/// Distance within which moving to the center counts as done, which is read together
			/// with Speed.
			/// </summary>
			public float SatisfactoryDistance;
		}
		[SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes")]
		public MoveToCenterParameters MoveToCenter;
	}
}
