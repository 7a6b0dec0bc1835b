using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using NinjaCrash.Video;
using NinjaCrash.Templates.Video;
using NinjaCrash.Templates.Parameters;

namespace NinjaCrash.Game.GameEntities
{
    internal sealed partial class HolyCheese : IWorldWrappingGameEntity
    {
        private const string ParametersAssetName = "parameters/holycheese";
        private readonly GameContext _context;
        private Ninja _target;
        private bool _initialized;

        public Ninja Target
        {
            get { return _target; }
            set
            {
                if (_target != null)
                    _target.Killed -= target_Killed;

                _target = value;

                if (_target != null)
                    _target.Killed += target_Killed;
            }
        }

        private void target_Killed(
            Ninja sender,
            ref NinjaStateSnapshot priorState,
            NinjaKilledEventArgs e)
        {
            Target = null;
        }

        void IGameEntity.PostWorldStepUpdate(
            float elapsedSeconds)
        { }
        
        void IGameEntity.Dispose(GameEntityManager gameEntityManager)
        {
            _renderable.Dispose();
            _initialized = false;
        }

        public bool IsDisposed
        {
            get { return !_initialized; }
        }

        public Vector2 Position
        {
            get { return _position; }
            set { _position = value; }
        }

        Vector2 IWorldWrappingGameEntity.Velocity
        {
            set { }
        }

        void IWorldWrappingGameEntity.NotifySouthOfBorder(
            bool verticalWrapEnabled)
        { }
    }
}
