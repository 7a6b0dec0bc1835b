/*
 * Holds a content template for a physics body: one or more required fixture sets plus optional
 * damping, fixed rotation, gravity and bullet flags.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Xna.Framework.Content;


namespace NinjaCrash.Templates.Physics {

	public sealed class BodyTemplate {

		[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
		[ContentSerializer(AllowNull = false, CollectionItemName = "FixtureSet")]
		public FixtureSetTemplate[] FixtureSets;

		/// <summary>
		/// These optional fields keep the C# defaults when omitted: zero damping and all three
		/// flags false.
		/// </summary>
		[ContentSerializer(Optional = true)]
		public float LinearDamping;

		[ContentSerializer(Optional = true)]
		public float AngularDamping;

		[ContentSerializer(Optional = true)]
		public bool FixedRotation;

		[ContentSerializer(Optional = true)]
		public bool IgnoreGravity;

		[ContentSerializer(Optional = true)]
		public bool IsBullet;
	}
}
