/*
 * Marks a player as controlled locally or by the AI.
 */
namespace NinjaCrash.Game
{
    internal enum PlayerType { Local, AI }
}
