/*
 * Lists the two horizontal directions an entity can face.
 */
namespace NinjaCrash.Game.GameEntities
{
    internal enum FacingDirection
    {
        Left,
        Right
    }
}
