/*
 * Drives one ninja by computer, once per frame, before the physics step. PreWorldStepUpdate first
 * pumps lantern building while the ninja is grounded and short of lanterns. Otherwise it picks a
 * target in this order: a nearby enemy to chase, a stray ownerless lantern, or a point along a
 * drifting wander angle. It clamps the target's altitude to a band between a ceiling and a floor
 * and passes it to MoveTowards. MoveTowards routes through the navigation graph when the straight
 * way is blocked and adds push-back from a fan of rays. It backs away after being stuck, then
 * turns the result into Move calls and rate-limited Jump calls. The timers in the fields carry
 * over between frames, and only the steps that use them reset them.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using NinjaCrash.Game.GameEntities;
using NinjaCrash.Game.GameEntities.Projectiles;
using NinjaCrash.Templates.Parameters;

namespace NinjaCrash.Game
{
    internal sealed partial class AIPlayer : Player
    {
        /// <summary>
        /// Shared by every AI player and created in the static constructor at the end of the class;
        /// used only for wander angles.
        /// </summary>
        private static readonly Random _random;
        private readonly AIPlayerParameters _parameters;
        private readonly NinjaParameters _ninjaParameters;
        /// <summary>
        /// _minTimeBetweenJumps is fixed in the constructor from the aptitude.
        /// </summary>
        private readonly float _aptitude, _minTimeBetweenJumps;
        /// <summary>
        /// The current route through the navigation graph, front node first. GetWaypoint clears it
        /// whenever the target is in plain view and replans it at most every half second.
        /// </summary>
        private readonly List<NavigationGraph.Node> _path = new List<NavigationGraph.Node>();
        private bool _enabled = true;
        private float _timeSinceLastJump;
        private float _timeSinceDirectionChange;
        private float _timeSinceBuildPress;
        private float _timeSincePathSearch;
        /// <summary>
        /// Wander heading in radians. Y grows downward, so a negative sine means heading up.
        /// </summary>
        private float _wanderAngle;
        /// <summary>
        /// The horizontal input kept from frame to frame (-1, 0 or 1), so that reversals can be
        /// throttled by _timeSinceDirectionChange.
        /// </summary>
        private float _movement;
        /// <summary>
        /// Set by GetChaseTarget to turn and face an enemy. It is cleared at the start of every
        /// frame and overrides _movement in MoveTowards.
        /// </summary>
        private float _facingRequest;
        /// <summary>
        /// Positive values count seconds spent stuck. A negative value means an escape is under
        /// way: it runs from -1 up to 0, so each escape lasts one second.
        /// </summary>
        private float _stuckTime;
        private float _escapeDirection;
        /// <summary>
        /// The altitude band recomputed every frame. _ceiling is the smallest allowed Y and _floor
        /// the largest, because Y grows toward the south.
        /// </summary>
        private float _ceiling;
        private float _floor;

        // The aptitude (0..1) scales awareness, prediction, jump rate and building speed.
        public AIPlayer(GameContext context, Ninja ninja, float aptitude)
            : base(context)
        {
            _parameters = context.Content.Load<AIPlayerParameters>("gameparameters#parameters\\aiplayer");
            _ninjaParameters = context.Content.Load<NinjaParameters>("gameparameters#" + Ninja.ParametersAssetName);
            _aptitude = aptitude;
            // Higher aptitude means shorter gaps between jumps. For example, a base of 0.2 s with
            // aptitude 0.5 gives 0.4 s. Aptitudes below 0.25 are clamped, so the gap is never more
            // than four times the base.
            _minTimeBetweenJumps = _parameters.Movement.MinTimeBetweenJumps / MathHelper.Clamp(aptitude, 0.25f, 1f);
            _wanderAngle = _random.NextFloat(MathHelper.TwoPi);
            _ninja = ninja;
            // Lets the player drop its ninja when that ninja is disposed; PreWorldStepUpdate
            // returns early once _ninja is null.
            ninja.Disposing += ninja_Disposing;
        }

        private void DrawLine(ref Vector2 fromPoint, ref Vector2 toPoint, Color color)
        {
        }

        public bool Enabled { get { return _enabled; } set { _enabled = value; } }

        private bool TryNinjaJump()
        {
            // Every jump the AI makes, except lantern-building presses, goes through this gate, so
            // no two such jumps come closer than _minTimeBetweenJumps.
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

        /// <summary>
        /// Runs even while the AI is disabled or dead, so the timers keep running and the ninja is
        /// told to stand still.
        /// </summary>
        public override void PreWorldStepUpdate(float elapsedSeconds)
        {
            if (_ninja == null)
                return;
            // The timers advance before the enabled and dead checks, so a freshly enabled AI can
            // jump and turn at once.
            _timeSinceLastJump += elapsedSeconds;
            _timeSinceDirectionChange += elapsedSeconds;
            _timeSincePathSearch += elapsedSeconds;
            // Facing and movement are reset every frame. A disabled or dead AI therefore stops,
            // and the code below sets them again when it acts.
            _facingRequest = 0f;
            _ninja.Move(0f);
            if (!_enabled || _ninja.IsDead)
                return;
            bool building = _ninja.State == NinjaState.BuildingLantern;
            // Building starts only when the ninja is walking with no lanterns at all. Once
            // building, it keeps pressing until it reaches UsefulLanternCount.
            if ((building || _ninja.State == NinjaState.Walking) && (_ninja.LanternCount == 0 || building && _ninja.LanternCount < UsefulLanternCount))
            {
                var parameters = _ninjaParameters.LanternBuilding;
                _movement = 0f;
                _timeSinceBuildPress += elapsedSeconds;
                // The press interval is the boost period divided by the build speed factor times
                // aptitude (floored at 0.01), capped at 90% of FailPeriod. For example,
                // BoostPeriod 0.3, factor 1, aptitude 0.5 and FailPeriod 0.5 give min(0.6, 0.45) =
                // 0.45 s. When not yet building, the first press comes at once.
                if (!building || _timeSinceBuildPress >= Math.Min(parameters.BoostPeriod / Math.Max(_parameters.LanternBuildSpeedFactor * _aptitude, 0.01f), parameters.FailPeriod * 0.9f))
                {
                    // The same Jump call both starts the build and pumps it.
                    _ninja.Jump();
                    _timeSinceBuildPress = 0f;
                }
                return;
            }
            // Floor starts at the world height and is lowered below the highest ocean, since
            // Math.Min keeps the smallest Y, minus a safety margin.
            float ceiling = GameConstants.WorldBoundaries.North + _parameters.Wondering.MinSkyDistance, floor = NavigationGraph.WorldHeight;
            foreach (Ocean ocean in _context.GameEntities.GetEntities<Ocean>())
                floor = Math.Min(floor, ocean.Altitude - _parameters.Wondering.MinOceanDistance);
            // A level's altitude limits can only narrow the band: Max for the ceiling, Min for the
            // floor. A null limit leaves the band as computed.
            _ceiling = Math.Max(ceiling, _context.LevelTemplate.Campaign.MinAiAltitude ?? ceiling);
            _floor = Math.Min(floor, _context.LevelTemplate.Campaign.MaxAiAltitude ?? floor);
            // Only live enemies that are present count, within an awareness radius scaled by
            // aptitude.
            Ninja enemy = FindNearest<Ninja>(_ninja.Position, GetAwareness(_parameters.EnemyAwarenessRadius), n => !n.IsDead && !n.IsRespawning && !n.IsWithdrawn && _ninja.IsEnemy(n), n => n.Position);
            // Stray lanterns are looked for only while the ninja has fewer than it usefully needs.
            var lantern = _ninja.LanternCount >= UsefulLanternCount ? null
                : FindNearest<AbstractLantern>(_ninja.Position, GetAwareness(_parameters.StrayLanternAwarenessRadius), l => l.Owner == null, l => l.BodyPosition);
            // An enemy wins over a lantern, and a lantern over wandering. GetWanderTarget, which
            // also advances the wander angle, runs only when neither is found.
            Vector2 target = enemy != null ? GetChaseTarget(enemy) : lantern?.BodyPosition ?? GetWanderTarget(elapsedSeconds);
            // An enemy is chased up to the sky itself.
            float top = enemy != null ? GameConstants.WorldBoundaries.North : _ceiling;
            // If the band is inverted (top not above floor), the target height is its midpoint.
            // For example, top 5 and floor 3 give 4.
            target.Y = top < _floor ? MathHelper.Clamp(target.Y, top, _floor) : (top + _floor) / 2f;
            MoveTowards(ref target, elapsedSeconds);
        }

        private int UsefulLanternCount
        {
            get { return GetUsefulLanternCount(_context, _ninja.Mass, _ninja.MaxLanternCount); }
        }

        // More lanterns would lift the ninja to the sky by themselves.
        internal static int GetUsefulLanternCount(GameContext context, float mass, int maxLanternCount)
        {
            var lanterns = context.Content.Load<LanternParameters>(AbstractLantern.ParametersAssetName);
            // Truncates weight over one lantern's lift. For example, mass 2, gravity 10 and
            // flotation 8 give 20 / 8 = 2.5, so 2. The result is clamped to at least 1 and at most
            // maxLanternCount.
            return MathHelper.Clamp((int)(mass * context.World.Gravity.Y / lanterns.AttachedFlotationForce), 1, maxLanternCount);
        }

        private float GetAwareness(float radius)
        {
            // Scales a radius from half at aptitude 0 to full at aptitude 1. For example, radius
            // 10 at aptitude 0.6 gives 10 × 0.8 = 8.
            return radius * (0.5f + 0.5f * MathHelper.Clamp(_aptitude, 0f, 1f));
        }

        private Vector2 GetOffset(Vector2 from, Vector2 to)
        {
            return NavigationGraph.GetWrappedOffset(from, to, _context.LevelTemplate.VerticalWorldWrap);
        }

        private bool IsBlocked(Vector2 from, Vector2 to)
        {
            // The ray runs along the wrapped offset rather than to 'to' itself, so a target across
            // the world edge is tested along the short way.
            return NavigationGraph.CastRay(_context.World, from, from + GetOffset(from, to), out _, out _) != null;
        }

        /// <summary>
        /// Each accepted entity shrinks the search radius to its own distance. The result is the
        /// nearest accepted entity within the starting radius, or null. Ties keep the first one
        /// found, because the test is strict.
        /// </summary>
        private T FindNearest<T>(Vector2 from, float radius, Func<T, bool> accept, Func<T, Vector2> position) where T : class
        {
            T nearest = null;
            foreach (T entity in _context.GameEntities.GetEntities<T>())
            {
                float distance = GetOffset(from, position(entity)).Length();
                // The accept predicate is only called for entities closer than the best so far.
                if (distance < radius && accept(entity))
                {
                    nearest = entity;
                    radius = distance;
                }
            }
            return nearest;
        }

        // Aims above the enemy's nearest lantern (landing bursts it) where that is below the sky, else beside
        // the enemy where it is now.
        private Vector2 GetChaseTarget(Ninja enemy)
        {
            Vector2 position = _ninja.Position;
            // Prediction grows with aptitude; at aptitude 0 the AI aims at where the enemy is now.
            Vector2 lookAhead = enemy.Velocity * _parameters.EnemyLookAheadTime * _aptitude;
            Vector2 toEnemy = GetOffset(position, enemy.Position + lookAhead);
            var volume = _ninjaParameters.CollisionVolume;
            // The default spot is 1.5 collision widths from the enemy on the AI's own side. An
            // enemy to the left gives a spot to its right.
            Vector2 target = enemy.Position - new Vector2((toEnemy.X < 0f ? -1f : 1f) * volume.Width * 1.5f, 0f);
            // Searches at any distance, but only among lanterns the enemy owns.
            var lantern = FindNearest<AbstractLantern>(position, float.MaxValue, l => l.Owner == enemy, l => l.BodyPosition);
            // Used only if the lantern is at least one ninja height below the northern boundary,
            // so there is room to stand above it.
            if (lantern != null && lantern.BodyPosition.Y - volume.Height >= GameConstants.WorldBoundaries.North)
            {
                target = lantern.BodyPosition + lookAhead;
                Vector2 offset = GetOffset(position, target);
                // Aims one height above the lantern until the AI is within one width of it
                // horizontally and at least half a height above it. It then aims at the lantern
                // itself and drops onto it.
                if (Math.Abs(offset.X) > volume.Width || offset.Y < volume.Height / 2f)
                    target.Y -= volume.Height;
            }
            float distance = toEnemy.Length();
            // The attack fan covers enemies within LookAheadFanLength whose angle from horizontal
            // is at most LookAheadFanAngle.
            if (distance > 0f && distance <= _parameters.LookAheadFanLength && Math.Atan2(Math.Abs(toEnemy.Y), Math.Abs(toEnemy.X)) <= _parameters.LookAheadFanAngle)
            {
                // Facing the wrong way only requests a turn this frame. The kick comes on a later
                // frame, once facing matches.
                float side = Math.Sign(toEnemy.X);
                if (side != (_ninja.CurrentFacingDirection == FacingDirection.Left ? -1f : 1f))
                    _facingRequest = side;
                else if (_ninja.State != NinjaState.Attacking)
                    _ninja.Attack();
            }
            // Powerups are fired only along an unobstructed line to the predicted enemy position.
            if (_ninja.OnDemandPowerupType.HasValue && distance > 0f && !IsBlocked(position, position + toEnemy))
            {
                _ninja.AimDirection = toEnemy / distance;
                _ninja.UsePowerup();
            }
            return target;
        }

        private Vector2 GetWanderTarget(float elapsedSeconds)
        {
            var wandering = _parameters.Wondering;
            Vector2 position = _ninja.Position;
            // The angle drifts randomly, by at most MaxAngleDeviationPerSecond times the frame
            // time, in either direction.
            _wanderAngle += _random.NextFloat(-1f, 1f) * wandering.MaxAngleDeviationPerSecond * elapsedSeconds;
            float sin = (float)Math.Sin(_wanderAngle);
            // Heading up while above the ceiling, or down while below the floor, picks a fresh
            // angle from that boundary's configured range.
            if (position.Y < _ceiling && sin < 0f)
                _wanderAngle = _random.NextFloat(wandering.MinAngleOnSkyContact, wandering.MaxAngleOnSkyContact);
            else if (position.Y > _floor && sin > 0f)
                _wanderAngle = _random.NextFloat(wandering.MinAngleOnOceanContact, wandering.MaxAngleOnOceanContact);
            // The wander target lies MaxLookAheadDistance ahead along the wander angle.
            return position + new Vector2((float)Math.Cos(_wanderAngle), (float)Math.Sin(_wanderAngle)) * _parameters.Navigation.MaxLookAheadDistance;
        }

        // The target, or when something stands in the way the next node of a path to it.
        private Vector2 GetWaypoint(Vector2 position, Vector2 target)
        {
            var graph = _context.NavigationGraph;
            // With no graph, or a clear ray, the AI heads straight for the target and forgets any
            // route.
            if (graph == null || graph.NodeCount == 0 || !IsBlocked(position, target))
            {
                _path.Clear();
                return target;
            }
            // Replans when there is no route, or at most twice a second while blocked.
            if (_path.Count == 0 || _timeSincePathSearch >= 0.5f)
            {
                _timeSincePathSearch = 0f;
                // The target's X is wrapped into the world width before looking up its nearest
                // node.
                graph.FindPath(graph.GetNearestNode(position), graph.GetNearestNode(new Vector2(MathUtils.Wrap(target.X, 0f, NavigationGraph.WorldWidth), target.Y)), _path);
            }
            // Drops front nodes while more than one remains and the front is either closer than
            // MinLookAheadDistance or the next node is already visible. For example, route A, B, C
            // with the AI on A and C in view leaves just C.
            while (_path.Count > 1 && (GetOffset(position, _path[0].Position).Length() < _parameters.Navigation.MinLookAheadDistance || !IsBlocked(position, _path[1].Position)))
                _path.RemoveAt(0);
            // An empty route, when no path is found, falls back to the target itself.
            return _path.Count > 0 ? _path[0].Position : target;
        }

        private Vector2 GetAvoidance(Vector2 position, Vector2 heading)
        {
            var navigation = _parameters.Navigation;
            // Speed as a 0 to 1 fraction of top flight speed. It widens the keep-away distance and
            // lengthens the rays.
            float speed = MathHelper.Clamp(_ninja.Velocity.Length() / _ninjaParameters.Motion.MaxHorizontalFlightSpeed, 0f, 1f);
            float keepAway = MathHelper.Lerp(navigation.MinKeepAwayDistance, navigation.MaxKeepAwayDistance, speed);
            float headingAngle = (float)Math.Atan2(heading.Y, heading.X);
            Vector2 avoidance = Vector2.Zero;
            // Six rays: i = -1 looks straight along the heading, and i = 0 to 4 spread evenly from
            // StartFanRayAngle to EndFanRayAngle around it.
            for (int i = -1; i < 5; ++i)
            {
                float angle = headingAngle + (i < 0 ? 0f : MathHelper.Lerp(navigation.StartFanRayAngle, navigation.EndFanRayAngle, i / 4f));
                float length = i < 0 ? MathHelper.Lerp(navigation.MinLookAheadDistance, navigation.MaxLookAheadDistance, speed) : MathHelper.Lerp(navigation.MinFanRayLength, navigation.MaxFanRayLength, speed);
                var hit = NavigationGraph.CastRay(_context.World, position, position + new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * length, out float fraction, out Vector2 normal);
                if (hit == null)
                    continue;
                float distance = fraction * length;
                bool hazard = NavigationGraph.IsHazard(hit);
                // Hazards are kept further off: the larger of scaled keep-away and
                // HazardKeepAwayDistance. For example, keepAway 1, factor 2 and minimum 1.5 give
                // 2.
                float keep = hazard ? Math.Max(keepAway * navigation.HazardKeepAwayDistanceFactor, _parameters.HazardKeepAwayDistance) : keepAway;
                // A hit inside the keep distance pushes along the surface normal with a weight
                // rising from 0 at the edge to 1 at contact. For example, keep 2 and distance 0.5
                // give 0.75. Hazards beyond the aptitude-scaled hazard radius are ignored.
                if (distance < keep && (!hazard || distance <= GetAwareness(_parameters.HazardAwarenessRadius)))
                    avoidance += normal * (keep - distance) / keep;
            }
            return avoidance;
        }

        private void MoveTowards(Vector2 targetPosition, float elapsedSeconds)
        {
            MoveTowards(ref targetPosition, elapsedSeconds);
        }

        private void MoveTowards(ref Vector2 targetPosition, float elapsedSeconds)
        {
            Vector2 position = _ninja.Position;
            // The offset to the waypoint, not to the final target, drives all of the steering
            // below.
            Vector2 offset = GetOffset(position, GetWaypoint(position, targetPosition));
            Vector2 direction = offset == Vector2.Zero ? Vector2.Zero : Vector2.Normalize(offset);
            // Uses the actual velocity when moving faster than 0.1, otherwise the desired
            // direction, to aim the avoidance rays.
            Vector2 heading = _ninja.Velocity.LengthSquared() > 0.01f ? Vector2.Normalize(_ninja.Velocity) : direction;
            // Avoidance is added to a unit direction, so a strong push can flip the sign of either
            // component.
            if (heading != Vector2.Zero)
                direction += GetAvoidance(position, heading);

            // Stuck (lanterns caught under a platform, or standing over a way down?): backs away.
            bool flyingOrWalking = _ninja.State == NinjaState.Flying || _ninja.State == NinjaState.Walking;
            // Stuck means walking or flying at under 0.2 speed while the waypoint is still more
            // than 1 away.
            bool stuck = flyingOrWalking && _ninja.Velocity.LengthSquared() < 0.04f && offset.LengthSquared() > 1f;
            // During an escape (negative timer) it keeps counting up toward 0 whatever happens.
            // Otherwise it grows while stuck and resets as soon as the ninja moves.
            if (_stuckTime < 0f || stuck)
                _stuckTime += elapsedSeconds;
            else
                _stuckTime = 0f;
            // After more than one second stuck, the AI runs the opposite horizontal way for one
            // second.
            if (_stuckTime > 1f)
            {
                _stuckTime = -1f;
                _escapeDirection = direction.X > 0f ? -1f : 1f;
            }
            // While escaping, facing requests, throttling and jumps are all skipped.
            if (_stuckTime < 0f)
            {
                _ninja.Move(_movement = _escapeDirection);
                return;
            }

            // A dead zone of 0.1 keeps the AI from twitching when the waypoint is almost straight
            // above or below.
            float movement = Math.Abs(direction.X) < 0.1f ? 0f : Math.Sign(direction.X);
            // A change of direction waits for MinTimeBetweenDirectionChanges. Only a reversal from
            // one nonzero direction to the other restarts that timer; starting from rest waits but
            // does not restart it.
            if (movement == 0f)
                _movement = 0f;
            else if (movement != _movement && _timeSinceDirectionChange >= _parameters.Movement.MinTimeBetweenDirectionChanges)
            {
                if (_movement != 0f)
                    _timeSinceDirectionChange = 0f;
                _movement = movement;
            }
            // A pending turn-to-face-enemy overrides the steering choice.
            if (_facingRequest != 0f)
                _movement = _facingRequest;
            // Input is scaled by the horizontal distance, clamped to 0.25 to 1, so the AI slows
            // within one unit of the waypoint but never below a quarter.
            _ninja.Move(_movement * MathHelper.Clamp(Math.Abs(offset.X), 0.25f, 1f));

            float verticalSpeed = _ninja.Velocity.Y;
            var motion = _ninjaParameters.Motion;
            bool jump = false;
            // Walking jumps when the way leads up, or when the waypoint is beyond look-ahead range
            // horizontally. Flying flaps when climbing is wanted and it is not already rising
            // faster than 20% of max ascent, or when not descending by choice and falling faster
            // than 40% of max descent, or whenever it falls with no lanterns. Negative Y velocity
            // is upward.
            if (_ninja.State == NinjaState.Walking)
                jump = direction.Y < -0.3f || Math.Abs(offset.X) > _parameters.Navigation.MaxLookAheadDistance;
            else if (_ninja.State == NinjaState.Flying)
                jump = (direction.Y < -0.3f && verticalSpeed > -motion.MaxAscendFlightSpeed * 0.2f)
                    || (direction.Y < 0.3f && verticalSpeed > motion.MaxDescendFlightSpeed * 0.4f)
                    || (_ninja.LanternCount == 0 && verticalSpeed > 0f);
            if (jump)
                TryNinjaJump();
        }

        public override void PostWorldStepUpdate(float elapsedSeconds) { }

        /// <summary>
        /// Created once for all AI players.
        /// </summary>
        static AIPlayer() { _random = new Random(); }
    }
}
