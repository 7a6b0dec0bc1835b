// Stand-in for the Farseer Physics library (FarseerPhysics.Common), written from this game's callers.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Common
{
    public class Vertices : List<Vector2>
    {
        public Vertices() { }

        public Vertices(IEnumerable<Vector2> vertices) : base(vertices) { }

        public void Translate(Vector2 offset)
        {
            for (int i = 0; i < Count; i++)
                this[i] += offset;
        }

        public float GetSignedArea()
        {
            float area = 0f;
            for (int i = 0; i < Count; i++)
            {
                Vector2 a = this[i], b = this[(i + 1) % Count];
                area += a.X * b.Y - a.Y * b.X;
            }
            return area * 0.5f;
        }
    }

    public static class PolygonTools
    {
        public static Vertices CreateRectangle(float halfWidth, float halfHeight, Vector2 center)
        {
            Vertices v = new Vertices();
            v.Add(new Vector2(-halfWidth, -halfHeight) + center);
            v.Add(new Vector2(halfWidth, -halfHeight) + center);
            v.Add(new Vector2(halfWidth, halfHeight) + center);
            v.Add(new Vector2(-halfWidth, halfHeight) + center);
            return v;
        }

        public static Vertices CreateEllipse(float xRadius, float yRadius, int numberOfEdges)
        {
            Vertices v = new Vertices();
            for (int i = 0; i < numberOfEdges; i++)
            {
                float angle = MathHelper.TwoPi * i / numberOfEdges;
                v.Add(new Vector2(xRadius * (float)Math.Cos(angle), yRadius * (float)Math.Sin(angle)));
            }
            return v;
        }
    }
}
