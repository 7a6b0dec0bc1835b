/*
 * Owns the game entities and runs their per-frame update in fixed phases around the physics step.
 * Add and Remove only queue the change. Outside Update the queue is flushed at once; inside Update
 * it is flushed only at phase boundaries, so the entity list never changes while a phase iterates
 * it. Every loop skips disposed entities, and they leave the list at the end of Update. After the
 * physics step, world-wrapping entities are moved back inside the world.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using NinjaCrash.Game.GameEntities;
using NinjaCrash.Templates.GameEntities;

namespace NinjaCrash.Game {
    public sealed class GameEntityManager {
        private bool _updating;
        private readonly List<IGameEntity> _entities = new(), _added = new(), _removed = new();

        public const float WorldWidth = NavigationGraph.WorldWidth;
        /// <summary>
        /// One meter past the bottom of the world. The northern edge is
        /// GameConstants.WorldBoundaries.North.
        /// </summary>
        public const float SouthBorder = NavigationGraph.WorldHeight + 1;

        internal GameContext Context { get; set; }

        public void Add(IGameEntity entity) {
            _added.Add(entity);
            if (!_updating)
                Flush();
        }

        /// <summary>
        /// The entity type must have a constructor that takes the GameContext and its template.
        /// </summary>
        public void Add(IGameEntityTemplate template) => Add((IGameEntity)Activator.CreateInstance(template.GameEntityType, Context, template));

        public void Remove(IGameEntity entity) {
            // Removing an entity twice is harmless, because Flush disposes only entities that are
            // not yet disposed.
            _removed.Add(entity);
            if (!_updating)
                Flush();
        }

        public IEnumerable<T> GetEntities<T>() {
            // An index loop rather than foreach, so the list growing between yields does not
            // throw.
            for (int i = 0; i < _entities.Count; i++)
                if (_entities[i] is T t && !_entities[i].IsDisposed)
                    yield return t;
        }

        public void Update(float elapsedSeconds) {
            _updating = true;
            // Timeline events run first, before any entity update.
            Context.UpdatePhase = UpdatePhase.Timeline;
            Context.Timeline.AddTime(elapsedSeconds);
            Step(UpdatePhase.PreWorldStep, e => e.PreWorldStepUpdate(elapsedSeconds));
            // No entity callback runs here. This Step only flushes queued changes and sets the
            // phase before the physics step.
            Step(UpdatePhase.WorldStep, null);
            Context.World.Step(elapsedSeconds);
            // Entities added during the physics step's callbacks are initialized before wrapping
            // and before the post-step updates.
            Flush();
            WrapEntities(Context.LevelTemplate.VerticalWorldWrap);
            Step(UpdatePhase.PostWorldStep, e => e.PostWorldStepUpdate(elapsedSeconds));
            Step(UpdatePhase.PreSceneDraw, e => e.PreSceneDrawUpdate(elapsedSeconds));
            Flush();
            Context.UpdatePhase = UpdatePhase.NotUpdating;
            _updating = false;
            // Disposed entities leave the list only here.
            _entities.RemoveAll(e => e.IsDisposed);
        }

        public void Clear() {
            foreach (var entity in _entities)
                if (!entity.IsDisposed)
                    entity.Dispose(this);
            _entities.Clear();
        }

        private void Step(UpdatePhase phase, Action<IGameEntity> update) {
            Flush();
            Context.UpdatePhase = phase;
            // Count is read on every pass, so the loop also updates any entity appended to
            // _entities while it runs.
            for (int i = 0; update != null && i < _entities.Count; i++)
                if (!_entities[i].IsDisposed)
                    update(_entities[i]);
        }

        private void Flush() {
            while (_added.Count + _removed.Count > 0) {
                // Adds are handled first, and an Initialize that queues more work simply extends
                // the loop. For example, an entity added and removed in the same frame is
                // initialized and then disposed.
                var list = _added.Count > 0 ? _added : _removed;
                var entity = list[0];
                list.RemoveAt(0);
                if (list == _added) {
                    _entities.Add(entity);
                    entity.Initialize(this);
                } else if (!entity.IsDisposed)
                    entity.Dispose(this);
            }
        }

        private void WrapEntities(bool verticalWrap) {
            const float north = GameConstants.WorldBoundaries.North, height = SouthBorder - north;
            foreach (var entity in GetEntities<IWorldWrappingGameEntity>()) {
                Vector2 position = entity.Position, wrapped = position;
                // Example: x = −0.5 becomes WorldWidth − 0.5.
                wrapped.X += wrapped.X < 0 ? WorldWidth : wrapped.X >= WorldWidth ? -WorldWidth : 0;
                // The entity is notified before any move, whether or not vertical wrap is on.
                if (wrapped.Y > SouthBorder)
                    entity.NotifySouthOfBorder(verticalWrap);
                // With vertical wrap, an entity 0.5 below the south border reappears 0.5 below
                // North. Without it, only the top is limited, by clamping y to North.
                if (verticalWrap)
                    wrapped.Y += wrapped.Y > SouthBorder ? -height : wrapped.Y < north ? height : 0;
                else
                    wrapped.Y = Math.Max(wrapped.Y, north);
                // An entity disposed by its own notification is not moved.
                if (wrapped != position && !entity.IsDisposed)
                    entity.Position = wrapped;
            }
        }
    }
}
