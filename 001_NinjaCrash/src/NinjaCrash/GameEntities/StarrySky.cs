using System;
using Microsoft.Xna.Framework.Audio;
using NinjaCrash.Video;

namespace NinjaCrash.Game.GameEntities
{
    internal sealed partial class StarrySky : IGameEntity
    {
        private class Star
        {
            public float BlinkTime;
        }

        private readonly GameContext _context;
        private bool _initialized;

        static StarrySky()
        {
            _random = new Random();
        }

        void IGameEntity.Initialize(GameEntityManager gameEntityManager)
        {
            CreateStar();
            _initialized = true;
        }

        void IGameEntity.PostWorldStepUpdate(
            float elapsedSeconds)
        { }

        public bool IsDisposed
        {
            get { return !_initialized; }
        }
    }
}
