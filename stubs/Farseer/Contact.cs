// Stand-in for the Farseer Physics library (FarseerPhysics.Dynamics.Contacts), written from this game's callers.
using System.Collections.Generic;
using FarseerPhysics.Collision;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics.Contacts
{
    public class Contact
    {
        internal readonly List<ContactPoint> Points = new List<ContactPoint>();
        internal bool Touching, Seen, Destroyed;

        internal Contact(Fixture fixtureA, Fixture fixtureB)
        {
            FixtureA = fixtureA;
            FixtureB = fixtureB;
            Enabled = true;
        }

        public Fixture FixtureA { get; private set; }

        public Fixture FixtureB { get; private set; }

        // Set from the OnCollision handlers when the contact begins; stays until the fixtures separate.
        public bool Enabled { get; set; }

        public bool IsTouching()
        {
            return Touching;
        }

        // The normal (of the deepest point) points from FixtureA to FixtureB.
        public void GetWorldManifold(out Vector2 normal, out Vector2[] points)
        {
            normal = Vector2.Zero;
            points = new Vector2[Points.Count];
            float deepest = float.MinValue;
            for (int i = 0; i < Points.Count; i++)
            {
                points[i] = Points[i].Point;
                if (Points[i].Penetration > deepest)
                {
                    deepest = Points[i].Penetration;
                    normal = Points[i].Normal;
                }
            }
        }

        // Keeps the impulses of the points that stayed (for warm starting the solver).
        internal void Update(List<ContactPoint> points)
        {
            for (int i = 0; i < points.Count; i++)
            {
                ContactPoint point = points[i];
                foreach (ContactPoint old in Points)
                    if (Vector2.DistanceSquared(old.Point, point.Point) < 0.0025f)
                    {
                        point.NormalImpulse = old.NormalImpulse;
                        point.TangentImpulse = old.TangentImpulse;
                        break;
                    }
                points[i] = point;
            }
            Points.Clear();
            Points.AddRange(points);
        }

        internal bool HasResponse
        {
            get
            {
                return Touching && Enabled && !FixtureA.IsSensor && !FixtureB.IsSensor
                    && FixtureA.Body.Enabled && FixtureB.Body.Enabled;
            }
        }
    }
}
