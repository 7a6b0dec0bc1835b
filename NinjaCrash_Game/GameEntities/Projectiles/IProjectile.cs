/*
 * Common view of thrown weapons: type, owning ninja, pick-up state, a kill counter and a snapshot
 * of the owner's state. Match uses KillCount and OwnerState when scoring kills.
 */
namespace NinjaCrash.Game.GameEntities.Projectiles
{
    internal interface IProjectile : IGameEntity
    {
        ProjectileType Type { get; }
        Ninja Owner { get; }
        void Collect();
        bool IsCollected { get; }
        int KillCount { get; set; }
        NinjaStateSnapshot OwnerState { get; }
    }
}
