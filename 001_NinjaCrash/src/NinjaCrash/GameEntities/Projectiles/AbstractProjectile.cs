using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using NinjaCrash.Game.GameEntities.Hazards;
using NinjaCrash.Video;

namespace NinjaCrash.Game.GameEntities.Projectiles
{
    internal abstract class AbstractProjectile
    {
        protected readonly GameContext _context;
        protected readonly Ninja _owner;
        protected readonly NinjaStateSnapshot _ownerState;

        protected AbstractProjectile(GameContext context, Ninja owner)
        {
            _context = context;
            _owner = owner;
            _ownerState = owner.CreateStateSnapshot();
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

        protected static object GetUserData(Fixture fixture)
        {
            return fixture.UserData ?? fixture.Body.UserData;
        }

        protected static bool IsOutsideWorld(Vector2 position)
        {
            return position.X < -1 || position.X > GameEntityManager.WorldWidth + 1
                || position.Y > GameEntityManager.SouthBorder || position.Y < GameConstants.WorldBoundaries.North - 1;
        }

        // Places the renderable; removes the projectile once it has left the world.
        protected void Follow(Body body, Renderable renderable)
        {
            if (IsOutsideWorld(body.Position))
                _context.GameEntities.Remove((IGameEntity)this);
            renderable.Position = body.Position * GameConstants.PixelsPerMeter;
            renderable.Rotation = body.Rotation;
        }

        // A hit on anything but a ninja or a lantern: sinks in the ocean; true if solid.
        protected bool HitsSolid(Fixture fixture)
        {
            object other = GetUserData(fixture);
            if (other is Ocean)
                _context.GameEntities.Remove((IGameEntity)this);
            return !(fixture.IsSensor || other is Ocean || other is IProjectile || other is IHazard);
        }

        protected bool CanHurt(Ninja ninja, bool lethalToOwner)
        {
            return ninja == null || (ninja == _owner ? lethalToOwner : _owner.IsEnemy(ninja));
        }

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
