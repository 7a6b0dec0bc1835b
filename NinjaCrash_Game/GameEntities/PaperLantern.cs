/*
 * A lantern whose look is picked from the parameters by its owner's lantern index, and which
 * bursts whenever it is attacked.
 */
using Microsoft.Xna.Framework;
using NinjaCrash.Game.GameEntities.Projectiles;
using NinjaCrash.Templates.Video;

namespace NinjaCrash.Game.GameEntities
{
    internal sealed class PaperLantern : AbstractLantern
    {
        private readonly int _lanternIndex;

        public PaperLantern(GameContext context, Ninja owner, Vector2 position)
            : base(context, owner, position)
        {
            // The index is copied once, so the look stays the one chosen at creation.
            _lanternIndex = owner.LanternIndex;
        }

        protected override IRenderableTemplate RenderableTemplate => _parameters.Renderables[_lanternIndex];

        /// <summary>
        /// Always bursts and reports success, whoever attacks and with whatever projectile.
        /// </summary>
        public override bool TryDestroy(Ninja attacker, IProjectile attackedWith)
        {
            Burst(attacker, attackedWith);
            return true;
        }
    }
}
