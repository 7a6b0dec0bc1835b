/*
 * Declares a generic event delegate with a strongly typed sender.
 */
namespace NinjaCrash
{
    using System;
    using Microsoft.Xna.Framework;

    public delegate void EventHandler<TSender, TEventArgs>(TSender sender, TEventArgs e)
        where TEventArgs : EventArgs;
}
