// Stand-in for the Farseer Physics library (narrow phase of FarseerPhysics.Collision), written from this game's callers.
// Every non-circle shape is handled as convex point lists: polygons as they are, edges and chain links as
// two-point "polygons" with both normals, so one SAT routine serves polygon, edge and chain pairs.
using System;
using System.Collections.Generic;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Collision
{
    internal sealed class Poly
    {
        public readonly Vector2[] V, N;
        public Vector2 Min, Max;

        public Poly(int count)
        {
            V = new Vector2[count];
            N = new Vector2[count];
        }

        public void Synchronize(Vector2[] local, Vector2 p, float cos, float sin)
        {
            Min = new Vector2(float.MaxValue);
            Max = new Vector2(float.MinValue);
            for (int i = 0; i < V.Length; i++)
            {
                V[i] = p + new Vector2(cos * local[i].X - sin * local[i].Y, sin * local[i].X + cos * local[i].Y);
                Min = Vector2.Min(Min, V[i]);
                Max = Vector2.Max(Max, V[i]);
            }
            for (int i = 0; i < V.Length; i++)
            {
                Vector2 e = V[(i + 1) % V.Length] - V[i];
                N[i] = e == Vector2.Zero ? Vector2.Zero : Vector2.Normalize(new Vector2(e.Y, -e.X));
            }
        }
    }

    internal struct ContactPoint
    {
        public Vector2 Point, Normal;
        public float Penetration, NormalImpulse, TangentImpulse;

        public ContactPoint(Vector2 point, Vector2 normal, float penetration)
        {
            Point = point;
            Normal = normal;
            Penetration = penetration;
            NormalImpulse = TangentImpulse = 0f;
        }
    }

    internal static class Collider
    {
        private const float Epsilon = 1e-5f;

        public static bool Overlap(Vector2 minA, Vector2 maxA, Vector2 minB, Vector2 maxB)
        {
            return minA.X <= maxB.X && minB.X <= maxA.X && minA.Y <= maxB.Y && minB.Y <= maxA.Y;
        }

        // Fills points with the contacts of a and b; every normal points from a to b.
        public static void Collide(Fixture a, Fixture b, List<ContactPoint> points)
        {
            points.Clear();
            bool circleA = a.Shape.ShapeType == ShapeType.Circle, circleB = b.Shape.ShapeType == ShapeType.Circle;
            if (circleA && circleB)
                CircleCircle(a.Center, a.Radius, b.Center, b.Radius, points);
            else if (circleA || circleB)
            {
                Fixture circle = circleA ? a : b, other = circleA ? b : a;
                Vector2 r = new Vector2(circle.Radius);
                foreach (Poly poly in other.Polys)
                    if (Overlap(poly.Min, poly.Max, circle.Center - r, circle.Center + r))
                        PolyCircle(poly, circle.Center, circle.Radius, circleA, points);
            }
            else if (!a.IsEdge || !b.IsEdge)
                foreach (Poly pa in a.Polys)
                    foreach (Poly pb in b.Polys)
                        if (Overlap(pa.Min, pa.Max, pb.Min, pb.Max))
                            PolyPoly(pa, pb, points);
        }

        public static bool TestPoint(Fixture f, Vector2 point)
        {
            if (f.Shape.ShapeType == ShapeType.Circle)
                return Vector2.DistanceSquared(point, f.Center) <= f.Radius * f.Radius;
            if (f.IsEdge)
                return false;
            Poly p = f.Polys[0];
            for (int i = 0; i < p.V.Length; i++)
                if (Vector2.Dot(p.N[i], point - p.V[i]) > 0f)
                    return false;
            return true;
        }

        // The first hit of the segment p1 + t (p2 - p1), t in [0, maxFraction], with the fixture (not from inside).
        public static bool RayCast(Fixture f, Vector2 p1, Vector2 p2, float maxFraction, out Vector2 normal, out float fraction)
        {
            Vector2 d = p2 - p1;
            normal = Vector2.Zero;
            fraction = maxFraction;
            if (f.Shape.ShapeType == ShapeType.Circle)
            {
                Vector2 s = p1 - f.Center;
                float b = s.LengthSquared() - f.Radius * f.Radius, c = Vector2.Dot(s, d), rr = d.LengthSquared();
                float sigma = c * c - rr * b;
                if (sigma < 0f || rr < Epsilon)
                    return false;
                float a = -(c + (float)Math.Sqrt(sigma));
                if (a < 0f || a > maxFraction * rr)
                    return false;
                fraction = a / rr;
                normal = Vector2.Normalize(s + fraction * d);
                return true;
            }
            bool hit = false;
            foreach (Poly p in f.Polys)
            {
                float t;
                Vector2 n;
                if ((p.V.Length == 2 ? RaySegment(p, p1, d, fraction, out n, out t) : RayPolygon(p, p1, d, fraction, out n, out t)))
                {
                    hit = true;
                    fraction = t;
                    normal = n;
                }
            }
            return hit;
        }

        private static bool RaySegment(Poly p, Vector2 p1, Vector2 d, float maxFraction, out Vector2 normal, out float t)
        {
            normal = p.N[0];
            t = 0f;
            float denominator = Vector2.Dot(normal, d);
            if (denominator == 0f)
                return false;
            t = Vector2.Dot(normal, p.V[0] - p1) / denominator;
            Vector2 e = p.V[1] - p.V[0];
            float s = Vector2.Dot(p1 + t * d - p.V[0], e) / e.LengthSquared();
            if (t < 0f || t > maxFraction || !(s >= 0f && s <= 1f))
                return false;
            if (denominator > 0f)
                normal = -normal;
            return true;
        }

        private static bool RayPolygon(Poly p, Vector2 p1, Vector2 d, float maxFraction, out Vector2 normal, out float t)
        {
            float lower = 0f, upper = maxFraction;
            int index = -1;
            normal = Vector2.Zero;
            t = 0f;
            for (int i = 0; i < p.V.Length; i++)
            {
                float numerator = Vector2.Dot(p.N[i], p.V[i] - p1), denominator = Vector2.Dot(p.N[i], d);
                if (denominator == 0f)
                {
                    if (numerator < 0f)
                        return false;
                }
                else if (denominator < 0f && numerator < lower * denominator)
                {
                    lower = numerator / denominator;
                    index = i;
                }
                else if (denominator > 0f && numerator < upper * denominator)
                    upper = numerator / denominator;
                if (upper < lower)
                    return false;
            }
            if (index < 0)
                return false;
            t = lower;
            normal = p.N[index];
            return true;
        }

        private static void CircleCircle(Vector2 cA, float rA, Vector2 cB, float rB, List<ContactPoint> points)
        {
            Vector2 d = cB - cA;
            float r = rA + rB;
            if (d.LengthSquared() > r * r)
                return;
            float dist = d.Length();
            Vector2 n = dist > Epsilon ? d / dist : Vector2.UnitY;
            points.Add(new ContactPoint(0.5f * (cA + n * rA + cB - n * rB), n, r - dist));
        }

        private static void PolyCircle(Poly p, Vector2 c, float r, bool flip, List<ContactPoint> points)
        {
            int count = p.V.Length, face = 0;
            float maxSep = float.MinValue;
            for (int i = 0; i < count; i++)
            {
                float s = Vector2.Dot(p.N[i], c - p.V[i]);
                if (s > r)
                    return;
                if (s > maxSep)
                {
                    maxSep = s;
                    face = i;
                }
            }
            Vector2 normal, point;
            float penetration;
            if (maxSep < Epsilon)
            {
                normal = p.N[face];
                penetration = r - maxSep;
                point = c - normal * maxSep;
            }
            else
            {
                float best = float.MaxValue;
                point = c;
                for (int i = 0; i < count; i++)
                {
                    Vector2 q = ClosestPoint(p.V[i], p.V[(i + 1) % count], c);
                    float d2 = Vector2.DistanceSquared(c, q);
                    if (d2 < best)
                    {
                        best = d2;
                        point = q;
                    }
                }
                if (best > r * r)
                    return;
                float dist = (float)Math.Sqrt(best);
                normal = dist > Epsilon ? (c - point) / dist : p.N[face];
                penetration = r - dist;
            }
            points.Add(new ContactPoint(point, flip ? -normal : normal, penetration));
        }

        private static Vector2 ClosestPoint(Vector2 a, Vector2 b, Vector2 c)
        {
            Vector2 ab = b - a;
            float len2 = ab.LengthSquared();
            if (len2 < Epsilon * Epsilon)
                return a;
            return a + ab * MathHelper.Clamp(Vector2.Dot(c - a, ab) / len2, 0f, 1f);
        }

        private static float MaxSeparation(Poly p1, Poly p2, out int edge)
        {
            float best = float.MinValue;
            edge = 0;
            for (int i = 0; i < p1.V.Length; i++)
            {
                if (p1.N[i] == Vector2.Zero)
                    continue;
                float s = float.MaxValue;
                foreach (Vector2 v in p2.V)
                    s = Math.Min(s, Vector2.Dot(p1.N[i], v - p1.V[i]));
                if (s > best)
                {
                    best = s;
                    edge = i;
                }
            }
            return best;
        }

        private static void PolyPoly(Poly a, Poly b, List<ContactPoint> points)
        {
            int edgeA, edgeB;
            float sepA = MaxSeparation(a, b, out edgeA);
            if (sepA > 0f)
                return;
            float sepB = MaxSeparation(b, a, out edgeB);
            if (sepB > 0f)
                return;
            bool flip = sepB > sepA + 0.0005f;
            Poly reference = flip ? b : a, incident = flip ? a : b;
            int edge = flip ? edgeB : edgeA;
            Vector2 n = reference.N[edge];
            int inc = 0;
            float minDot = float.MaxValue;
            for (int i = 0; i < incident.N.Length; i++)
            {
                float d = Vector2.Dot(n, incident.N[i]);
                if (d < minDot)
                {
                    minDot = d;
                    inc = i;
                }
            }
            Vector2 i1 = incident.V[inc], i2 = incident.V[(inc + 1) % incident.V.Length];
            Vector2 v1 = reference.V[edge], v2 = reference.V[(edge + 1) % reference.V.Length];
            Vector2 t = Vector2.Normalize(v2 - v1);
            if (!Clip(ref i1, ref i2, t, Vector2.Dot(t, v1)) || !Clip(ref i1, ref i2, -t, -Vector2.Dot(t, v2)))
                return;
            Vector2 normal = flip ? -n : n;
            float s1 = Vector2.Dot(n, i1 - v1), s2 = Vector2.Dot(n, i2 - v1);
            if (s1 <= 0f)
                points.Add(new ContactPoint(i1, normal, -s1));
            if (s2 <= 0f && Vector2.DistanceSquared(i1, i2) > Epsilon * Epsilon)
                points.Add(new ContactPoint(i2, normal, -s2));
        }

        // Keeps the part of segment p1-p2 where dot(direction, x) >= offset.
        private static bool Clip(ref Vector2 p1, ref Vector2 p2, Vector2 direction, float offset)
        {
            float d1 = Vector2.Dot(direction, p1) - offset, d2 = Vector2.Dot(direction, p2) - offset;
            if (d1 < 0f && d2 < 0f)
                return false;
            Vector2 x = p1 + (p2 - p1) * (d1 / (d1 - d2));
            if (d1 < 0f)
                p1 = x;
            else if (d2 < 0f)
                p2 = x;
            return true;
        }
    }
}
