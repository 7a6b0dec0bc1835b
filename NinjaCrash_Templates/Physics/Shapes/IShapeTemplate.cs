using System;

namespace NinjaCrash.Templates.Physics.Shapes
{
	/// <summary>
	/// Defines an interface for shape templates.
	/// </summary>
	public interface IShapeTemplate
	{
		/// <summary>
		/// Gets the shape type built into this template.
		/// </summary>
		ShapeType Type
		{
			get;
		}
	}

	/// <summary>
	/// The supported shape types which can be built directly into shape templates.
	/// </summary>
	public enum ShapeType
	{
		/// <summary>
		/// Values run 0 to 6 in declaration order, so reordering changes each member's number.
		/// </summary>
		Circle,
		Rectangle,
		Edge,
		EdgeSequence,
		Polygon,
		Ellipse,
		Loop
	}
}
