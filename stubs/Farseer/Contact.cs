// Stand-in for Farseer Physics' contacts and narrow phase, written from this game's callers.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics.Contacts;

internal class ContactPoint
{
    public Vector2 Point, Normal, RA, RB;
    public float Penetration, NormalMass, TangentMass, Bias, NormalImpulse, TangentImpulse;
}

/// <summary>
/// A contact here exists only while Collide finds points for the pair, whereas Farseer creates a
/// contact as soon as the fixtures' fattened bounding boxes overlap and tracks touching separately.
/// </summary>
public class Contact
{
    private const float Slop = 0.005f, Baumgarte = 0.2f;
    private List<ContactPoint> _points;
    private float _friction;
    /// <summary>
    /// Enabled is internal here and is set only from the begin-contact callbacks, whereas Farseer's
    /// Contact.Enabled is public, so game code can switch it itself.
    /// </summary>
    internal bool Touching, Enabled;

    internal Contact(Fixture fixtureA, Fixture fixtureB, List<ContactPoint> points) => (FixtureA, FixtureB, _points) = (fixtureA, fixtureB, points);

    public Fixture FixtureA { get; }
    public Fixture FixtureB { get; }

    internal bool HasResponse => Enabled && !FixtureA.IsSensor && !FixtureB.IsSensor;

    /// <summary>
    /// Gives an array holding only the contact's one or two points, whereas Farseer gives a
    /// FixedArray2 with two slots and keeps the real point count in the manifold.
    /// </summary>
    public void GetWorldManifold(out Vector2 normal, out Vector2[] points)
    {
        normal = _points[0].Normal;
        points = _points.ConvertAll(p => p.Point).ToArray();
    }

    // Keeps the impulses of the points that stayed (warm start).
    internal void Update(List<ContactPoint> points)
    {
        foreach (ContactPoint point in points)
        {
            ContactPoint old = _points.Find(p => Vector2.DistanceSquared(p.Point, point.Point) < 0.0025f);
            if (old != null)
                (point.NormalImpulse, point.TangentImpulse) = (old.NormalImpulse, old.TangentImpulse);
        }
        _points = points;
    }

    internal void Prepare()
    {
        Body a = FixtureA.Body, b = FixtureB.Body;
        _friction = MathF.Sqrt(FixtureA.Friction * FixtureB.Friction);
        float restitution = Math.Max(FixtureA.Restitution, FixtureB.Restitution);
        foreach (ContactPoint p in _points)
        {
            p.RA = p.Point - a.WorldCenter;
            p.RB = p.Point - b.WorldCenter;
            p.NormalMass = EffectiveMass(a, b, p, p.Normal);
            p.TangentMass = EffectiveMass(a, b, p, Tangent(p));
            float vn = Vector2.Dot(RelativeVelocity(a, b, p), p.Normal);
            p.Bias = vn < -1f ? -restitution * vn : 0f;
            ApplyImpulse(a, b, p, p.NormalImpulse * p.Normal + p.TangentImpulse * Tangent(p));
        }
    }

    internal void Solve()
    {
        Body a = FixtureA.Body, b = FixtureB.Body;
        foreach (ContactPoint p in _points)
        {
            float max = _friction * p.NormalImpulse;
            float impulse = MathHelper.Clamp(p.TangentImpulse - p.TangentMass * Vector2.Dot(RelativeVelocity(a, b, p), Tangent(p)), -max, max);
            ApplyImpulse(a, b, p, (impulse - p.TangentImpulse) * Tangent(p));
            p.TangentImpulse = impulse;
        }
        if (_points.Count == 2 && SolveBlock(a, b, _points[0], _points[1]))
            return;
        foreach (ContactPoint p in _points)
        {
            float impulse = Math.Max(p.NormalImpulse - p.NormalMass * (Vector2.Dot(RelativeVelocity(a, b, p), p.Normal) - p.Bias), 0f);
            ApplyImpulse(a, b, p, (impulse - p.NormalImpulse) * p.Normal);
            p.NormalImpulse = impulse;
        }
    }

    // Both normal impulses of a two-point contact at once, so a box resting on a face gets no spin.
    private static bool SolveBlock(Body a, Body b, ContactPoint p1, ContactPoint p2)
    {
        Vector2 n = p1.Normal;
        float rn1a = Cross(p1.RA, n), rn1b = Cross(p1.RB, n), rn2a = Cross(p2.RA, n), rn2b = Cross(p2.RB, n), m = a.InvMass + b.InvMass;
        float k11 = m + a.InvInertia * rn1a * rn1a + b.InvInertia * rn1b * rn1b;
        float k22 = m + a.InvInertia * rn2a * rn2a + b.InvInertia * rn2b * rn2b;
        float k12 = m + a.InvInertia * rn1a * rn2a + b.InvInertia * rn1b * rn2b, det = k11 * k22 - k12 * k12;
        if (k11 * k11 >= 1000f * det)
            return false;
        float a1 = p1.NormalImpulse, a2 = p2.NormalImpulse;
        float b1 = Vector2.Dot(RelativeVelocity(a, b, p1), n) - p1.Bias - (k11 * a1 + k12 * a2);
        float b2 = Vector2.Dot(RelativeVelocity(a, b, p2), n) - p2.Bias - (k12 * a1 + k22 * a2);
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
        ApplyImpulse(a, b, p1, (x1 - a1) * n);
        ApplyImpulse(a, b, p2, (x2 - a2) * n);
        (p1.NormalImpulse, p2.NormalImpulse) = (x1, x2);
        return true;
    }

    internal void SolvePosition()
    {
        Body a = FixtureA.Body, b = FixtureB.Body;
        foreach (ContactPoint p in Collide(FixtureA, FixtureB))
        {
            p.RA = p.Point - a.WorldCenter;
            p.RB = p.Point - b.WorldCenter;
            Vector2 impulse = MathHelper.Clamp(Baumgarte * (p.Penetration - Slop), 0f, 0.2f) * EffectiveMass(a, b, p, p.Normal) * p.Normal;
            a.Shift(-a.InvMass * impulse, -a.InvInertia * Cross(p.RA, impulse));
            b.Shift(b.InvMass * impulse, b.InvInertia * Cross(p.RB, impulse));
        }
    }

    private static Vector2 Tangent(ContactPoint p) => new Vector2(p.Normal.Y, -p.Normal.X);

    private static float Cross(Vector2 a, Vector2 b) => a.X * b.Y - a.Y * b.X;

    private static float EffectiveMass(Body a, Body b, ContactPoint p, Vector2 direction)
    {
        float ra = Cross(p.RA, direction), rb = Cross(p.RB, direction);
        float k = a.InvMass + b.InvMass + a.InvInertia * ra * ra + b.InvInertia * rb * rb;
        return k > 0f ? 1f / k : 0f;
    }

    private static Vector2 RelativeVelocity(Body a, Body b, ContactPoint p)
        => b.LinearVelocity + b.AngularVelocity * new Vector2(-p.RB.Y, p.RB.X)
            - a.LinearVelocity - a.AngularVelocity * new Vector2(-p.RA.Y, p.RA.X);

    private static void ApplyImpulse(Body a, Body b, ContactPoint p, Vector2 impulse)
    {
        a.LinearVelocity -= a.InvMass * impulse;
        a.AngularVelocity -= a.InvInertia * Cross(p.RA, impulse);
        b.LinearVelocity += b.InvMass * impulse;
        b.AngularVelocity += b.InvInertia * Cross(p.RB, impulse);
    }

    // Normals point from a to b.
    internal static List<ContactPoint> Collide(Fixture a, Fixture b)
    {
        List<ContactPoint> points = new List<ContactPoint>();
        if (a.Vertices == null && b.Vertices == null)
        {
            Vector2 d = b.Center - a.Center;
            float dist = d.Length();
            Vector2 n = dist > 1e-5f ? d / dist : Vector2.UnitY;
            if (dist <= a.Radius + b.Radius)
                Add(points, (a.Center + n * a.Radius + b.Center - n * b.Radius) / 2f, n, a.Radius + b.Radius - dist);
        }
        else if (a.Vertices == null || b.Vertices == null)
        {
            Fixture box = a.Vertices == null ? b : a, circle = a.Vertices == null ? a : b;
            Vector2 c = circle.Center, point = c;
            int face = 0;
            float separation = float.MinValue, best = float.MaxValue;
            for (int i = 0; i < box.Vertices.Length; i++)
            {
                float s = Vector2.Dot(box.Normals[i], c - box.Vertices[i]);
                if (s > separation)
                {
                    separation = s;
                    face = i;
                }
                Vector2 e = box.Vertices[(i + 1) % box.Vertices.Length] - box.Vertices[i];
                Vector2 q = box.Vertices[i] + e * MathHelper.Clamp(Vector2.Dot(c - box.Vertices[i], e) / e.LengthSquared(), 0f, 1f);
                if (Vector2.DistanceSquared(c, q) < best)
                {
                    best = Vector2.DistanceSquared(c, q);
                    point = q;
                }
            }
            float dist = MathF.Sqrt(best);
            Vector2 normal = separation < 1e-5f || dist < 1e-5f ? box.Normals[face] : (c - point) / dist;
            float penetration = circle.Radius - (separation < 1e-5f ? separation : dist);
            if (penetration >= 0f)
                Add(points, separation < 1e-5f ? c - normal * separation : point, box == a ? normal : -normal, penetration);
        }
        else
        {
            int edgeA, edgeB;
            float sepA = MaxSeparation(a, b, out edgeA), sepB = MaxSeparation(b, a, out edgeB);
            if (sepA > 0f || sepB > 0f)
                return points;
            bool flip = sepB > sepA + 0.0005f;
            Fixture reference = flip ? b : a, incident = flip ? a : b;
            int edge = flip ? edgeB : edgeA, inc = 0;
            Vector2 n = reference.Normals[edge];
            for (int i = 1; i < incident.Vertices.Length; i++)
                if (Vector2.Dot(n, incident.Normals[i]) < Vector2.Dot(n, incident.Normals[inc]))
                    inc = i;
            Vector2 i1 = incident.Vertices[inc], i2 = incident.Vertices[(inc + 1) % incident.Vertices.Length];
            Vector2 v1 = reference.Vertices[edge], v2 = reference.Vertices[(edge + 1) % reference.Vertices.Length];
            Vector2 t = Vector2.Normalize(v2 - v1);
            if (!Clip(ref i1, ref i2, t, Vector2.Dot(t, v1)) || !Clip(ref i1, ref i2, -t, -Vector2.Dot(t, v2)))
                return points;
            float s1 = Vector2.Dot(n, i1 - v1), s2 = Vector2.Dot(n, i2 - v1);
            if (s1 <= 0f)
                Add(points, i1, flip ? -n : n, -s1);
            if (s2 <= 0f && Vector2.DistanceSquared(i1, i2) > 1e-10f)
                Add(points, i2, flip ? -n : n, -s2);
        }
        return points;
    }

    private static void Add(List<ContactPoint> points, Vector2 point, Vector2 normal, float penetration) => points.Add(new ContactPoint { Point = point, Normal = normal, Penetration = penetration });

    private static float MaxSeparation(Fixture p1, Fixture p2, out int edge)
    {
        float best = float.MinValue;
        edge = 0;
        for (int i = 0; i < p1.Vertices.Length; i++)
        {
            float s = float.MaxValue;
            foreach (Vector2 v in p2.Vertices)
                s = Math.Min(s, Vector2.Dot(p1.Normals[i], v - p1.Vertices[i]));
            if (s > best)
            {
                best = s;
                edge = i;
            }
        }
        return best;
    }

    private static bool Clip(ref Vector2 p1, ref Vector2 p2, Vector2 direction, float offset)
    {
        float d1 = Vector2.Dot(direction, p1) - offset, d2 = Vector2.Dot(direction, p2) - offset;
        if (d1 < 0f && d2 < 0f)
            return false;
        Vector2 x = p1 + (p2 - p1) * (d1 / (d1 - d2));
        if (d1 < 0f)
            p1 = x;
        else if (d2 < 0f)
            p2 = x;
        return true;
    }
}
