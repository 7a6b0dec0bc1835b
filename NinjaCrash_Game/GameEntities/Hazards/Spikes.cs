/*
 * A static spike strip built from a level template. Initialize creates one body at the template
 * position, with a circle fixture of the template radius at every sharp point, plus a matching
 * renderable. Nothing happens per frame. The body and its fixtures carry this object as user data,
 * so NavigationGraph.IsHazard treats them as a hazard.
 */
using System;
using Microsoft.Xna.Framework;
using NinjaCrash.Game.GameEntities;
using NinjaCrash.Video;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using NinjaCrash.Templates.GameEntities;

namespace NinjaCrash.Game.GameEntities.Hazards {
    internal sealed partial class Spikes : IHazard, IGameEntity {
        private readonly GameContext _context;

        private bool _initialized;

        void IGameEntity.Dispose(GameEntityManager gameEntityManager) {
            _body.Dispose();
            _renderable.Dispose();
            _initialized = false;
        }

        void IGameEntity.PreWorldStepUpdate(float elapsedSeconds) {
        }

        void IGameEntity.PostWorldStepUpdate(float elapsedSeconds) {
        }

        void IGameEntity.PreSceneDrawUpdate(float elapsedSeconds) {
        }

        public bool IsDisposed {
            get {
                return !_initialized;
            }
        }

        HazardType IHazard.Type {
            get {
                return HazardType.Spikes;
            }
        }

        private readonly SpikesTemplate _template;
        private Body _body;
        private Renderable _renderable;

        public Spikes(GameContext context, SpikesTemplate template) {
            _context = context;
            _template = template;
        }

        void IGameEntity.Initialize(GameEntityManager gameEntityManager) {
            _body = BodyFactory.CreateBody(_context.World, _template.Position, this);
            // The points are relative to the body's position.
            foreach (Vector2 point in _template.SharpPoints)
                FixtureFactory.AttachCircle(_template.CollisionVolumeRadius, 0f, _body, point, this);
            _renderable = _context.Scene.Add(_template.Renderable, _template.SceneDepth);
            // Converts meters to scene pixels.
            _renderable.Position = _template.Position * GameConstants.PixelsPerMeter;
            _initialized = true;
        }
    }
}
