// Stand-in for Farseer Physics' factories, written from this game's callers.
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Factories;

public static class BodyFactory
{
    public static Body CreateBody(World world, Vector2 position, object userData) => new Body(world) { Position = position, UserData = userData };
}

public static class FixtureFactory
{
    public static Fixture AttachCircle(float radius, float density, Body body, Vector2 offset, object userData)
        => new Fixture(body, offset, radius, null, density, userData);

    public static Fixture AttachRectangle(float width, float height, float density, Vector2 offset, Body body, object userData)
    {
        Vector2 x = new Vector2(width / 2f, 0f), y = new Vector2(0f, height / 2f);
        return AttachPolygon(new[] { offset - x - y, offset + x - y, offset + x + y, offset - x + y }, density, body, userData);
    }

    public static Fixture AttachPolygon(Vector2[] vertices, float density, Body body, object userData)
        => new Fixture(body, Vector2.Zero, 0f, vertices, density, userData);

    /// <summary>
    /// An edge here is a two-vertex polygon with zero density, whereas Farseer attaches an
    /// EdgeShape.
    /// </summary>
    public static Fixture AttachEdge(Vector2 start, Vector2 end, Body body, object userData)
        => AttachPolygon(new[] { start, end }, 0f, body, userData);
}
