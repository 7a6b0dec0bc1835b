using System.Collections.Generic;
using FarseerPhysics.Common;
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
            body.IsBullet = template.IsBullet;
            foreach (FixtureSetTemplate fixtureSet in template.FixtureSets) {
                fixtureSet.CreateFixtures(body, userData);
            }
            return body;
        }

        public static List<Fixture> CreateFixtures(this FixtureSetTemplate template, Body body, object userData) {
            List<Fixture> fixtures = new List<Fixture>();
            object fixtureUserData = template.UserData ?? userData;
            foreach (IShapeTemplate shape in template.Shapes) {
                Fixture fixture = CreateFixture(shape, template.Density, body, fixtureUserData);
                fixture.Friction = template.Friction;
                fixture.Restitution = template.Restitution;
                fixture.IsSensor = template.IsSensor;
                fixtures.Add(fixture);
            }
            return fixtures;
        }

        private static Fixture CreateFixture(IShapeTemplate shape, float density, Body body, object userData) {
            switch (shape.Type) {
                case ShapeType.Circle:
                    CircleTemplate circle = (CircleTemplate)shape;
                    return FixtureFactory.AttachCircle(circle.Radius, density, body, circle.Offset, userData);
                case ShapeType.Rectangle:
                    RectangleTemplate rectangle = (RectangleTemplate)shape;
                    return FixtureFactory.AttachRectangle(rectangle.Width, rectangle.Height, density, rectangle.Offset, body, userData);
                case ShapeType.Edge:
                    EdgeTemplate edge = (EdgeTemplate)shape;
                    return FixtureFactory.AttachEdge(edge.Start, edge.End, body, userData);
                case ShapeType.EdgeSequence:
                    return FixtureFactory.AttachChainShape(new Vertices(((EdgeSequenceTemplate)shape).Vertices), body, userData);
                case ShapeType.Polygon:
                    return FixtureFactory.AttachPolygon(new Vertices(((PolygonTemplate)shape).Vertices), density, body, userData);
                case ShapeType.Ellipse:
                    EllipseTemplate ellipse = (EllipseTemplate)shape;
                    Vertices vertices = PolygonTools.CreateEllipse(ellipse.RadiusX, ellipse.RadiusY, ellipse.EdgeCount);
                    vertices.Translate(ellipse.Offset);
                    return FixtureFactory.AttachPolygon(vertices, density, body, userData);
                default:
                    return FixtureFactory.AttachLoopShape(new Vertices(((LoopTemplate)shape).Vertices), body, userData);
            }
        }
    }
}
