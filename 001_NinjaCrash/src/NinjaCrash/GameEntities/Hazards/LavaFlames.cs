using System;
using Microsoft.Xna.Framework;
using NinjaCrash.Templates.Video;
using NinjaCrash.Video;

namespace NinjaCrash.Game.GameEntities.Hazards
{
    internal sealed partial class LavaFlames : IHazard
    {
        private readonly GameContext _context;
        private readonly ParticleSystem _embers;
        private bool _flipHorizontally;
        private bool _initialized;

        static LavaFlames()
        {
            _random = new Random();
        }

        void IGameEntity.PreWorldStepUpdate(
            float elapsedSeconds)
        {
            if (_flameSprite.IsAnimationFinished())
            {
                _flameBody.Enabled = false;
                ((Renderable)_flameSprite).Visible = false;
            }
        }

        void IGameEntity.PostWorldStepUpdate(
            float elapsedSeconds)
        { }

        void IGameEntity.PreSceneDrawUpdate(
            float elapsedSeconds)
        { }

        public bool IsDisposed
        {
            get { return !_initialized; }
        }

        HazardType IHazard.Type
        {
            get { return HazardType.LavaFlames; }
        }
    }
}
