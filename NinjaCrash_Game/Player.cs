/*
 * Base for whatever controls a ninja in a game context; subclasses supply the updates before and
 * after the world step. Dispose calls an empty virtual Dispose(bool) that subclasses can override.
 */
using System;
using NinjaCrash.Game.GameEntities;

namespace NinjaCrash.Game
{
    internal abstract class Player : IDisposable
    {
        protected readonly GameContext _context;
        protected Ninja _ninja;

        protected Player(GameContext context)
        {
            _context = context;
        }

        public virtual Ninja Ninja
        {
            get { return _ninja; }
            set { _ninja = value; }
        }

        public abstract void PreWorldStepUpdate(
            float elapsedSeconds);

        public abstract void PostWorldStepUpdate(
            float elapsedSeconds);

        protected virtual void Dispose(bool disposing)
        { }

        public void Dispose()
        {
            Dispose(true);
        }
    }
}
