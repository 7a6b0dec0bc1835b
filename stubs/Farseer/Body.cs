// Stand-in for Farseer Physics' Body and Fixture, written from this game's callers.
using System;
using System.Collections.Generic;
using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics;

/// <summary>
/// Bodies here never sleep and have no Awake flag, whereas Farseer puts resting bodies to sleep and
/// skips them until something wakes them.
/// </summary>
public class Body
{
    internal Vector2 Force, LocalCenter;
    internal float InvMass, InvInertia;
    private BodyType _bodyType;
    private Vector2 _position;
    private float _rotation;
    private bool _enabled = true, _fixedRotation;

    public Body(World world) => (World = world).BodyList.Add(this);

    public event OnCollisionEventHandler OnCollision;
    public event OnSeparationEventHandler OnSeparation;
    internal OnCollisionEventHandler Collision => OnCollision;
    internal OnSeparationEventHandler Separation => OnSeparation;

    public World World { get; }
    public List<Fixture> FixtureList { get; } = new List<Fixture>();
    public object UserData { get; set; }
    public float LinearDamping { get; set; }
    public float AngularDamping { get; set; }
    public bool IgnoreGravity { get; set; }
    public float Mass { get; private set; }
    public Vector2 LinearVelocity { get; set; }
    public float AngularVelocity { get; set; }

    public BodyType BodyType { get => _bodyType; set { _bodyType = value; ResetMassData(); } }
    public Vector2 Position { get => _position; set { _position = value; Synchronize(); } }
    public float Rotation { get => _rotation; set { _rotation = value; Synchronize(); } }
    /// <summary>
    /// Write-only here, whereas Farseer's FixedRotation can also be read.
    /// </summary>
    public bool FixedRotation { set { _fixedRotation = value; ResetMassData(); } }
    public bool IsSensor { set { FixtureList.ForEach(f => f.IsSensor = value); } }

    // Disabling ends its contacts.
    public bool Enabled
    {
        get => _enabled;
        set { if (!(_enabled = value)) World.DestroyContacts(this); }
    }

    internal Vector2 WorldCenter => GetWorldPoint(LocalCenter);

    public void ApplyForce(Vector2 force) => Force += force;
    public void ApplyLinearImpulse(Vector2 impulse) => LinearVelocity += InvMass * impulse;
    public Vector2 GetWorldPoint(Vector2 localPoint) => _position + Rotate(localPoint, _rotation);
    public Vector2 GetLocalPoint(Vector2 worldPoint) => Rotate(worldPoint - _position, -_rotation);

    public void Dispose()
    {
        World.DestroyContacts(this);
        World.BodyList.Remove(this);
    }

    internal void ResetMassData()
    {
        Mass = InvMass = InvInertia = 0f;
        LocalCenter = Vector2.Zero;
        if (_bodyType != BodyType.Dynamic)
            return;
        float inertia = 0f;
        foreach (Fixture f in FixtureList)
        {
            Mass += f.Mass;
            LocalCenter += f.Mass * f.Offset;
            inertia += f.Inertia;
        }
        if (Mass > 0f)
            LocalCenter /= Mass;
        else
            Mass = 1f;
        InvMass = 1f / Mass;
        inertia -= Mass * LocalCenter.LengthSquared();
        if (inertia > 0f && !_fixedRotation)
            InvInertia = 1f / inertia;
    }

    internal void Shift(Vector2 offset, float angle)
    {
        Vector2 center = WorldCenter + offset;
        _rotation += angle;
        _position = center - Rotate(LocalCenter, _rotation);
        Synchronize();
    }

    private void Synchronize() => FixtureList.ForEach(f => f.Synchronize());

    internal static Vector2 Rotate(Vector2 v, float angle)
    {
        float cos = MathF.Cos(angle), sin = MathF.Sin(angle);
        return new Vector2(cos * v.X - sin * v.Y, sin * v.X + cos * v.Y);
    }
}

// A circle (Vertices null) or a convex polygon, 2 vertices for an edge; Vertices and outward edge Normals in world space.
public class Fixture
{
    internal readonly Vector2 Offset;
    internal readonly float Radius, Mass, Inertia;
    internal readonly Vector2[] LocalVertices, Vertices, Normals;
    internal readonly int Winding;
    internal Vector2 Center, Min, Max;

    /// <summary>
    /// Polygons get radius 0 here, so they touch exactly at their outlines, whereas Farseer gives
    /// polygons a small skin radius that keeps touching shapes slightly apart.
    /// </summary>
    internal Fixture(Body body, Vector2 offset, float radius, Vector2[] local, float density, object userData)
    {
        (Body, Offset, Radius, LocalVertices, UserData) = (body, offset, radius, local, userData);
        Mass = density * MathHelper.Pi * radius * radius;
        Inertia = Mass * (radius * radius / 2f + offset.LengthSquared());
        if (local != null)
        {
            float a = 0f, j = 0f;
            Vector2 c = Vector2.Zero;
            for (int i = 0; i < local.Length; i++)
            {
                Vector2 p = local[i], q = local[(i + 1) % local.Length];
                float k = p.X * q.Y - p.Y * q.X;
                a += k;
                c += k * (p + q);
                j += k * ((p + q).LengthSquared() - Vector2.Dot(p, q));
            }
            Offset = a == 0f ? local[0] : c / (3f * a);
            Mass = density * Math.Abs(a) / 2f;
            Inertia = density * Math.Abs(j) / 12f;
            Winding = a < 0f ? -1 : 1;
            Vertices = new Vector2[local.Length];
            Normals = new Vector2[local.Length];
        }
        body.FixtureList.Add(this);
        body.ResetMassData();
        Synchronize();
    }

    public event OnCollisionEventHandler OnCollision;
    internal OnCollisionEventHandler Collision => OnCollision;

    public Body Body { get; }
    public object UserData { get; set; }
    public float Friction { get; set; } = 0.2f;
    public float Restitution { get; set; }
    public bool IsSensor { get; set; }

    public bool TestPoint(ref Vector2 point)
    {
        if (Vertices == null)
            return Vector2.DistanceSquared(point, Center) <= Radius * Radius;
        for (int i = 0; i < Vertices.Length; i++)
            if (Vector2.Dot(Normals[i], point - Vertices[i]) > 0f)
                return false;
        return true;
    }

    // First hit of p + t d, t in [0, maxFraction], from outside.
    internal bool RayCast(Vector2 p, Vector2 d, float maxFraction, out Vector2 normal, out float fraction)
    {
        normal = Vector2.Zero;
        fraction = 0f;
        if (Vertices == null)
        {
            Vector2 s = p - Center;
            float c = Vector2.Dot(s, d), rr = d.LengthSquared(), sigma = c * c - rr * (s.LengthSquared() - Radius * Radius);
            if (sigma < 0f || rr < 1e-10f)
                return false;
            fraction = -(c + MathF.Sqrt(sigma)) / rr;
            normal = Vector2.Normalize(s + fraction * d);
            return fraction >= 0f && fraction <= maxFraction;
        }
        float upper = maxFraction;
        int index = -1;
        for (int i = 0; i < Vertices.Length; i++)
        {
            float numerator = Vector2.Dot(Normals[i], Vertices[i] - p), denominator = Vector2.Dot(Normals[i], d);
            if (denominator == 0f && numerator < 0f)
                return false;
            if (denominator < 0f && numerator < fraction * denominator)
            {
                fraction = numerator / denominator;
                index = i;
            }
            else if (denominator > 0f && numerator < upper * denominator)
                upper = numerator / denominator;
            if (upper < fraction)
                return false;
        }
        if (index >= 0)
            normal = Normals[index];
        return index >= 0 && (Vertices.Length > 2 || Vector2.Dot(p + fraction * d - Vertices[0], p + fraction * d - Vertices[1]) <= 0f);
    }

    internal void Synchronize()
    {
        Center = Body.GetWorldPoint(Offset);
        Min = Center - new Vector2(Radius);
        Max = Center + new Vector2(Radius);
        if (Vertices == null)
            return;
        for (int i = 0; i < Vertices.Length; i++)
        {
            Vector2 e = LocalVertices[(i + 1) % LocalVertices.Length] - LocalVertices[i];
            Vertices[i] = Body.GetWorldPoint(LocalVertices[i]);
            Normals[i] = Body.Rotate(Winding * Vector2.Normalize(new Vector2(e.Y, 0f - e.X)), Body.Rotation);
            Min = Vector2.Min(Min, Vertices[i]);
            Max = Vector2.Max(Max, Vertices[i]);
        }
    }
}
