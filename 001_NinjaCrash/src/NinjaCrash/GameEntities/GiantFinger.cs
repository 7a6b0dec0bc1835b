using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using NinjaCrash.Video;
using NinjaCrash.Templates.Video;
using NinjaCrash.Templates.Parameters;
using System.Collections.Generic;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Factories;
using NinjaCrash.Templates.GameEntities;

namespace NinjaCrash.Game.GameEntities
{
    internal sealed partial class GiantFinger : IGameEntity
    {
        public const string ParametersAssetName = "gameparameters#parameters\\giantfinger";
        private readonly GameContext _context;
        private FingerState _state;
        private bool _initialized;

        void IGameEntity.Dispose(GameEntityManager gameObjectManager)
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
        private readonly List<Ninja> _watchedNinjas = new List<Ninja>();
        private GiantFingerParameters _parameters;
        private Body _watchRegionBody;
        private Body _fingerBody;
        private Renderable _fingerRenderable;
        private float _watchTime;

        public GiantFinger(
            GameContext context,
            GiantFingerTemplate template)
        {
            _context = context;
            _template = template;
        }

        void IGameEntity.Initialize(GameEntityManager gameEntityManager)
        {
            _parameters = _context.Content.Load<GiantFingerParameters>(ParametersAssetName);
            float width = Scene.VirtualWidth / GameConstants.PixelsPerMeter;
            GiantFingerParameters.WatchRegionParameters watch = _parameters.WatchRegion;

            _watchRegionBody = BodyFactory.CreateBody(_context.World, new Vector2(width * 0.5f, watch.Altitude + watch.Height * 0.5f), this);
            _watchRegionBody.BodyType = BodyType.Static;
            FixtureFactory.AttachRectangle(width, watch.Height, 0f, Vector2.Zero, _watchRegionBody, this);
            _watchRegionBody.IsSensor = true;
            _watchRegionBody.OnCollision += watchRegion_OnCollision;
            _watchRegionBody.OnSeparation += watchRegion_OnSeparation;

            _fingerBody = _parameters.Finger.Body.CreateBody(_context.World, new Vector2(width * 0.5f, _parameters.Finger.StartAltitude), this);
            _fingerBody.BodyType = BodyType.Kinematic;
            _fingerRenderable = _context.Scene.Add(_parameters.Finger.Renderable, SceneDepth.Foreground);

            _state = FingerState.Waiting;
            _watchTime = 0f;
            _initialized = true;
            ((IGameEntity)this).PreSceneDrawUpdate(0f);
        }

        // A ninja that lingers in the watch region for the delay gets pushed by the finger, aimed where it will be.
        void IGameEntity.PreWorldStepUpdate(
            float elapsedSeconds)
        {
            GiantFingerParameters.FingerParameters finger = _parameters.Finger;
            switch (_state)
            {
                case FingerState.Waiting:
                    _watchedNinjas.RemoveAll(n => n.IsDead || n.IsDisposed);
                    _watchTime = _watchedNinjas.Count > 0 ? _watchTime + elapsedSeconds : 0f;
                    if (_watchTime >= _parameters.WatchRegion.DelayToPush)
                    {
                        Ninja target = _watchedNinjas[0];
                        float x = target.Position.X + target.Velocity.X * finger.LookAheadTime;
                        _fingerBody.Position = new Vector2(x, finger.StartAltitude);
                        _fingerBody.LinearVelocity = new Vector2(0f, -finger.PushSpeed);
                        _watchTime = 0f;
                        _state = FingerState.Pushing;
                    }
                    break;
                case FingerState.Pushing:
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

        private bool watchRegion_OnCollision(
            Fixture fixtureA,
            Fixture fixtureB,
            Contact contact)
        {
            Ninja ninja = fixtureB.Body.UserData as Ninja;
            if (ninja != null && !_watchedNinjas.Contains(ninja))
                _watchedNinjas.Add(ninja);
            return true;
        }

        private void watchRegion_OnSeparation(
            Fixture fixtureA,
            Fixture fixtureB)
        {
            Ninja ninja = fixtureB.Body.UserData as Ninja;
            if (ninja != null)
                _watchedNinjas.Remove(ninja);
        }
    }
}
