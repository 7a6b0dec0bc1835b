/*
 * Describes a shape made from a sequence of edges through the listed vertices, reporting its kind
 * as ShapeType.EdgeSequence.
 */
using Microsoft.Xna.Framework;


namespace NinjaCrash.Templates.Physics.Shapes {

	public sealed class EdgeSequenceTemplate: IShapeTemplate {
		public Vector2[] Vertices;

		ShapeType IShapeTemplate.Type {
			get { return ShapeType.EdgeSequence; }
		}
	}
}
