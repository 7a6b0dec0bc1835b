// Stand-in for the Farseer Physics library (FarseerPhysics.Dynamics.World), written from this game's callers.
// Step: find contacts and raise their events, integrate velocities (semi-implicit Euler), solve contact
// impulses (restitution, friction) in a few iterations, integrate positions, then push overlaps apart.
using System;
using System.Collections.Generic;
using FarseerPhysics.Collision;
using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics
{
    public delegate bool OnCollisionEventHandler(Fixture fixtureA, Fixture fixtureB, Contact contact);

    public delegate void OnSeparationEventHandler(Fixture fixtureA, Fixture fixtureB);

    public enum BodyType
    {
        Static,
        Kinematic,
        Dynamic,
    }

    public class World
    {
        private const int VelocityIterations = 8, PositionIterations = 3;
        private const float Slop = 0.005f, Baumgarte = 0.2f, MaxCorrection = 0.2f, RestitutionThreshold = 1f;

        private readonly List<Contact> _contacts = new List<Contact>();
        private readonly Dictionary<(Fixture, Fixture), Contact> _contactMap = new Dictionary<(Fixture, Fixture), Contact>();
        private readonly List<Fixture> _fixtures = new List<Fixture>();
        private readonly List<Contact> _begun = new List<Contact>(), _ended = new List<Contact>();
        private readonly List<ContactPoint> _scratch = new List<ContactPoint>();
        private SolverPoint[] _points = new SolverPoint[64];
        private int _pointCount;

        public World(Vector2 gravity)
        {
            Gravity = gravity;
            BodyList = new List<Body>();
        }

        public Vector2 Gravity { get; set; }

        public List<Body> BodyList { get; private set; }

        public void RemoveBody(Body body)
        {
            if (body.IsDisposed)
                return;
            body.MarkDisposed();
            DestroyContacts(body);
            BodyList.Remove(body);
        }

        // Calls back for each fixture the segment enters, with the point, normal and fraction of the hit. The
        // callback returns -1 to ignore that fixture, 0 to stop, a fraction to clip the ray there, 1 to go on.
        public void RayCast(Func<Fixture, Vector2, Vector2, float, float> callback, Vector2 point1, Vector2 point2)
        {
            float maxFraction = 1f;
            foreach (Body body in BodyList.ToArray())
            {
                if (!body.Enabled)
                    continue;
                foreach (Fixture fixture in body.FixtureList)
                {
                    Vector2 normal;
                    float fraction;
                    if (!Collider.RayCast(fixture, point1, point2, maxFraction, out normal, out fraction))
                        continue;
                    float value = callback(fixture, point1 + fraction * (point2 - point1), normal, fraction);
                    if (value == 0f)
                        return;
                    if (value > 0f)
                        maxFraction = value;
                }
            }
        }

        public void Step(float dt)
        {
            if (dt <= 0f)
                return;
            Collide();
            foreach (Body body in BodyList)
                if (body.IsSimulated)
                    body.IntegrateVelocity(dt, Gravity);
            PrepareContacts();
            for (int i = 0; i < VelocityIterations; i++)
                SolveVelocities();
            StoreImpulses();
            foreach (Body body in BodyList)
                if (body.Enabled && body.Awake && body.BodyType != BodyType.Static)
                    body.IntegratePosition(dt);
            for (int i = 0; i < PositionIterations; i++)
                SolvePositions();
            foreach (Body body in BodyList)
                body.ClearForces();
        }

        internal void DestroyContacts(Body body)
        {
            foreach (Contact contact in _contacts.ToArray())
                if (contact.FixtureA.Body == body || contact.FixtureB.Body == body)
                    DestroyContact(contact);
        }

        private void DestroyContact(Contact contact)
        {
            if (contact.Destroyed)
                return;
            contact.Destroyed = true;
            _contacts.Remove(contact);
            _contactMap.Remove((contact.FixtureA, contact.FixtureB));
            if (!contact.Touching)
                return;
            contact.Touching = false;
            Fixture a = contact.FixtureA, b = contact.FixtureB;
            a.RaiseSeparation(b);
            b.RaiseSeparation(a);
            a.Body.RaiseSeparation(a, b);
            b.Body.RaiseSeparation(b, a);
        }

        private static bool ShouldCollide(Fixture a, Fixture b)
        {
            Body ba = a.Body, bb = b.Body;
            if (ba == bb || (ba.BodyType == BodyType.Static && bb.BodyType == BodyType.Static))
                return false;
            return ba.BodyType == BodyType.Dynamic || bb.BodyType == BodyType.Dynamic || a.IsSensor || b.IsSensor;
        }

        private void Collide()
        {
            _fixtures.Clear();
            foreach (Body body in BodyList)
                if (body.Enabled)
                    _fixtures.AddRange(body.FixtureList);
            foreach (Contact contact in _contacts)
                contact.Seen = false;
            _begun.Clear();
            for (int i = 0; i < _fixtures.Count; i++)
                for (int j = i + 1; j < _fixtures.Count; j++)
                {
                    Fixture a = _fixtures[i], b = _fixtures[j];
                    if (a.Id > b.Id)
                    {
                        a = _fixtures[j];
                        b = _fixtures[i];
                    }
                    if (!ShouldCollide(a, b) || !Collider.Overlap(a.Min, a.Max, b.Min, b.Max))
                        continue;
                    Collider.Collide(a, b, _scratch);
                    if (_scratch.Count == 0)
                        continue;
                    Contact contact;
                    if (!_contactMap.TryGetValue((a, b), out contact))
                    {
                        contact = new Contact(a, b);
                        _contactMap.Add((a, b), contact);
                        _contacts.Add(contact);
                        _begun.Add(contact);
                    }
                    contact.Update(_scratch);
                    contact.Seen = true;
                }
            _ended.Clear();
            foreach (Contact contact in _contacts)
                if (!contact.Seen)
                    _ended.Add(contact);
            foreach (Contact contact in _ended)
                DestroyContact(contact);
            // Handlers may dispose or disable bodies, which destroys their contacts.
            foreach (Contact contact in _begun.ToArray())
            {
                if (contact.Destroyed)
                    continue;
                contact.Touching = true;
                Fixture a = contact.FixtureA, b = contact.FixtureB;
                bool enabled = a.RaiseCollision(b, contact);
                enabled &= b.RaiseCollision(a, contact);
                enabled &= a.Body.RaiseCollision(a, b, contact);
                enabled &= b.Body.RaiseCollision(b, a, contact);
                contact.Enabled &= enabled;
            }
        }

        private void PrepareContacts()
        {
            _pointCount = 0;
            foreach (Contact contact in _contacts)
            {
                if (!contact.HasResponse)
                    continue;
                Fixture fa = contact.FixtureA, fb = contact.FixtureB;
                Body a = fa.Body, b = fb.Body;
                Wake(a, b);
                Wake(b, a);
                if (!a.IsSimulated && !b.IsSimulated)
                    continue;
                float friction = (float)Math.Sqrt(fa.Friction * fb.Friction);
                float restitution = Math.Max(fa.Restitution, fb.Restitution);
                Vector2 ca = a.WorldCenter, cb = b.WorldCenter;
                if (_pointCount + contact.Points.Count > _points.Length)
                    Array.Resize(ref _points, 2 * (_pointCount + contact.Points.Count));
                for (int i = 0; i < contact.Points.Count; i++)
                {
                    ContactPoint cp = contact.Points[i];
                    ref SolverPoint p = ref _points[_pointCount++];
                    p.Contact = contact;
                    p.Index = i;
                    p.Count = i == 0 ? contact.Points.Count : 0;
                    p.A = a;
                    p.B = b;
                    p.RA = cp.Point - ca;
                    p.RB = cp.Point - cb;
                    p.Normal = cp.Normal;
                    p.Tangent = new Vector2(cp.Normal.Y, -cp.Normal.X);
                    p.NormalMass = EffectiveMass(a, b, p.RA, p.RB, p.Normal);
                    p.TangentMass = EffectiveMass(a, b, p.RA, p.RB, p.Tangent);
                    p.Friction = friction;
                    float vn = Vector2.Dot(RelativeVelocity(ref p), p.Normal);
                    p.Bias = vn < -RestitutionThreshold ? -restitution * vn : 0f;
                    p.NormalImpulse = cp.NormalImpulse;
                    p.TangentImpulse = cp.TangentImpulse;
                    ApplyImpulse(ref p, p.NormalImpulse * p.Normal + p.TangentImpulse * p.Tangent);
                }
            }
        }

        private static void Wake(Body body, Body other)
        {
            if (body.BodyType == BodyType.Dynamic && !body.Awake && other.BodyType != BodyType.Static && other.Awake)
                body.Awake = true;
        }

        private static float EffectiveMass(Body a, Body b, Vector2 ra, Vector2 rb, Vector2 direction)
        {
            float rna = Body.Cross(ra, direction), rnb = Body.Cross(rb, direction);
            float k = a.InvMass + b.InvMass + a.InvI * rna * rna + b.InvI * rnb * rnb;
            return k > 0f ? 1f / k : 0f;
        }

        private static Vector2 RelativeVelocity(ref SolverPoint p)
        {
            return p.B.V + Body.Cross(p.B.W, p.RB) - p.A.V - Body.Cross(p.A.W, p.RA);
        }

        private static void ApplyImpulse(ref SolverPoint p, Vector2 impulse)
        {
            p.A.V -= p.A.InvMass * impulse;
            p.A.W -= p.A.InvI * Body.Cross(p.RA, impulse);
            p.B.V += p.B.InvMass * impulse;
            p.B.W += p.B.InvI * Body.Cross(p.RB, impulse);
        }

        private void SolveVelocities()
        {
            for (int i = 0; i < _pointCount; i += _points[i].Count)
            {
                int count = _points[i].Count;
                for (int k = i; k < i + count; k++)
                {
                    ref SolverPoint p = ref _points[k];
                    float max = p.Friction * p.NormalImpulse;
                    float tangent = MathHelper.Clamp(p.TangentImpulse - p.TangentMass * Vector2.Dot(RelativeVelocity(ref p), p.Tangent), -max, max);
                    ApplyImpulse(ref p, (tangent - p.TangentImpulse) * p.Tangent);
                    p.TangentImpulse = tangent;
                }
                if (count == 2 && _points[i].Normal == _points[i + 1].Normal && SolveBlock(ref _points[i], ref _points[i + 1]))
                    continue;
                for (int k = i; k < i + count; k++)
                {
                    ref SolverPoint p = ref _points[k];
                    float normal = Math.Max(p.NormalImpulse - p.NormalMass * (Vector2.Dot(RelativeVelocity(ref p), p.Normal) - p.Bias), 0f);
                    ApplyImpulse(ref p, (normal - p.NormalImpulse) * p.Normal);
                    p.NormalImpulse = normal;
                }
            }
        }

        // Solves the two normal impulses of a two-point contact together (a 2x2 linear complementarity problem),
        // so that a box resting on a face gets no spurious spin.
        private static bool SolveBlock(ref SolverPoint p1, ref SolverPoint p2)
        {
            Body a = p1.A, b = p1.B;
            Vector2 n = p1.Normal;
            float rn1a = Body.Cross(p1.RA, n), rn1b = Body.Cross(p1.RB, n), rn2a = Body.Cross(p2.RA, n), rn2b = Body.Cross(p2.RB, n);
            float k11 = a.InvMass + b.InvMass + a.InvI * rn1a * rn1a + b.InvI * rn1b * rn1b;
            float k22 = a.InvMass + b.InvMass + a.InvI * rn2a * rn2a + b.InvI * rn2b * rn2b;
            float k12 = a.InvMass + b.InvMass + a.InvI * rn1a * rn2a + b.InvI * rn1b * rn2b;
            float det = k11 * k22 - k12 * k12;
            if (k11 * k11 >= 1000f * det)
                return false;
            float a1 = p1.NormalImpulse, a2 = p2.NormalImpulse;
            float b1 = Vector2.Dot(RelativeVelocity(ref p1), n) - p1.Bias - (k11 * a1 + k12 * a2);
            float b2 = Vector2.Dot(RelativeVelocity(ref p2), n) - p2.Bias - (k12 * a1 + k22 * a2);
            float x1 = -(k22 * b1 - k12 * b2) / det, x2 = -(k11 * b2 - k12 * b1) / det;
            if (x1 < 0f || x2 < 0f)
            {
                x1 = -b1 / k11;
                x2 = 0f;
                if (x1 < 0f || k12 * x1 + b2 < 0f)
                {
                    x1 = 0f;
                    x2 = -b2 / k22;
                    if (x2 < 0f || k12 * x2 + b1 < 0f)
                    {
                        x2 = 0f;
                        if (b1 < 0f || b2 < 0f)
                            return true;
                    }
                }
            }
            ApplyImpulse(ref p1, (x1 - a1) * n);
            ApplyImpulse(ref p2, (x2 - a2) * n);
            p1.NormalImpulse = x1;
            p2.NormalImpulse = x2;
            return true;
        }

        private void StoreImpulses()
        {
            for (int i = 0; i < _pointCount; i++)
            {
                ref SolverPoint p = ref _points[i];
                ContactPoint cp = p.Contact.Points[p.Index];
                cp.NormalImpulse = p.NormalImpulse;
                cp.TangentImpulse = p.TangentImpulse;
                p.Contact.Points[p.Index] = cp;
            }
        }

        private void SolvePositions()
        {
            foreach (Contact contact in _contacts)
            {
                Body a = contact.FixtureA.Body, b = contact.FixtureB.Body;
                if (!contact.HasResponse || (!a.IsSimulated && !b.IsSimulated))
                    continue;
                Collider.Collide(contact.FixtureA, contact.FixtureB, _scratch);
                foreach (ContactPoint cp in _scratch)
                {
                    float c = MathHelper.Clamp(Baumgarte * (Slop - cp.Penetration), -MaxCorrection, 0f);
                    Vector2 ra = cp.Point - a.WorldCenter, rb = cp.Point - b.WorldCenter;
                    Vector2 impulse = -c * EffectiveMass(a, b, ra, rb, cp.Normal) * cp.Normal;
                    a.MoveCenter(-a.InvMass * impulse, -a.InvI * Body.Cross(ra, impulse));
                    b.MoveCenter(b.InvMass * impulse, b.InvI * Body.Cross(rb, impulse));
                }
            }
        }

        private struct SolverPoint
        {
            public Contact Contact;
            public int Index, Count;
            public Body A, B;
            public Vector2 RA, RB, Normal, Tangent;
            public float NormalMass, TangentMass, Friction, Bias, NormalImpulse, TangentImpulse;
        }
    }
}
