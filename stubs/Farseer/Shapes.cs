// Stand-in for the Farseer Physics library (FarseerPhysics.Collision.Shapes), written from this game's callers.
// Shapes hold their geometry in body coordinates; each splits into convex children (point lists) for collision.
using System;
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Collision.Shapes
{
    public enum ShapeType
    {
        Circle,
        Edge,
        Polygon,
        Chain,
    }

    public abstract class Shape
    {
        internal Vector2[][] Children = new Vector2[0][];

        protected Shape(float density)
        {
            Density = density;
        }

        public float Density { get; set; }

        public abstract ShapeType ShapeType { get; }

        internal virtual void ComputeMass(out float mass, out Vector2 center, out float inertia)
        {
            mass = 0f;
            center = Vector2.Zero;
            inertia = 0f;
        }
    }

    public class CircleShape : Shape
    {
        public CircleShape(float radius, float density) : base(density)
        {
            Radius = radius;
        }

        public float Radius { get; set; }

        public Vector2 Position { get; set; }

        public override ShapeType ShapeType { get { return ShapeType.Circle; } }

        internal override void ComputeMass(out float mass, out Vector2 center, out float inertia)
        {
            mass = Density * MathHelper.Pi * Radius * Radius;
            center = Position;
            inertia = mass * (0.5f * Radius * Radius + Position.LengthSquared());
        }
    }

    public class PolygonShape : Shape
    {
        public PolygonShape(Vertices vertices, float density) : base(density)
        {
            Vertices = new Vertices(vertices);
            if (Vertices.GetSignedArea() < 0f)
                Vertices.Reverse();
            Children = new[] { Vertices.ToArray() };
        }

        public Vertices Vertices { get; private set; }

        public override ShapeType ShapeType { get { return ShapeType.Polygon; } }

        internal override void ComputeMass(out float mass, out Vector2 center, out float inertia)
        {
            Vector2 s = Vertices[0], c = Vector2.Zero;
            float area = 0f, i = 0f;
            for (int k = 0; k < Vertices.Count; k++)
            {
                Vector2 e1 = Vertices[k] - s, e2 = Vertices[(k + 1) % Vertices.Count] - s;
                float d = e1.X * e2.Y - e1.Y * e2.X;
                area += 0.5f * d;
                c += 0.5f * d * (e1 + e2) / 3f;
                i += d / 12f * (e1.X * e1.X + e2.X * e1.X + e2.X * e2.X + e1.Y * e1.Y + e2.Y * e1.Y + e2.Y * e2.Y);
            }
            mass = Density * area;
            c = area > 0f ? c / area : Vector2.Zero;
            center = c + s;
            inertia = Density * i + mass * (center.LengthSquared() - c.LengthSquared());
        }
    }

    public class EdgeShape : Shape
    {
        public EdgeShape(Vector2 start, Vector2 end) : base(0f)
        {
            Vertex1 = start;
            Vertex2 = end;
            Children = new[] { new[] { start, end } };
        }

        public Vector2 Vertex1 { get; private set; }

        public Vector2 Vertex2 { get; private set; }

        public override ShapeType ShapeType { get { return ShapeType.Edge; } }
    }

    public class ChainShape : Shape
    {
        public ChainShape(Vertices vertices, bool loop) : base(0f)
        {
            Vertices = new Vertices(vertices);
            IsLoop = loop;
            int count = loop ? Vertices.Count : Vertices.Count - 1;
            Children = new Vector2[Math.Max(count, 0)][];
            for (int i = 0; i < Children.Length; i++)
                Children[i] = new[] { Vertices[i], Vertices[(i + 1) % Vertices.Count] };
        }

        public Vertices Vertices { get; private set; }

        public bool IsLoop { get; private set; }

        public override ShapeType ShapeType { get { return ShapeType.Chain; } }
    }
}
