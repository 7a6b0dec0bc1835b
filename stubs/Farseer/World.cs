// Stand-in for Farseer Physics' World, written from this game's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics;

public delegate bool OnCollisionEventHandler(Fixture fixtureA, Fixture fixtureB, Contact contact);

public delegate void OnSeparationEventHandler(Fixture fixtureA, Fixture fixtureB);

public enum BodyType { Static, Kinematic, Dynamic }

public class World
{
    private Dictionary<(Fixture, Fixture), Contact> _contacts = new Dictionary<(Fixture, Fixture), Contact>();

    public World(Vector2 gravity) => Gravity = gravity;

    /// <summary>
    /// Read-only here, whereas Farseer's world gravity can be changed after construction.
    /// </summary>
    public Vector2 Gravity { get; }
    public List<Body> BodyList { get; } = new List<Body>();

    // The callback returns -1 to ignore that fixture, 0 to stop, a fraction to clip the ray there, 1 to go on.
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

    /// <summary>
    /// Unlike Farseer, this step has no sleeping and no continuous collision, so a fast body can
    /// pass through a thin fixture. It also tests every pair of fixtures instead of using a broad
    /// phase.
    /// </summary>
    public void Step(float dt)
    {
        if (dt <= 0f)
            return;
        Collide();
        foreach (Body body in BodyList)
            if (body.Enabled && body.BodyType == BodyType.Dynamic)
            {
                body.LinearVelocity += ((body.IgnoreGravity ? Vector2.Zero : Gravity) + body.InvMass * body.Force) * dt;
                body.LinearVelocity /= 1f + dt * body.LinearDamping;
                body.AngularVelocity /= 1f + dt * body.AngularDamping;
            }
        List<Contact> solved = _contacts.Values.Where(c => c.HasResponse).ToList();
        solved.ForEach(c => c.Prepare());
        for (int i = 0; i < 8; i++)
            solved.ForEach(c => c.Solve());
        foreach (Body body in BodyList)
        {
            if (body.Enabled && body.BodyType != BodyType.Static)
                body.Shift(body.LinearVelocity * dt, body.AngularVelocity * dt);
            body.Force = Vector2.Zero;
        }
        for (int i = 0; i < 3; i++)
            solved.ForEach(c => c.SolvePosition());
    }

    internal void DestroyContacts(Body body)
    {
        _contacts.Values.Where(c => c.FixtureA.Body == body || c.FixtureB.Body == body).ToList().ForEach(DestroyContact);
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
        => handler == null || handler.GetInvocationList().Aggregate(true, (r, h) => ((OnCollisionEventHandler)h)(a, b, contact) & r);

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
