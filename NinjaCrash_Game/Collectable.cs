/*
 * Tracks whether an item was collected: Collect sets the flag that IsCollected reports, and
 * nothing here clears it.
 */
namespace NinjaCrash.Game
{
    internal abstract class Collectable
    {
        protected bool _collected;
        public bool IsCollected { get { return _collected; } }
        public void Collect() { _collected = true; }
    }
}
