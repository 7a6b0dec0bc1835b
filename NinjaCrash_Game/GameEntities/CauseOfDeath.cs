/*
 * Lists the causes a ninja's death can be put down to.
 */
namespace NinjaCrash.Game.GameEntities
{
    internal enum CauseOfDeath
    {
        Crash,
        Attack,
        Projectile,
        Hazard,
        TenguSpirit,
        Arrow,
        Unconditional
    }
}
