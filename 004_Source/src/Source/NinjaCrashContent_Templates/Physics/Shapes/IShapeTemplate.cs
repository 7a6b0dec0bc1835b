using Microsoft.Xna.Framework.Content;
using NinjaCrash.Templates.Physics.Shapes;


namespace NinjaCrash.Templates.Physics.Shapes {

	public enum ShapeType {

		[ContentSerializerIgnore]
		Rectangle,

		[ContentSerializerIgnore]
		Circle,

		[ContentSerializerIgnore]
		Terrain,

		[ContentSerializerIgnore]
		AxisAlignedBoundingBox,
		
		EdgeSequence
	}

	public interface IShapeTemplate {

		ShapeType Type {
			get;
		}
	}
}
