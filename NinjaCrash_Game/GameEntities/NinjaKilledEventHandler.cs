/*
 * Signature for a ninja's death, with its prior state passed by reference.
 */
namespace NinjaCrash.Game.GameEntities
{
    internal delegate void NinjaKilledEventHandler(Ninja sender, ref NinjaStateSnapshot priorState, NinjaKilledEventArgs e);
}
