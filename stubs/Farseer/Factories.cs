// Stand-in for the Farseer Physics library (FarseerPhysics.Factories), written from this game's callers.
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Factories
{
    public static class BodyFactory
    {
        public static Body CreateBody(World world, Vector2 position, object userData = null)
        {
            Body body = new Body(world);
            body.Position = position;
            body.UserData = userData;
            return body;
        }
    }

    public static class FixtureFactory
    {
        public static Fixture AttachCircle(float radius, float density, Body body, Vector2 offset, object userData = null)
        {
            CircleShape shape = new CircleShape(radius, density);
            shape.Position = offset;
            return new Fixture(body, shape, userData);
        }

        public static Fixture AttachRectangle(float width, float height, float density, Vector2 offset, Body body, object userData = null)
        {
            return AttachPolygon(PolygonTools.CreateRectangle(width / 2f, height / 2f, offset), density, body, userData);
        }

        public static Fixture AttachPolygon(Vertices vertices, float density, Body body, object userData = null)
        {
            return new Fixture(body, new PolygonShape(vertices, density), userData);
        }

        public static Fixture AttachEllipse(float xRadius, float yRadius, int edges, float density, Body body, object userData = null)
        {
            return AttachPolygon(PolygonTools.CreateEllipse(xRadius, yRadius, edges), density, body, userData);
        }

        public static Fixture AttachEdge(Vector2 start, Vector2 end, Body body, object userData = null)
        {
            return new Fixture(body, new EdgeShape(start, end), userData);
        }

        public static Fixture AttachChainShape(Vertices vertices, Body body, object userData = null)
        {
            return new Fixture(body, new ChainShape(vertices, false), userData);
        }

        public static Fixture AttachLoopShape(Vertices vertices, Body body, object userData = null)
        {
            return new Fixture(body, new ChainShape(vertices, true), userData);
        }
    }
}
