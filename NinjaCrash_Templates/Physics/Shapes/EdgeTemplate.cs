/*
 * Shape template for a single edge between two points; the explicit IShapeTemplate.Type reports
 * ShapeType.Edge so code holding an IShapeTemplate can branch on the enum.
 */
using System;
using Microsoft.Xna.Framework;

namespace NinjaCrash.Templates.Physics.Shapes
{
    public sealed class EdgeTemplate : IShapeTemplate
    {
        public Vector2 Start;
        public Vector2 End;

        #region IShapeTemplate Members
        ShapeType IShapeTemplate.Type { get { return ShapeType.Edge; } }
        #endregion
    }
}
