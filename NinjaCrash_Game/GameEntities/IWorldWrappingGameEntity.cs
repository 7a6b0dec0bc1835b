/*
 * Entity whose position and velocity can be set from outside, and which is told when it passes the
 * south border, along with whether vertical wrapping is on.
 */
using Microsoft.Xna.Framework;

namespace NinjaCrash.Game.GameEntities
{
    internal interface IWorldWrappingGameEntity : IGameEntity
    {
        void NotifySouthOfBorder(bool verticalWrapEnabled);
        Vector2 Position { get; set; }
        Vector2 Velocity { set; }
    }
}
