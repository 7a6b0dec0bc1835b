/*
 * States of a ninja. AIPlayer and LocalPlayer branch on them, and Match counts Walking and
 * BuildingLantern as grounded when tracking kills.
 */
namespace NinjaCrash.Game.GameEntities
{
    internal enum NinjaState
    {
        Walking,
        Flying,
        Attacking,
        KiteChuting,
        Dead,
        BuildingLantern
    }
}
