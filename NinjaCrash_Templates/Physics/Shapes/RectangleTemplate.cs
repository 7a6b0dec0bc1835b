/*
 * Shape template for a rectangle of a given width and height. Offset may be left out of the data,
 * in which case the initializer keeps it at Vector2.Zero, and Type reports ShapeType.Rectangle.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace NinjaCrash.Templates.Physics.Shapes
{
    public sealed class RectangleTemplate : IShapeTemplate
    {
        public float Width;
        public float Height;
        [ContentSerializer(Optional = true)]
        public Vector2 Offset = Vector2.Zero;

        #region IShapeTemplate Members

        ShapeType IShapeTemplate.Type { get { return ShapeType.Rectangle; } }

        #endregion
    }
}
