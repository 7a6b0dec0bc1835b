/*
 * A hazard that gives a warning, then rains arrows. It waits a random spawn period, shows a
 * blinking warning with a sound for Warning.Duration, then drops ArrowCount sensor bodies at
 * random points of SpawnRegion with a fixed fall speed. The collision callbacks only record what
 * each arrow touched. After the physics step, PostWorldStepUpdate acts on that record by hitting
 * the ninja or playing the impact sound, then plays the break animation and disposes the arrow
 * when the animation ends or the arrow falls past the south border.
 */
using Microsoft.Xna.Framework;
using NinjaCrash.Game.GameEntities;
using System.Collections.Generic;
using FarseerPhysics.Dynamics;
using NinjaCrash.Circus.Tweening;
using NinjaCrash.Templates.GameEntities;
using NinjaCrash.Video;

namespace NinjaCrash.Game.GameEntities.Hazards {
    internal sealed partial class ArrowStorm : IGameEntity {
        private readonly GameContext _context;

        private bool _initialized;

        public bool IsDisposed {
            get {
                return !_initialized;
            }
        }

        private readonly ArrowStormTemplate _template;
        private readonly List<Arrow> _arrows = new();
        private Renderable _warning;
        private Blinker _blinker;
        private float _timeToStorm;
        private float _warningTimeRemaining;

        public ArrowStorm(GameContext context, ArrowStormTemplate template) {
            _context = context;
            _template = template;
        }

        void IGameEntity.Initialize(GameEntityManager gameEntityManager) {
            _warning = _context.Scene.Add(_template.Warning.Renderable, SceneDepth.Effects);
            _warning.Visible = false;
            // The first storm also waits AdditionalDelayToFirstSpawn.
            _timeToStorm = _template.AdditionalDelayToFirstSpawn + NextSpawnPeriod();
            _initialized = true;
        }

        private float NextSpawnPeriod() { return System.Random.Shared.NextFloat(_template.SpawnPeriodRange.X, _template.SpawnPeriodRange.Y); }

        void IGameEntity.PreWorldStepUpdate(float elapsedSeconds) {
            // While the warning is showing, the storm timer is frozen; the next period starts
            // counting once the arrows spawn.
            if (_warningTimeRemaining > 0f) {
                _warningTimeRemaining -= elapsedSeconds;
                _blinker.Update(elapsedSeconds);
                if (_warningTimeRemaining <= 0f) {
                    _warning.Visible = false;
                    for (int i = 0; i < _template.ArrowCount; i++)
                        SpawnArrow();
                    _timeToStorm = NextSpawnPeriod();
                }
            }
            else if ((_timeToStorm -= elapsedSeconds) <= 0f) {
                _warningTimeRemaining = _template.Warning.Duration;
                _warning.Visible = true;
                // Example: a BlinkRate of 4 gives 0.5 / 4 = 0.125 s.
                _blinker = new Blinker(_warning, 0.5f / _template.Warning.BlinkRate);
                _context.Audio.Play(_template.Warning.SoundEffect);
            }
        }

        void IGameEntity.PostWorldStepUpdate(float elapsedSeconds) {
            // The loop runs backwards so that RemoveAt skips nothing.
            for (int i = _arrows.Count - 1; i >= 0; i--) {
                var arrow = _arrows[i];
                // Runs only once per arrow, because Breaking is set straight after.
                if (!arrow.Breaking && (arrow.Victim != null || arrow.HitSolid)) {
                    // A victim takes precedence, so an arrow touching a ninja and a platform
                    // together plays no impact sound.
                    if (arrow.Victim != null)
                        arrow.Victim.TakeArrowHit();
                    else
                        _context.Audio.Play(_template.ImpactSolid.SoundEffect);
                    arrow.Breaking = true;
                    // Disabling the body stops its fall and any further contacts while the break
                    // animation plays.
                    arrow.Body.Enabled = false;
                    arrow.Sprite.Play(Animations.Breaking, false);
                }
                if ((arrow.Breaking && arrow.Sprite.IsAnimationFinished()) || arrow.Body.Position.Y > GameEntityManager.SouthBorder) {
                    arrow.Dispose();
                    _arrows.RemoveAt(i);
                }
            }
        }

        void IGameEntity.PreSceneDrawUpdate(float elapsedSeconds) {
            foreach (var arrow in _arrows)
                arrow.Sprite.Position = arrow.Body.Position * GameConstants.PixelsPerMeter;
        }

        void IGameEntity.Dispose(GameEntityManager gameEntityManager) {
            _arrows.ForEach(a => a.Dispose());
            _warning.Dispose();
            _initialized = false;
        }

        private void SpawnArrow() {
            Vector4 region = _template.SpawnRegion;
            // SpawnRegion packs the bounds as (X, Y) for the minimum corner and (Z, W) for the
            // maximum.
            var arrow = new Arrow { Body = _template.ArrowBody.CreateBody(_context.World, new Vector2(System.Random.Shared.NextFloat(region.X, region.Z), System.Random.Shared.NextFloat(region.Y, region.W)), this) };
            // As a sensor, the arrow detects overlaps without pushing anything.
            arrow.Body.IsSensor = true;
            arrow.Body.LinearVelocity = new Vector2(0f, _template.FallSpeed);
            arrow.Body.OnCollision += (fixtureA, fixtureB, contact) => {
                // Immune, dead and non-ninja bodies are never victims.
                if (fixtureB.Body.UserData is Ninja ninja && !ninja.IsImmuneToArrowStorm && !ninja.IsDead)
                    arrow.Victim = ninja;
                // The |= keeps a solid hit once it has been seen during the step.
                arrow.HitSolid |= fixtureB.Body.UserData is FloatingPlatform or Ocean;
                // Returning false also cancels the contact.
                return false;
            };
            arrow.Sprite = _context.Scene.Add(_template.ArrowSprite, SceneDepth.Effects);
            _arrows.Add(arrow);
        }

        private sealed class Arrow {
            public Body Body;
            public SpriteInstance Sprite;
            public Ninja Victim;
            public bool HitSolid;
            public bool Breaking;

            public void Dispose() {
                Body.Dispose();
                Sprite.Dispose();
            }
        }

        private static partial class Animations {
            public static readonly StringId Default, Breaking;

            static Animations() {
                Default = new StringId("default");
                Breaking = new StringId("break");
            }
        }
    }
}
