/*
 * Describes an ellipse shape by its two radii. When left out, EdgeCount falls back to 18 and
 * Offset to zero, and the interface reports ShapeType.Ellipse.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace NinjaCrash.Templates.Physics.Shapes
{
	public sealed class EllipseTemplate : IShapeTemplate
	{
		[ContentSerializer ( Optional = true )]
		public int EdgeCount = 18;

		[ContentSerializer ( Optional = true )]
		public Vector2 Offset = Vector2.Zero;

		public float RadiusX, RadiusY;

		ShapeType IShapeTemplate.Type => ShapeType.Ellipse;
	}
}
