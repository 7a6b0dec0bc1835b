using System;
using Microsoft.Xna.Framework;
using NinjaCrash.Game.GameEntities;
using NinjaCrash.Game.GameEntities.Projectiles;
using NinjaCrash.Helpers;

namespace NinjaCrash.Game
{
    internal sealed partial class AIPlayer : Player
    {
        private void DrawLine(ref Vector2 fromPoint, ref Vector2 toPoint, Color color)
        {
        }

        public bool Enabled { get { return _enabled; } set { _enabled = value; } }

        private bool TryNinjaJump()
        {
            if (_timeSinceLastJump >= _minTimeBetweenJumps)
            {
                _ninja.Jump();
                _timeSinceLastJump = 0;
                return true;
            }
            return false;
        }

        public override Ninja Ninja { get { return base.Ninja; } }

        private void ninja_Disposing(Ninja ninja) { Ninja = null; }
        private void ninja_StateChanged(Ninja ninja, NinjaState oldState, NinjaState newState) { }

        private void MoveTowards(Vector2 targetPosition, float elapsedSeconds)
        {
            MoveTowards(ref targetPosition, elapsedSeconds);
        }

        public override void PostWorldStepUpdate(float elapsedSeconds) { }

        static AIPlayer() { _random = new Random(); }
    }
}
