using NinjaCrash.Game.GameEntities.Projectiles;

namespace NinjaCrash.Game.GameEntities
{
    /// <summary>
    /// Lantern entity whose destruction goes through TryDestroy, which can refuse an attack, so
    /// callers must check its result.
    /// </summary>
    internal interface ILantern : IGameEntity
    {
        /// <summary>
        /// Handle attempts to destroy a lantern.
        /// </summary>
        /// <param name="attacker">The ninja attempting to destroy the lantern.</param>
        /// <param name="attackedWith">The projectile being used to attack the lantern.</param>
        /// <returns>Whether or not the lantern is destroyed by the attack.</returns>
        bool TryDestroy(Ninja attacker, IProjectile attackedWith);

        /// <summary>
        /// Handle the detaching of the lantern.
        /// </summary>
        void Detach();

        /// <summary>
        /// Whether the lantern is visible or not.
        /// </summary>
        bool Visible { get; set; }
    }
}
