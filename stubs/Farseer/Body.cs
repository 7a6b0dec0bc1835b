// Stand-in for the Farseer Physics library (FarseerPhysics.Dynamics.Body), written from this game's callers.
using System;
using System.Collections.Generic;
using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics
{
    public class Body : IDisposable
    {
        internal Vector2 V;
        internal float W, InvMass, InvI;
        private BodyType _bodyType = BodyType.Static;
        private Vector2 _position, _localCenter, _force;
        private float _rotation, _torque, _mass;
        private bool _enabled = true, _awake = true, _fixedRotation;

        public Body(World world)
        {
            World = world;
            FixtureList = new List<Fixture>();
            world.BodyList.Add(this);
        }

        public event OnCollisionEventHandler OnCollision;
        public event OnSeparationEventHandler OnSeparation;

        public World World { get; private set; }

        public List<Fixture> FixtureList { get; private set; }

        public object UserData { get; set; }

        public float LinearDamping { get; set; }

        public float AngularDamping { get; set; }

        public bool IgnoreGravity { get; set; }

        // Stored only: no continuous collision here.
        public bool IsBullet { get; set; }

        public bool IsDisposed { get; private set; }

        public BodyType BodyType
        {
            get { return _bodyType; }
            set
            {
                _bodyType = value;
                if (value == BodyType.Static)
                {
                    V = Vector2.Zero;
                    W = 0f;
                }
                ResetMassData();
            }
        }

        public Vector2 Position
        {
            get { return _position; }
            set { SetTransform(value, _rotation); }
        }

        public float Rotation
        {
            get { return _rotation; }
            set { SetTransform(_position, value); }
        }

        public Vector2 LinearVelocity
        {
            get { return V; }
            set
            {
                if (_bodyType == BodyType.Static)
                    return;
                V = value;
                if (value != Vector2.Zero)
                    _awake = true;
            }
        }

        public float AngularVelocity
        {
            get { return W; }
            set
            {
                if (_bodyType == BodyType.Static)
                    return;
                W = value;
                if (value != 0f)
                    _awake = true;
            }
        }

        public bool FixedRotation
        {
            get { return _fixedRotation; }
            set
            {
                _fixedRotation = value;
                if (value)
                    W = 0f;
                ResetMassData();
            }
        }

        public bool IsSensor
        {
            set
            {
                foreach (Fixture fixture in FixtureList)
                    fixture.IsSensor = value;
            }
        }

        // A disabled body neither moves nor collides; disabling it ends its contacts.
        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                    return;
                _enabled = value;
                if (value)
                    Synchronize();
                else
                    World.DestroyContacts(this);
            }
        }

        // A body that is not awake is not simulated until something wakes it (a force, an impulse, a velocity,
        // or a contact with a moving body).
        public bool Awake
        {
            get { return _awake; }
            set
            {
                _awake = value;
                if (!value)
                {
                    V = Vector2.Zero;
                    W = 0f;
                    _force = Vector2.Zero;
                    _torque = 0f;
                }
            }
        }

        public float Mass
        {
            get { return _mass; }
        }

        public Vector2 WorldCenter
        {
            get { return GetWorldPoint(_localCenter); }
        }

        public void ApplyForce(Vector2 force)
        {
            ApplyForce(force, WorldCenter);
        }

        public void ApplyForce(Vector2 force, Vector2 point)
        {
            if (_bodyType != BodyType.Dynamic)
                return;
            _awake = true;
            _force += force;
            _torque += Cross(point - WorldCenter, force);
        }

        public void ApplyTorque(float torque)
        {
            if (_bodyType != BodyType.Dynamic)
                return;
            _awake = true;
            _torque += torque;
        }

        public void ApplyLinearImpulse(Vector2 impulse)
        {
            if (_bodyType != BodyType.Dynamic)
                return;
            _awake = true;
            V += InvMass * impulse;
        }

        public void SetTransform(Vector2 position, float rotation)
        {
            _position = position;
            _rotation = rotation;
            Synchronize();
        }

        public Vector2 GetWorldPoint(Vector2 localPoint)
        {
            return _position + Rotate(localPoint, _rotation);
        }

        public Vector2 GetLocalPoint(Vector2 worldPoint)
        {
            return Rotate(worldPoint - _position, -_rotation);
        }

        public void Dispose()
        {
            World.RemoveBody(this);
        }

        internal void MarkDisposed()
        {
            IsDisposed = true;
        }

        internal bool IsSimulated
        {
            get { return _enabled && _awake && _bodyType == BodyType.Dynamic; }
        }

        internal bool RaiseCollision(Fixture fixture, Fixture other, Contact contact)
        {
            bool result = true;
            if (OnCollision != null)
                foreach (OnCollisionEventHandler handler in OnCollision.GetInvocationList())
                    result &= handler(fixture, other, contact);
            return result;
        }

        internal void RaiseSeparation(Fixture fixture, Fixture other)
        {
            if (OnSeparation != null)
                OnSeparation(fixture, other);
        }

        internal void ResetMassData()
        {
            _mass = InvMass = InvI = 0f;
            _localCenter = Vector2.Zero;
            if (_bodyType != BodyType.Dynamic)
                return;
            float inertia = 0f;
            foreach (Fixture fixture in FixtureList)
            {
                float m, i;
                Vector2 c;
                fixture.Shape.ComputeMass(out m, out c, out i);
                _mass += m;
                _localCenter += m * c;
                inertia += i;
            }
            if (_mass > 0f)
                _localCenter /= _mass;
            else
                _mass = 1f;
            InvMass = 1f / _mass;
            inertia -= _mass * _localCenter.LengthSquared();
            if (inertia > 0f && !_fixedRotation)
                InvI = 1f / inertia;
        }

        internal void IntegrateVelocity(float dt, Vector2 gravity)
        {
            if (!IgnoreGravity)
                V += gravity * dt;
            V += InvMass * _force * dt;
            W += InvI * _torque * dt;
            V *= 1f / (1f + dt * LinearDamping);
            W *= 1f / (1f + dt * AngularDamping);
        }

        internal void IntegratePosition(float dt)
        {
            SetCenter(WorldCenter + V * dt, _rotation + W * dt);
        }

        internal void MoveCenter(Vector2 offset, float angle)
        {
            if (InvMass != 0f)
                SetCenter(WorldCenter + offset, _rotation + angle);
        }

        internal void ClearForces()
        {
            _force = Vector2.Zero;
            _torque = 0f;
        }

        private void SetCenter(Vector2 center, float rotation)
        {
            _rotation = rotation;
            _position = center - Rotate(_localCenter, rotation);
            Synchronize();
        }

        private void Synchronize()
        {
            foreach (Fixture fixture in FixtureList)
                fixture.Synchronize();
        }

        internal static float Cross(Vector2 a, Vector2 b)
        {
            return a.X * b.Y - a.Y * b.X;
        }

        internal static Vector2 Cross(float w, Vector2 r)
        {
            return new Vector2(-w * r.Y, w * r.X);
        }

        private static Vector2 Rotate(Vector2 v, float angle)
        {
            float cos = (float)Math.Cos(angle), sin = (float)Math.Sin(angle);
            return new Vector2(cos * v.X - sin * v.Y, sin * v.X + cos * v.Y);
        }
    }
}
