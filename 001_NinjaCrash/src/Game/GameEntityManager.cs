using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using NinjaCrash.Game.GameEntities;
using NinjaCrash.Templates.GameEntities;

namespace NinjaCrash.Game {
    public sealed class GameEntityManager {
        private bool _updating;
        private readonly List<IGameEntity> _entities = new List<IGameEntity>();
        private readonly List<IGameEntity> _added = new List<IGameEntity>();
        private readonly List<IGameEntity> _removed = new List<IGameEntity>();

        public const float WorldWidth = 1280 / GameConstants.PixelsPerMeter;
        public const float SouthBorder = 720 / GameConstants.PixelsPerMeter + 1;

        internal GameContext Context { get; set; }

        public void Add(IGameEntity entity) {
            if (_updating) {
                _added.Add(entity);
                return;
            }
            _entities.Add(entity);
            entity.Initialize(this);
        }

        public IGameEntity Add(IGameEntityTemplate template) {
            var entity = (IGameEntity)Activator.CreateInstance(
                template.GameEntityType,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                null,
                new object[] { Context, template },
                null);
            Add(entity);
            return entity;
        }

        public void Remove(IGameEntity entity) {
            if (_updating)
                _removed.Add(entity);
            else if (!entity.IsDisposed)
                entity.Dispose(this);
        }

        public IEnumerable<T> GetEntities<T>() {
            for (int i = 0; i < _entities.Count; i++) {
                var entity = _entities[i];
                if (entity is T && !entity.IsDisposed)
                    yield return (T)entity;
            }
        }

        public void Update(float elapsedSeconds) {
            var context = Context;
            _updating = true;
            context.UpdatePhase = UpdatePhase.Timeline;
            context.Timeline.AddTime(elapsedSeconds);
            Flush();
            context.UpdatePhase = UpdatePhase.PreWorldStep;
            for (int i = 0; i < _entities.Count; i++)
                if (!_entities[i].IsDisposed)
                    _entities[i].PreWorldStepUpdate(elapsedSeconds);
            Flush();
            context.UpdatePhase = UpdatePhase.WorldStep;
            context.World.Step(elapsedSeconds);
            Flush();
            WrapEntities(context.LevelTemplate.VerticalWorldWrap);
            context.UpdatePhase = UpdatePhase.PostWorldStep;
            for (int i = 0; i < _entities.Count; i++)
                if (!_entities[i].IsDisposed)
                    _entities[i].PostWorldStepUpdate(elapsedSeconds);
            Flush();
            context.UpdatePhase = UpdatePhase.PreSceneDraw;
            for (int i = 0; i < _entities.Count; i++)
                if (!_entities[i].IsDisposed)
                    _entities[i].PreSceneDrawUpdate(elapsedSeconds);
            Flush();
            context.UpdatePhase = UpdatePhase.NotUpdating;
            _updating = false;
            _entities.RemoveAll(e => e.IsDisposed);
        }

        public void Clear() {
            foreach (var entity in _entities)
                if (!entity.IsDisposed)
                    entity.Dispose(this);
            _entities.Clear();
            _added.Clear();
            _removed.Clear();
        }

        private void Flush() {
            while (_added.Count > 0 || _removed.Count > 0) {
                var added = _added.ToArray();
                _added.Clear();
                foreach (var entity in added) {
                    _entities.Add(entity);
                    entity.Initialize(this);
                }
                var removed = _removed.ToArray();
                _removed.Clear();
                foreach (var entity in removed)
                    if (!entity.IsDisposed)
                        entity.Dispose(this);
            }
        }

        private void WrapEntities(bool verticalWrap) {
            const float north = GameConstants.WorldBoundaries.North;
            foreach (var entity in GetEntities<IWorldWrappingGameEntity>()) {
                Vector2 position = entity.Position;
                Vector2 wrapped = position;
                if (wrapped.X < 0)
                    wrapped.X += WorldWidth;
                else if (wrapped.X >= WorldWidth)
                    wrapped.X -= WorldWidth;
                if (wrapped.Y > SouthBorder) {
                    entity.NotifySouthOfBorder(verticalWrap);
                    if (verticalWrap)
                        wrapped.Y -= SouthBorder - north;
                } else if (wrapped.Y < north) {
                    wrapped.Y = verticalWrap ? wrapped.Y + SouthBorder - north : north;
                }
                if (wrapped != position && !entity.IsDisposed)
                    entity.Position = wrapped;
            }
            Flush();
        }
    }
}
