/*
 * Turns body and fixture-set templates into Farseer physics objects. CreateBody makes a body with
 * the template's damping, rotation and gravity settings, then has each fixture set attach its
 * shapes, passing down the body's user data. CreateFixtures notes how many fixtures the body
 * already has, attaches one or more fixtures per shape, and then sets friction, restitution and
 * the sensor flag only on the fixtures it just added.
 */
using System;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using NinjaCrash.Templates.Physics;
using NinjaCrash.Templates.Physics.Shapes;

namespace NinjaCrash.Game {
    public static class BodyTemplateExtensions {
        public static Body CreateBody(this BodyTemplate template, World world, Vector2 position, object userData) {
            Body body = BodyFactory.CreateBody(world, position, userData);
            // Bodies made here are dynamic whatever the template says.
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

        // Every shape type; edge sequences and loops become one edge fixture per consecutive pair of vertices.
        public static void CreateFixtures(this FixtureSetTemplate template, Body body, object userData) {
            // A fixture set's own user data, when set, replaces the body's for this set's fixtures
            // only.
            userData = template.UserData ?? userData;
            // Fixtures attached by earlier sets sit below this index, so the loop at the end
            // leaves their friction, restitution and sensor flag alone.
            int first = body.FixtureList.Count;
            foreach (IShapeTemplate shape in template.Shapes) {
                if (shape is CircleTemplate circle) {
                    FixtureFactory.AttachCircle(circle.Radius, template.Density, body, circle.Offset, userData);
                } else if (shape is RectangleTemplate rectangle) {
                    FixtureFactory.AttachRectangle(rectangle.Width, rectangle.Height, template.Density, rectangle.Offset, body, userData);
                } else if (shape is PolygonTemplate polygon) {
                    FixtureFactory.AttachPolygon(polygon.Vertices.ToArray(), template.Density, body, userData);
                } else if (shape is EllipseTemplate ellipse) {
                    // Approximates the ellipse with EdgeCount points evenly spaced in angle; e.g.
                    // EdgeCount 4 gives Offset plus (RadiusX,0), (0,RadiusY), (-RadiusX,0) and
                    // (0,-RadiusY).
                    Vector2[] v = new Vector2[ellipse.EdgeCount];
                    for (int i = 0; i < v.Length; i++) {
                        float angle = i * MathHelper.TwoPi / v.Length;
                        v[i] = ellipse.Offset + new Vector2(ellipse.RadiusX * MathF.Cos(angle), ellipse.RadiusY * MathF.Sin(angle));
                    }
                    FixtureFactory.AttachPolygon(v, template.Density, body, userData);
                } else {
                    // Any shape not matched above is taken as an edge, edge sequence or loop; any
                    // other type makes the cast throw.
                    Vector2[] v = shape is EdgeTemplate edge ? new[] { edge.Start, edge.End } : (shape as EdgeSequenceTemplate)?.Vertices ?? ((LoopTemplate)shape).Vertices;
                    // Loops run one step further so the modulo closes them; e.g. 3 vertices give
                    // edges 0-1 and 1-2 for a sequence, and also 2-0 for a loop.
                    for (int i = 0; i < v.Length - (shape is LoopTemplate ? 0 : 1); i++) {
                        FixtureFactory.AttachEdge(v[i], v[(i + 1) % v.Length], body, userData);
                    }
                }
            }
            for (int i = first; i < body.FixtureList.Count; i++) {
                Fixture fixture = body.FixtureList[i];
                fixture.Friction = template.Friction;
                fixture.Restitution = template.Restitution;
                fixture.IsSensor = template.IsSensor;
            }
        }
    }
}
