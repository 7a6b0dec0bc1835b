/*
 * Draws a fixed glow sprite whose opacity rises as hazards come near. Initialize places it once in
 * pixel space, and each draw update scans every enabled physics body whose user data is an
 * IHazard. It keeps the strongest linear falloff against the template radius and never goes below
 * MinStrength.
 */
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework;
using NinjaCrash.Time;
using NinjaCrash.Templates.Parameters;
using NinjaCrash.Game.GameEntities.Hazards;
using NinjaCrash.Templates.GameEntities;
using NinjaCrash.Video;

namespace NinjaCrash.Game.GameEntities.Effects
{
    internal sealed partial class Glow : IGameEntity
    {
        private readonly GameContext _context;
        private bool _initialized;

        void IGameEntity.Dispose(GameEntityManager gameEntityManager)
        {
            _renderable.Dispose();
            _initialized = false;
        }

        void IGameEntity.PreWorldStepUpdate(
            float elapsedSeconds)
        { }

        void IGameEntity.PostWorldStepUpdate(
            float elapsedSeconds)
        { }

        public bool IsDisposed
        {
            get { return !_initialized; }
        }

        private readonly GlowTemplate _template;
        private Renderable _renderable;

        public Glow(GameContext context, GlowTemplate template)
        {
            _context = context;
            _template = template;
        }

        void IGameEntity.Initialize(GameEntityManager gameEntityManager)
        {
            _renderable = _context.Scene.Add(_template.Renderable, _template.SceneDepth);
            _renderable.Position = _template.Position * GameConstants.PixelsPerMeter;
            // After the flag is set, one zero-time draw update gives the glow its starting alpha
            // before the first frame.
            _initialized = true;
            ((IGameEntity)this).PreSceneDrawUpdate(0f);
        }

        void IGameEntity.PreSceneDrawUpdate(
            float elapsedSeconds)
        {
            // Per hazard the strength is 1 minus distance over radius: radius 4 and distance 1
            // give 0.75, and hazards at or past the radius give zero or less.
            float strength = _template.MinStrength;
            foreach (var body in _context.World.BodyList)
                if (body.Enabled && body.UserData is IHazard)
                    strength = MathHelper.Max(strength, 1f - Vector2.Distance(body.Position, _template.Position) / _template.Radius);
            // Only alpha changes; the tint stays white.
            _renderable.Color = new Vector4(1f, 1f, 1f, strength);
        }
    }
}
