/*
 * Chooses which level list LevelSelect shows and how NCGame starts the chosen level.
 */
namespace NinjaCrash.Game.Components
{
    internal enum LevelSelectMode
    {
        Multiplayer,
        Campaign
    }
}
