/*
 * Base for lanterns that hang on a tether above a ninja or drift free once detached. Initialize
 * loads the shared parameters, creates the physics body (jittered above the owner's anchor when
 * owned) and adds the lantern and tether renderables. PreWorldStepUpdate applies lift and holds
 * the tether length by cancelling outward velocity. PreSceneDrawUpdate copies the body into pixel
 * space and stretches the tether sprite between anchor and lantern. Subclasses decide in
 * TryDestroy whether an attack breaks them, and call Burst, which shows an effect, raises
 * LanternHit and removes the lantern from the entity manager.
 */
using System;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using NinjaCrash.Game.GameEntities.Effects;
using NinjaCrash.Game.GameEntities.Projectiles;
using NinjaCrash.Templates.Parameters;
using NinjaCrash.Templates.Video;
using NinjaCrash.Video;

namespace NinjaCrash.Game.GameEntities
{
    internal abstract partial class AbstractLantern : ILantern
    {
        public const string ParametersAssetName = "gameparameters#parameters\\lantern";
        protected readonly GameContext _context;
        private bool _initialized;

        static AbstractLantern()
        {
            _random = new Random();
        }

        /// <summary>
        /// True before Initialize and again after Dispose.
        /// </summary>
        public bool IsDisposed
        {
            get { return !_initialized; }
        }

        /// <summary>
        /// Moves the body directly; Ninja's wrapping setter uses it to shift attached lanterns by
        /// the same offset as the ninja.
        /// </summary>
        public Vector2 Position
        {
            set { _body.Position = value; }
        }

        /// <summary>
        /// Ninja subscribes when it attaches a lantern, and it detaches the lantern and blasts
        /// itself away when this fires.
        /// </summary>
        protected void OnLanternHit(
            Ninja attackedBy,
            IProjectile attackedWith)
        {
            if (LanternHit != null)
                LanternHit(this, attackedBy, attackedWith);
        }
        
        /// <summary>
        /// Returns true if this lantern has been destroyed 
        /// as a result of the attack or false otherwise.
        /// </summary>
        public abstract bool TryDestroy(
            Ninja attacker,
            IProjectile attackedWith);

        /// <summary>
        /// One generator shared by every lantern, used only for the horizontal spawn jitter.
        /// </summary>
        private static readonly Random _random;
        protected LanternParameters _parameters;
        private Body _body;
        /// <summary>
        /// _tether is the rope sprite drawn from the owner's anchor to the lantern.
        /// </summary>
        private Renderable _renderable, _tether;
        private Vector2 _spawnPosition;
        /// <summary>
        /// _noClip makes the body a sensor while the tether is overstretched; _burst makes Burst
        /// run at most once.
        /// </summary>
        private bool _noClip, _burst;

        /// <summary>
        /// Only stores the arguments; the body and renderables are created in Initialize, so most
        /// members need Initialize to have run first.
        /// </summary>
        protected AbstractLantern(GameContext context, Ninja owner, Vector2 position)
        {
            _context = context;
            Owner = owner;
            _spawnPosition = position;
        }

        public event Action<AbstractLantern, Ninja, IProjectile> LanternHit;

        public Ninja Owner { get; internal set; }
        public Vector2 BodyPosition => _body.Position;
        public bool Visible { get => _renderable.Visible; set => _renderable.Visible = value; }
        protected abstract IRenderableTemplate RenderableTemplate { get; }

        /// <summary>
        /// A null Owner moves PreWorldStepUpdate and PreSceneDrawUpdate onto their free-floating
        /// paths.
        /// </summary>
        public void Detach() => Owner = null;

        /// <summary>
        /// Recreates the renderable from whatever RenderableTemplate returns now, so a subclass
        /// whose template property changed shows the new look; the old renderable is disposed
        /// first.
        /// </summary>
        protected void ChangeRenderable()
        {
            _renderable.Dispose();
            _renderable = _context.Scene.Add(RenderableTemplate, SceneDepth.Lanterns);
        }

        protected void Burst(Ninja attackedBy, IProjectile attackedWith)
        {
            if (_burst)
                return;
            _burst = true;
            // The burst effect is a separate entity at the body's position in meters.
            _context.GameEntities.Add(new StationaryEffect(_context, _parameters.Burst.Sprite, SceneDepth.Effects, _body.Position));
            _context.Audio.Play(_parameters.Burst.Sound);
            OnLanternHit(attackedBy, attackedWith);
            // Raising the event before removal lets the owning ninja detach this lantern while it
            // still exists.
            _context.GameEntities.Remove(this);
        }

        public void Initialize(GameEntityManager gameEntityManager)
        {
            _parameters = _context.Content.Load<LanternParameters>(ParametersAssetName);
            // An owned lantern spawns one tether length above its owner's anchor, shifted sideways
            // by a random amount up to half a meter either way; the constructor's position is used
            // only for unowned lanterns.
            if (Owner != null)
                _spawnPosition = Owner.LanternAnchor + new Vector2(_random.NextFloat(-0.5f, 0.5f), -_parameters.Tether.Length);
            _body = _parameters.Body.CreateBody(_context.World, _spawnPosition, this);
            // Contacts are rejected while no-clipping and against anything whose fixture or body
            // user data is the owner, so an attached lantern never pushes its own ninja.
            _body.OnCollision += (_, fixtureB, _) => !_noClip && (Owner == null || (fixtureB.UserData ?? fixtureB.Body.UserData) != Owner);
            _renderable = _context.Scene.Add(RenderableTemplate, SceneDepth.Lanterns);
            _tether = _context.Scene.Add(_parameters.Tether.Renderable, SceneDepth.LanternTethers);
            _initialized = true;
        }

        public void PreWorldStepUpdate(float elapsedSeconds)
        {
            float maxLength = _parameters.Tether.Length;
            Vector2 position = _body.Position;
            // Lift is applied every step, attached or not.
            _body.ApplyForce(new Vector2(0, -_parameters.UnattachedFlotationForce));
            if (Owner == null)
            {
                // A free lantern that rises a full tether length past the north boundary is
                // removed; one that drifts past either side is wrapped back into the world width.
                if (position.Y < GameConstants.WorldBoundaries.North - maxLength)
                    _context.GameEntities.Remove(this);
                else if (position.X < 0 || position.X >= GameEntityManager.WorldWidth)
                    _body.Position = new Vector2(MathUtils.Wrap(position.X, 0, GameEntityManager.WorldWidth), position.Y);
                return;
            }
            // While attached, the lantern also pulls its owner upward.
            Owner.Body.ApplyForce(new Vector2(0, -_parameters.AttachedFlotationForce));
            Vector2 tether = position - Owner.LanternAnchor;
            float length = tether.Length();
            // Hysteresis: no-clip starts once the tether passes
            // MaxStretchFactorBeforeLanternNoClip times its rest length and lasts until the tether
            // is back within that rest length. Example: length 2, factor 1.5 gives start beyond 3
            // and end at 2 or below.
            bool noClip = length > maxLength * _parameters.Tether.MaxStretchFactorBeforeLanternNoClip || (_noClip && length > maxLength);
            if (noClip != _noClip)
                _body.IsSensor = _noClip = noClip;
            // The elapsedSeconds check keeps the division below from running on a zero step.
            if (length > maxLength && elapsedSeconds > 0)
            {
                tether /= length;
                // tether is now a unit vector from anchor to lantern; this is the lantern's speed
                // away from the owner.
                float outwardSpeed = Vector2.Dot(_body.LinearVelocity - Owner.Body.LinearVelocity, tether);
                // Cancels any outward relative speed and adds an inward speed that would close
                // half the excess in one step. Example: 0.2 m over length at 1/60 s gives 0.2 ×
                // 0.5 × 60 = 6 m/s inward.
                _body.LinearVelocity -= tether * (Math.Max(outwardSpeed, 0) + (length - maxLength) * 0.5f / elapsedSeconds);
            }
        }

        public void PostWorldStepUpdate(float elapsedSeconds) { }

        public void PreSceneDrawUpdate(float elapsedSeconds)
        {
            Vector2 position = _renderable.Position = _body.Position * GameConstants.PixelsPerMeter;
            // The tether shows only while owned and while the lantern itself is visible.
            _tether.Visible = Owner != null && _renderable.Visible;
            if (Owner == null)
                return;
            Vector2 anchor = Owner.LanternAnchor * GameConstants.PixelsPerMeter, tether = position - anchor;
            _tether.Position = (position + anchor) / 2;
            // Atan2(-x, y) is the rotation that turns the sprite's +Y axis onto the
            // anchor-to-lantern vector, so the sprite runs along the rope.
            _tether.Rotation = (float)Math.Atan2(-tether.X, tether.Y);
            // Vertical scale makes the sprite as tall as the anchor-to-lantern distance; the width
            // stays unscaled.
            _tether.Scale = new Vector2(1, tether.Length() / _tether.Size.Y);
        }

        public void Dispose(GameEntityManager gameEntityManager)
        {
            _body.Dispose();
            _renderable.Dispose();
            _tether.Dispose();
            _initialized = false;
        }
    }
}
