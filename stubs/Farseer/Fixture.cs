// Stand-in for the Farseer Physics library (FarseerPhysics.Dynamics.Fixture), written from this game's callers.
using System;
using FarseerPhysics.Collision;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics
{
    public class Fixture
    {
        private static int _nextId;
        internal readonly int Id = _nextId++;
        internal readonly Poly[] Polys;
        internal Vector2 Center, Min, Max;
        internal float Radius;

        public Fixture(Body body, Shape shape, object userData = null)
        {
            Body = body;
            Shape = shape;
            UserData = userData;
            Friction = 0.2f;
            Polys = new Poly[shape.Children.Length];
            for (int i = 0; i < Polys.Length; i++)
                Polys[i] = new Poly(shape.Children[i].Length);
            body.FixtureList.Add(this);
            body.ResetMassData();
            Synchronize();
        }

        public event OnCollisionEventHandler OnCollision;
        public event OnSeparationEventHandler OnSeparation;

        public Body Body { get; private set; }

        public Shape Shape { get; private set; }

        public object UserData { get; set; }

        public float Friction { get; set; }

        public float Restitution { get; set; }

        public float Density
        {
            get { return Shape.Density; }
            set { Shape.Density = value; Body.ResetMassData(); }
        }

        public bool IsSensor { get; set; }

        internal bool IsEdge
        {
            get { return Shape.ShapeType == ShapeType.Edge || Shape.ShapeType == ShapeType.Chain; }
        }

        // Whether the world point is inside the shape (edges and chains contain no point).
        public bool TestPoint(ref Vector2 point)
        {
            return Collider.TestPoint(this, point);
        }

        internal bool RaiseCollision(Fixture other, Contact contact)
        {
            bool result = true;
            if (OnCollision != null)
                foreach (OnCollisionEventHandler handler in OnCollision.GetInvocationList())
                    result &= handler(this, other, contact);
            return result;
        }

        internal void RaiseSeparation(Fixture other)
        {
            if (OnSeparation != null)
                OnSeparation(this, other);
        }

        internal void Synchronize()
        {
            Vector2 p = Body.Position;
            float cos = (float)Math.Cos(Body.Rotation), sin = (float)Math.Sin(Body.Rotation);
            CircleShape circle = Shape as CircleShape;
            if (circle != null)
            {
                Vector2 local = circle.Position;
                Center = p + new Vector2(cos * local.X - sin * local.Y, sin * local.X + cos * local.Y);
                Radius = circle.Radius;
                Min = Center - new Vector2(Radius);
                Max = Center + new Vector2(Radius);
                return;
            }
            Min = new Vector2(float.MaxValue);
            Max = new Vector2(float.MinValue);
            for (int i = 0; i < Polys.Length; i++)
            {
                Polys[i].Synchronize(Shape.Children[i], p, cos, sin);
                Min = Vector2.Min(Min, Polys[i].Min);
                Max = Vector2.Max(Max, Polys[i].Max);
            }
        }
    }
}
