/*
 * Kinds of projectile reported by IProjectile.Type.
 */
namespace NinjaCrash.Game.GameEntities.Projectiles
{
    internal enum ProjectileType
    {
        Kunai,
        Kama,
        Whirlriken,
        Bomb,
        Fireball
    }
}
