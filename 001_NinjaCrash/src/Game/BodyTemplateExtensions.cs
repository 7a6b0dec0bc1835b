using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using NinjaCrash.Templates.Physics;
using NinjaCrash.Templates.Physics.Shapes;

namespace NinjaCrash.Game {
    public static class BodyTemplateExtensions {
        public static Body CreateBody(this BodyTemplate template, World world, Vector2 position, object userData) {
            Body body = BodyFactory.CreateBody(world, position, userData);
            body.BodyType = BodyType.Dynamic;
            body.LinearDamping = template.LinearDamping;
            body.AngularDamping = template.AngularDamping;
            body.FixedRotation = template.FixedRotation;
            body.IgnoreGravity = template.IgnoreGravity;
            foreach (FixtureSetTemplate fixtureSet in template.FixtureSets) {
                fixtureSet.CreateFixtures(body, userData);
            }
            return body;
        }

        // Only circles and rectangles: the game uses no other shape.
        public static void CreateFixtures(this FixtureSetTemplate template, Body body, object userData) {
            userData = template.UserData ?? userData;
            foreach (IShapeTemplate shape in template.Shapes) {
                RectangleTemplate rectangle = shape as RectangleTemplate;
                Fixture fixture = shape is CircleTemplate circle
                    ? FixtureFactory.AttachCircle(circle.Radius, template.Density, body, circle.Offset, userData)
                    : FixtureFactory.AttachRectangle(rectangle.Width, rectangle.Height, template.Density, rectangle.Offset, body, userData);
                fixture.Friction = template.Friction;
                fixture.Restitution = template.Restitution;
                fixture.IsSensor = template.IsSensor;
            }
        }
    }
}
