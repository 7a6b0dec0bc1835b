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
    }
}
