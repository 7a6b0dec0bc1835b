// Stand-in for the Farseer Physics library (FarseerPhysics.Dynamics World), written from this game's callers.
// Step: find contacts and raise their events, integrate velocities, solve contact impulses (restitution,
// friction) in a few iterations, integrate positions, then push overlaps apart.
using System;
using System.Collections.Generic;
using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics;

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
    private Dictionary<(Fixture, Fixture), Contact> _contacts = new Dictionary<(Fixture, Fixture), Contact>();

    public World(Vector2 gravity)
    {
        Gravity = gravity;
    }

    public Vector2 Gravity { get; set; }
    public List<Body> BodyList { get; } = new List<Body>();

    // Calls back for each fixture the segment enters, with the point, normal and fraction of the hit. The
    // callback returns -1 to ignore that fixture, 0 to stop, a fraction to clip the ray there, 1 to go on.
    public void RayCast(Func<Fixture, Vector2, Vector2, float, float> callback, Vector2 point1, Vector2 point2)
    {
        float maxFraction = 1f;
        foreach (Body body in BodyList)
            if (body.Enabled)
                foreach (Fixture fixture in body.FixtureList)
                    if (fixture.RayCast(point1, point2 - point1, maxFraction, out Vector2 normal, out float fraction))
                    {
                        float value = callback(fixture, point1 + fraction * (point2 - point1), normal, fraction);
                        if (value == 0f)
                            return;
                        if (value > 0f)
                            maxFraction = value;
                    }
    }

    public void Step(float dt)
    {
        if (dt <= 0f)
            return;
        Collide();
        foreach (Body body in BodyList)
            if (body.Enabled && body.BodyType == BodyType.Dynamic)
            {
                body.V += ((body.IgnoreGravity ? Vector2.Zero : Gravity) + body.InvMass * body.Force) * dt;
                body.V /= 1f + dt * body.LinearDamping;
                body.W /= 1f + dt * body.AngularDamping;
            }
        List<Contact> solved = new List<Contact>(_contacts.Values).FindAll(c => c.HasResponse);
        solved.ForEach(c => c.Prepare());
        for (int i = 0; i < 8; i++)
            solved.ForEach(c => c.Solve());
        foreach (Body body in BodyList)
        {
            if (body.Enabled && body.BodyType != BodyType.Static)
                body.Shift(body.V * dt, body.W * dt);
            body.Force = Vector2.Zero;
        }
        for (int i = 0; i < 3; i++)
            solved.ForEach(c => c.SolvePosition());
    }

    internal void DestroyContacts(Body body)
    {
        foreach (Contact contact in new List<Contact>(_contacts.Values))
            if (contact.FixtureA.Body == body || contact.FixtureB.Body == body)
                DestroyContact(contact);
    }

    private void DestroyContact(Contact contact)
    {
        Fixture a = contact.FixtureA, b = contact.FixtureB;
        _contacts.Remove((a, b));
        if (!contact.Touching)
            return;
        contact.Touching = false;
        a.Body.Separation?.Invoke(a, b);
        b.Body.Separation?.Invoke(b, a);
    }

    private static bool ShouldCollide(Fixture a, Fixture b)
    {
        Body ba = a.Body, bb = b.Body;
        return ba != bb && (ba.BodyType == BodyType.Dynamic || bb.BodyType == BodyType.Dynamic
            || (a.IsSensor || b.IsSensor) && (ba.BodyType != BodyType.Static || bb.BodyType != BodyType.Static));
    }

    private static bool Raise(OnCollisionEventHandler handler, Fixture a, Fixture b, Contact contact)
    {
        bool result = true;
        if (handler != null)
            foreach (OnCollisionEventHandler h in handler.GetInvocationList())
                result &= h(a, b, contact);
        return result;
    }

    private void Collide()
    {
        List<Fixture> fixtures = new List<Fixture>();
        foreach (Body body in BodyList)
            if (body.Enabled)
                fixtures.AddRange(body.FixtureList);
        Dictionary<(Fixture, Fixture), Contact> old = _contacts;
        _contacts = new Dictionary<(Fixture, Fixture), Contact>();
        List<Contact> begun = new List<Contact>();
        for (int i = 0; i < fixtures.Count; i++)
            for (int j = i + 1; j < fixtures.Count; j++)
            {
                Fixture a = fixtures[i], b = fixtures[j];
                if (!ShouldCollide(a, b) || a.Min.X > b.Max.X || b.Min.X > a.Max.X || a.Min.Y > b.Max.Y || b.Min.Y > a.Max.Y)
                    continue;
                List<ContactPoint> points = Contact.Collide(a, b);
                if (points.Count == 0)
                    continue;
                if (old.Remove((a, b), out Contact contact))
                    contact.Update(points);
                else
                    begun.Add(contact = new Contact(a, b, points));
                _contacts.Add((a, b), contact);
            }
        foreach (Contact contact in old.Values)
            DestroyContact(contact);
        // Handlers may dispose or disable bodies, which destroys their contacts.
        foreach (Contact contact in begun)
        {
            Fixture a = contact.FixtureA, b = contact.FixtureB;
            if (!_contacts.ContainsKey((a, b)))
                continue;
            contact.Touching = true;
            contact.Enabled = Raise(a.Collision, a, b, contact) & Raise(b.Collision, b, a, contact)
                & Raise(a.Body.Collision, a, b, contact) & Raise(b.Body.Collision, b, a, contact);
        }
    }
}
