/*
 * Describes a circle shape by its radius and an optional offset. An omitted offset stays at zero,
 * and the interface reports ShapeType.Circle.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace NinjaCrash.Templates.Physics.Shapes
{
	public sealed class CircleTemplate : IShapeTemplate
	{
		[ContentSerializer ( Optional = true )]
		public Vector2 Offset = Vector2.Zero;

		public float Radius;

		ShapeType IShapeTemplate.Type => ShapeType.Circle;
	}
}
