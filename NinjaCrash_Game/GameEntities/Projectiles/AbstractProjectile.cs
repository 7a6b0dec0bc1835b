/*
 * Shared base for thrown weapons. Every projectile records its owner and a snapshot of the owner's
 * state at launch, and the positional constructor also fixes its spawn point and heading. Create
 * builds a body that points and moves along the heading and hooks the subclass's collision
 * handler. The helpers decide what counts as solid, who may be hurt and how a ninja picks the
 * projectile back up; each draw update removes a projectile that left the world and syncs its
 * renderable.
 */
using System;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using NinjaCrash.Game.GameEntities.Hazards;
using NinjaCrash.Templates.Physics;
using NinjaCrash.Templates.Video;
using NinjaCrash.Video;

namespace NinjaCrash.Game.GameEntities.Projectiles
{
    internal abstract class AbstractProjectile
    {
        protected readonly GameContext _context;
        protected readonly Ninja _owner;
        protected readonly NinjaStateSnapshot _ownerState;
        /// <summary>
        /// Set only by the positional constructor; otherwise both are zero.
        /// </summary>
        protected readonly Vector2 _position, _heading;
        protected Body _body;
        protected Renderable _renderable;

        protected AbstractProjectile(GameContext context, Ninja owner)
        {
            _context = context;
            _owner = owner;
            _ownerState = owner.CreateStateSnapshot();
        }

        protected AbstractProjectile(GameContext context, Ninja owner, Vector2 position, Vector2 heading)
            : this(context, owner)
        {
            _position = position;
            _heading = heading;
        }

        /// <summary>
        /// Gets or sets the kill count of this projectile.
        /// </summary>
        public int KillCount { get; set; }

        /// <summary>
        /// Gets a snapshot of the state of the ninja that fired 
        /// this projectile.
        /// </summary>
        public NinjaStateSnapshot OwnerState
        {
            get { return _ownerState; }
        }

        protected T Load<T>(string assetName) => _context.Content.Load<T>("gameparameters#" + assetName);

        /// <summary>
        /// Fixture user data takes precedence over the body's.
        /// </summary>
        protected static object GetUserData(Fixture fixture) => fixture.UserData ?? fixture.Body.UserData;

        /// <summary>
        /// One meter of slack past the left, right and north edges; the south border is used as is.
        /// </summary>
        protected static bool IsOutsideWorld(Vector2 position) => position.X < -1 || position.X > GameEntityManager.WorldWidth + 1
            || position.Y > GameEntityManager.SouthBorder || position.Y < GameConstants.WorldBoundaries.North - 1;

        protected void Create(BodyTemplate body, IRenderableTemplate renderable, float speed, OnCollisionEventHandler onCollision)
        {
            _body = body.CreateBody(_context.World, _position, this);
            // Turns the body to face the heading; velocity is heading × speed, so heading length
            // scales the speed.
            _body.Rotation = (float)Math.Atan2(_heading.Y, _heading.X);
            _body.LinearVelocity = _heading * speed;
            _body.OnCollision += onCollision;
            _renderable = _context.Scene.Add(renderable, SceneDepth.Effects);
        }

        public void PreWorldStepUpdate(float elapsedSeconds) { }

        public void PostWorldStepUpdate(float elapsedSeconds) { }

        public void PreSceneDrawUpdate(float elapsedSeconds)
        {
            // A removed projectile still updates its renderable this frame.
            if (IsOutsideWorld(_body.Position))
                _context.GameEntities.Remove((IGameEntity)this);
            _renderable.Position = _body.Position * GameConstants.PixelsPerMeter;
            _renderable.Rotation = _body.Rotation;
        }

        /// <summary>
        /// Touching the ocean removes the projectile; sensors, ocean, other projectiles and hazards
        /// are not solid.
        /// </summary>
        protected bool HitsSolid(Fixture fixture)
        {
            object other = GetUserData(fixture);
            if (other is Ocean)
                _context.GameEntities.Remove((IGameEntity)this);
            return !(fixture.IsSensor || other is Ocean || other is IProjectile || other is IHazard);
        }

        /// <summary>
        /// A null ninja, meaning a non-ninja target, can always be hurt; the owner only when
        /// lethalToOwner is true; anyone else only as the owner's enemy.
        /// </summary>
        protected bool CanHurt(Ninja ninja, bool lethalToOwner) => ninja == null || (ninja == _owner ? lethalToOwner : _owner.IsEnemy(ninja));

        /// <summary>
        /// Dead ninjas and those barred from powerups cannot pick it up; otherwise the projectile
        /// is marked collected, the powerup granted and the projectile removed.
        /// </summary>
        protected void TryPickUp(Ninja ninja, PowerupType powerup)
        {
            if (ninja.IsDead || !ninja.CanCollectPowerups)
                return;
            ((IProjectile)this).Collect();
            ninja.CollectPowerup(powerup);
            _context.GameEntities.Remove((IGameEntity)this);
        }
    }
}
