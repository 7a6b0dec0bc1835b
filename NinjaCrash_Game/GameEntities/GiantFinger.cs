/*
 * A hazard that pushes at ninjas who linger in a horizontal band. A sensor body spanning the full
 * world width tracks which ninjas are inside it, and a kinematic finger body cycles through
 * waiting, pushing and retracting in PreWorldStepUpdate. Once the band has held at least one ninja
 * for the configured delay, the finger jumps under the first ninja's predicted position, moves
 * toward smaller Y by the template's push distance, then returns to its start altitude and waits
 * again.
 */
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using NinjaCrash.Video;
using NinjaCrash.Templates.Video;
using NinjaCrash.Templates.Parameters;
using System.Collections.Generic;
using FarseerPhysics.Factories;
using NinjaCrash.Templates.GameEntities;

namespace NinjaCrash.Game.GameEntities
{
    internal sealed partial class GiantFinger : IGameEntity
    {
        public const string ParametersAssetName = "gameparameters#parameters\\giantfinger";
        private readonly GameContext _context;
        /// <summary>
        /// Starts as Waiting, the enum's first value.
        /// </summary>
        private FingerState _state;
        private bool _initialized;

        void IGameEntity.Dispose(GameEntityManager gameEntityManager)
        {
            _watchRegionBody.Dispose();
            _fingerBody.Dispose();
            _fingerRenderable.Dispose();
            _initialized = false;
        }

        public bool IsDisposed
        {
            get { return !_initialized; }
        }

        void IGameEntity.PostWorldStepUpdate(
            float elapsedSeconds)
        { }

        private enum FingerState
        {
            Waiting,
            Pushing,
            Retracting,
        }

        private readonly GiantFingerTemplate _template;
        /// <summary>
        /// Ninjas now inside the watch region, without duplicates, in arrival order; the first one
        /// is targeted.
        /// </summary>
        private readonly List<Ninja> _watchedNinjas = new();
        private GiantFingerParameters _parameters;
        private Body _watchRegionBody;
        private Body _fingerBody;
        private Renderable _fingerRenderable;
        /// <summary>
        /// Seconds the band has held at least one ninja without a break.
        /// </summary>
        private float _watchTime;

        public GiantFinger(GameContext context, GiantFingerTemplate template)
        {
            _context = context;
            _template = template;
        }

        void IGameEntity.Initialize(GameEntityManager gameEntityManager)
        {
            _parameters = _context.Content.Load<GiantFingerParameters>(ParametersAssetName);
            var watch = _parameters.WatchRegion;
            float middle = GameEntityManager.WorldWidth / 2;
            _watchRegionBody = BodyFactory.CreateBody(_context.World, new Vector2(middle, watch.Altitude + watch.Height / 2), this);
            // Width middle × 2 spans the whole world; the body sits at the band's mid-height, so
            // the box covers Altitude to Altitude + Height.
            FixtureFactory.AttachRectangle(middle * 2, watch.Height, 0f, Vector2.Zero, _watchRegionBody, this);
            _watchRegionBody.IsSensor = true;
            _watchRegionBody.OnCollision += (fixtureA, fixtureB, contact) =>
            {
                // Only ninjas are tracked; returning true keeps the contact, which a sensor never
                // resolves physically.
                if (fixtureB.Body.UserData is Ninja ninja && !_watchedNinjas.Contains(ninja))
                    _watchedNinjas.Add(ninja);
                return true;
            };
            // Non-ninja separations pass null, which matches nothing in the list.
            _watchRegionBody.OnSeparation += (fixtureA, fixtureB) => _watchedNinjas.Remove(fixtureB.Body.UserData as Ninja);
            _fingerBody = _parameters.Finger.Body.CreateBody(_context.World, new Vector2(middle, _parameters.Finger.StartAltitude), this);
            _fingerBody.BodyType = BodyType.Kinematic;
            _fingerRenderable = _context.Scene.Add(_parameters.Finger.Renderable, SceneDepth.Foreground);
            _initialized = true;
            ((IGameEntity)this).PreSceneDrawUpdate(0f);
        }

        void IGameEntity.PreWorldStepUpdate(
            float elapsedSeconds)
        {
            var finger = _parameters.Finger;
            switch (_state)
            {
                case FingerState.Waiting:
                    // Dead or disposed ninjas are dropped before counting.
                    _watchedNinjas.RemoveAll(n => n.IsDead || n.IsDisposed);
                    // Any tracked ninja keeps the timer running, and an empty band resets it.
                    _watchTime = _watchedNinjas.Count > 0 ? _watchTime + elapsedSeconds : 0f;
                    if (_watchTime >= _parameters.WatchRegion.DelayToPush)
                    {
                        var target = _watchedNinjas[0];
                        // Leads the target by velocity × LookAheadTime. Example: x 5, velocity x
                        // 2, look-ahead 0.5 gives x 6.
                        _fingerBody.Position = new Vector2(target.Position.X + target.Velocity.X * finger.LookAheadTime, finger.StartAltitude);
                        _fingerBody.LinearVelocity = new Vector2(0f, -finger.PushSpeed);
                        _watchTime = 0f;
                        _state = FingerState.Pushing;
                    }
                    break;
                case FingerState.Pushing:
                    // The finger has travelled PushDistance toward smaller Y from where it
                    // started.
                    if (_fingerBody.Position.Y <= finger.StartAltitude - _template.PushDistance)
                    {
                        _fingerBody.LinearVelocity = new Vector2(0f, finger.RetractSpeed);
                        _state = FingerState.Retracting;
                    }
                    break;
                case FingerState.Retracting:
                    if (_fingerBody.Position.Y >= finger.StartAltitude)
                    {
                        _fingerBody.LinearVelocity = Vector2.Zero;
                        // Snaps back to the exact start altitude so overshoot from the last step
                        // does not build up.
                        _fingerBody.Position = new Vector2(_fingerBody.Position.X, finger.StartAltitude);
                        _state = FingerState.Waiting;
                    }
                    break;
            }
        }

        void IGameEntity.PreSceneDrawUpdate(
            float elapsedSeconds)
        {
            _fingerRenderable.Position = _fingerBody.Position * GameConstants.PixelsPerMeter;
        }
    }
}
