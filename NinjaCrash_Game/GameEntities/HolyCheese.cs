/*
 * An object that either trails a target ninja, kept within a maximum distance, or drifts toward
 * the world centre at a fixed speed when it has none. It has no physics body: its position is
 * plain state, exposed through the world-wrapping interface, and the draw update only moves a
 * renderable there. The Target setter moves the Killed subscription from the old ninja to the new
 * one, and a target's death clears the target so the object heads back to the centre.
 */
using System;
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
        private HolyCheeseParameters _parameters;
        private Renderable _renderable;
        private Vector2 _position;

        public HolyCheese(GameContext context, Vector2 position)
        {
            _context = context;
            _position = position;
        }

        /// <summary>
        /// Centre of the world in meters, from the navigation graph's dimensions.
        /// </summary>
        private static readonly Vector2 Centre = new Vector2(NavigationGraph.WorldWidth, NavigationGraph.WorldHeight) / 2f;

        public bool IsAtCentre
        {
            // Needs parameters loaded, so only valid after Initialize; a targeted object never
            // counts as centred.
            get { return _target == null && Vector2.Distance(_position, Centre) <= _parameters.MoveToCenter.SatisfactoryDistance; }
        }

        void IGameEntity.Initialize(GameEntityManager gameEntityManager)
        {
            _parameters = _context.Content.Load<HolyCheeseParameters>("gameparameters#" + ParametersAssetName);
            _renderable = _context.Scene.Add(_parameters.Renderable, SceneDepth.Effects);
            _initialized = true;
        }

        void IGameEntity.PreWorldStepUpdate(float elapsedSeconds)
        {
            // With a target the offset points from target to cheese; without one it points from
            // cheese to centre.
            Vector2 offset = _target != null ? _position - _target.Position : Centre - _position;
            float distance = offset.Length();
            // Leash: beyond MaxDistance the position is pulled onto the circle of that radius
            // around the target, along the same direction. Example: max 2, five meters right of
            // the target becomes two meters right.
            if (_target != null && distance > _parameters.FollowTarget.MaxDistance)
                _position = _target.Position + offset / distance * _parameters.FollowTarget.MaxDistance;
            else if (_target == null && distance > 0f)
                _position += offset / distance * Math.Min(distance, _parameters.MoveToCenter.Speed * elapsedSeconds);
        }

        void IGameEntity.PreSceneDrawUpdate(float elapsedSeconds)
        {
            _renderable.Position = _position * GameConstants.PixelsPerMeter;
        }

        public Ninja Target
        {
            get { return _target; }
            set
            {
                // Unsubscribing from the old target keeps a replaced ninja's death from clearing
                // the new target.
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
            // Clearing the target also drops the Killed subscription before the renderable goes.
            Target = null;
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

        /// <summary>
        /// Wrapping may move the object, but velocity writes and south-border notices have no
        /// effect.
        /// </summary>
        Vector2 IWorldWrappingGameEntity.Velocity
        {
            set { }
        }

        void IWorldWrappingGameEntity.NotifySouthOfBorder(
            bool verticalWrapEnabled)
        { }
    }
}
