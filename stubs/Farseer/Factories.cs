// Stand-in for Farseer Physics' factories, written from this game's callers.
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Factories;

public static class BodyFactory
{
    public static Body CreateBody(World world, Vector2 position, object userData = null) => new Body(world) { Position = position, UserData = userData };
}

public static class FixtureFactory
{
    public static Fixture AttachCircle(float radius, float density, Body body, Vector2 offset, object userData = null)
        => new Fixture(body, offset, radius, Vector2.Zero, density, userData);

    public static Fixture AttachRectangle(float width, float height, float density, Vector2 offset, Body body, object userData = null)
        => new Fixture(body, offset, 0f, new Vector2(width, height) / 2f, density, userData);
}
