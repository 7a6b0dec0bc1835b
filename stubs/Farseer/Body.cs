// Stand-in for Farseer Physics' Body and Fixture, written from this game's callers.
using System;
using System.Collections.Generic;
using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics;

public class Body
{
    internal Vector2 V, Force, LocalCenter;
    internal float W, InvMass, InvI;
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
    public bool IsDisposed { get; private set; }
    public float Mass { get; private set; }
    public Vector2 LinearVelocity { get => V; set => V = value; }
    public float AngularVelocity { get => W; set => W = value; }

    public BodyType BodyType { get => _bodyType; set { _bodyType = value; ResetMassData(); } }
    public Vector2 Position { get => _position; set { _position = value; Synchronize(); } }
    public float Rotation { get => _rotation; set { _rotation = value; Synchronize(); } }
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
    public void ApplyLinearImpulse(Vector2 impulse) => V += InvMass * impulse;
    public Vector2 GetWorldPoint(Vector2 localPoint) => _position + Rotate(localPoint, _rotation);
    public Vector2 GetLocalPoint(Vector2 worldPoint) => Rotate(worldPoint - _position, -_rotation);

    public void Dispose()
    {
        IsDisposed = true;
        World.DestroyContacts(this);
        World.BodyList.Remove(this);
    }

    internal void ResetMassData()
    {
        Mass = InvMass = InvI = 0f;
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
            InvI = 1f / inertia;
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

// A circle (V null) or a rectangle (V, N: world corners, outward edge normals).
public class Fixture
{
    private static readonly Vector2[] Corners = { new Vector2(-1f), new Vector2(1f, -1f), Vector2.One, new Vector2(-1f, 1f) };
    internal readonly Vector2 Offset, Half;
    internal readonly float Radius, Mass, Inertia;
    internal readonly Vector2[] V, N;
    internal Vector2 Center, Min, Max;

    internal Fixture(Body body, Vector2 offset, float radius, Vector2 half, float density, object userData)
    {
        (Body, Offset, Radius, Half, UserData) = (body, offset, radius, half, userData);
        bool circle = half == Vector2.Zero;
        Mass = density * (circle ? MathHelper.Pi * radius * radius : 4f * half.X * half.Y);
        Inertia = Mass * ((circle ? radius * radius / 2f : half.LengthSquared() / 3f) + offset.LengthSquared());
        if (!circle)
        {
            V = new Vector2[4];
            N = new Vector2[4];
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
        if (V == null)
            return Vector2.DistanceSquared(point, Center) <= Radius * Radius;
        for (int i = 0; i < 4; i++)
            if (Vector2.Dot(N[i], point - V[i]) > 0f)
                return false;
        return true;
    }

    // First hit of p + t d, t in [0, maxFraction], from outside.
    internal bool RayCast(Vector2 p, Vector2 d, float maxFraction, out Vector2 normal, out float fraction)
    {
        normal = Vector2.Zero;
        fraction = 0f;
        if (V == null)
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
        for (int i = 0; i < 4; i++)
        {
            float numerator = Vector2.Dot(N[i], V[i] - p), denominator = Vector2.Dot(N[i], d);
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
            normal = N[index];
        return index >= 0;
    }

    internal void Synchronize()
    {
        Center = Body.GetWorldPoint(Offset);
        Min = Center - new Vector2(Radius);
        Max = Center + new Vector2(Radius);
        if (V == null)
            return;
        for (int i = 0; i < 4; i++)
        {
            V[i] = Body.GetWorldPoint(Offset + Half * Corners[i]);
            N[i] = Body.Rotate((Corners[i] + Corners[(i + 1) % 4]) / 2f, Body.Rotation);
            Min = Vector2.Min(Min, V[i]);
            Max = Vector2.Max(Max, V[i]);
        }
    }
}
