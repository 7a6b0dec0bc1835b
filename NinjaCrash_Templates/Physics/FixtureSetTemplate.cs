/*
 * Holds a content template for a set of physics fixtures that share one set of material settings:
 * required shapes plus optional density, friction, restitution, sensor flag and user data.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Xna.Framework.Content;
using NinjaCrash.Templates.Physics.Shapes;


namespace NinjaCrash.Templates.Physics {

	public sealed class FixtureSetTemplate {

		[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
		[ContentSerializer(AllowNull = false, CollectionItemName = "Shape")]
		public IShapeTemplate[] Shapes;

		/// <summary>
		/// The initializer supplies the default when content omits the element, so an omitted
		/// density gives 1 and an omitted friction gives 0.2.
		/// </summary>
		[ContentSerializer(Optional = true)]
		public float Density = 1f;

		[ContentSerializer(Optional = true)]
		public float Friction = 0.2f;

		[ContentSerializer(Optional = true)]
		public float Restitution;

		[ContentSerializer(Optional = true)]
		public bool IsSensor;

		/// <summary>
		/// SharedResource = true makes the serializer store this object as a shared resource, so
		/// several fixture sets can reference the same instance.
		/// </summary>
		[ContentSerializer(Optional = true, SharedResource = true)]
		public object UserData;
	}
}
