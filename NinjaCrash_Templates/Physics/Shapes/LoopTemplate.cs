/*
 * Shape template holding a vertex array for a loop shape, reporting ShapeType.Loop through the
 * explicit interface property.
 */
using System;
using Microsoft.Xna.Framework;
using NinjaCrash.Templates;

namespace NinjaCrash.Templates.Physics.Shapes
{
    public sealed class LoopTemplate : IShapeTemplate
    {
        public Vector2[] Vertices;

        #region IShapeTemplate Members
        ShapeType IShapeTemplate.Type{ get { return ShapeType.Loop; } }

        #endregion
    }
}
