/*
 * Lists hazard kinds: ocean, spikes, lava flames and explosions.
 */
namespace NinjaCrash.Game.GameEntities.Hazards
{
    internal enum HazardType
    {
        Ocean,
        Spikes,
        LavaFlames,
        Explosion,
    }
}
