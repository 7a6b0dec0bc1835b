/*
 * Shape template whose vertices are kept in a List rather than an array, reporting
 * ShapeType.Polygon through the explicit interface property.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace NinjaCrash.Templates.Physics.Shapes
{
    public sealed class PolygonTemplate : IShapeTemplate
    {
        public List<Vector2> Vertices;

        #region IShapeTemplate Members

        ShapeType IShapeTemplate.Type { get { return ShapeType.Polygon; } }

        #endregion
    }
}
