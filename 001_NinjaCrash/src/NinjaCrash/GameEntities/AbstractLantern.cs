using System;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using NinjaCrash.Game.GameEntities.Projectiles;
using NinjaCrash.Templates.Parameters;

namespace NinjaCrash.Game.GameEntities
{
    internal abstract partial class AbstractLantern : ILantern
    {
        public const string ParametersAssetName = "gameparameters#parameters\\lantern";
        protected readonly GameContext _context;
        private bool _initialized;

        static AbstractLantern()
        {
            _random = new Random();
        }

        public bool IsDisposed
        {
            get { return !_initialized; }
        }

        public Vector2 Position
        {
            set { _body.Position = value; }
        }

        protected void OnLanternHit(
            Ninja attackedBy,
            IProjectile attackedWith)
        {
            if (LanternHit != null)
                LanternHit(this, attackedBy, attackedWith);
        }
        
        /// <summary>
        /// Returns true if this lantern has been destroyed 
        /// as a result of the attack or false otherwise.
        /// </summary>
        public abstract bool TryDestroy(
            Ninja attacker,
            IProjectile attackedWith);
    }
}
