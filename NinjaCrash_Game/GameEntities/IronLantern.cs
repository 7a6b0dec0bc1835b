/*
 * A lantern that takes several hits. Its hit points equal the number of IronLantern renderables,
 * and each hit that does not destroy it switches to the next, more damaged, renderable.
 */
using Microsoft.Xna.Framework;
using NinjaCrash.Game;
using NinjaCrash.Game.GameEntities;
using NinjaCrash.Game.GameEntities.Projectiles;
using NinjaCrash.Templates.Parameters;
using NinjaCrash.Templates.Video;

namespace NinjaCrash.Game.GameEntities {
    internal sealed class IronLantern : AbstractLantern {
        private int _hitPoints;

        public int HitPoints {
            get {
                return _hitPoints;
            }
        }

        public IronLantern(GameContext context, Ninja owner, Vector2 position)
            : base(context, owner, position) {
            _hitPoints = context.Content.Load<LanternParameters>(ParametersAssetName).IronLantern.Renderables.Length;
        }

        protected override IRenderableTemplate RenderableTemplate {
            get {
                var renderables = _parameters.IronLantern.Renderables;
                // Example: with 3 renderables, 3 hit points show index 0, 2 show index 1, and 1
                // shows index 2.
                return renderables[renderables.Length - _hitPoints];
            }
        }

        public override bool TryDestroy(Ninja attacker, IProjectile attackedWith) {
            // The count drops before the test, so losing the last hit point destroys the lantern.
            // The sound played depends on whether it was destroyed or only damaged.
            bool destroyed = --_hitPoints <= 0;
            _context.Audio.Play(destroyed ? _parameters.IronLantern.DestroyedSound : _parameters.IronLantern.DamagedSound);
            if (destroyed)
                Burst(attacker, attackedWith);
            else
                ChangeRenderable();
            return destroyed;
        }
    }
}
