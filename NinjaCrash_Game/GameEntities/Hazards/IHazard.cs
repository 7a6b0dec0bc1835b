/*
 * Game entity tagged with a HazardType; Fireball ignores collisions with any IHazard.
 */
namespace NinjaCrash.Game.GameEntities.Hazards
{
    internal interface IHazard : IGameEntity
    {
        HazardType Type { get; }
    }
}
