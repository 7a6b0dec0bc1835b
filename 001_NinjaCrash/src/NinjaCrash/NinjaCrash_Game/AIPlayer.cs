using System;
using System.Collections.Generic;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using NinjaCrash.Game.GameEntities;
using NinjaCrash.Game.GameEntities.Projectiles;
using NinjaCrash.Templates.Parameters;

namespace NinjaCrash.Game
{
    internal sealed partial class AIPlayer : Player
    {
        private const string ParametersAssetName = "parameters\\aiplayer";
        private const float PathSearchPeriod = 0.5f;
        private const int FanRayCount = 5;

        private static readonly Random _random;
        private readonly AIPlayerParameters _parameters;
        private readonly NinjaParameters _ninjaParameters;
        private readonly float _aptitude;
        private readonly float _minTimeBetweenJumps;
        private readonly List<NavigationGraph.Node> _path = new List<NavigationGraph.Node>();
        private bool _enabled;
        private float _timeSinceLastJump;
        private float _timeSinceDirectionChange;
        private float _timeSinceBuildPress;
        private float _timeSincePathSearch;
        private float _wanderAngle;
        private float _movement;
        private float _facingRequest;
        private float _stuckTime;
        private float _escapeTimeLeft;
        private float _escapeDirection;
        private AbstractLantern _strayLantern;
        private Vector2 _strayLanternPreviousPosition;

        // The aptitude (1 = full) scales how far the player is aware of enemies, stray lanterns and hazards, how far
        // ahead it predicts them, how often it may jump and how fast it builds lanterns.
        public AIPlayer(GameContext context, Ninja ninja, float aptitude)
            : base(context)
        {
            _parameters = context.Content.Load<AIPlayerParameters>("gameparameters#" + ParametersAssetName);
            _ninjaParameters = context.Content.Load<NinjaParameters>("gameparameters#" + Ninja.ParametersAssetName);
            _aptitude = aptitude;
            _minTimeBetweenJumps = _parameters.Movement.MinTimeBetweenJumps / MathHelper.Clamp(aptitude, 0.25f, 1f);
            _enabled = true;
            _wanderAngle = (float)(_random.NextDouble() * MathHelper.TwoPi);
            _ninja = ninja;
            ninja.Disposing += ninja_Disposing;
            ninja.StateChanged += ninja_StateChanged;
        }

        private void DrawLine(ref Vector2 fromPoint, ref Vector2 toPoint, Color color)
        {
        }

        public bool Enabled { get { return _enabled; } set { _enabled = value; } }

        private bool TryNinjaJump()
        {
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

        public override void PreWorldStepUpdate(float elapsedSeconds)
        {
            if (_ninja == null)
                return;
            _timeSinceLastJump += elapsedSeconds;
            _timeSinceDirectionChange += elapsedSeconds;
            _timeSincePathSearch += elapsedSeconds;
            _facingRequest = 0f;
            if (!_enabled || _ninja.IsDead)
            {
                _ninja.Move(0f);
                return;
            }

            bool grounded = _ninja.State == NinjaState.Walking || _ninja.State == NinjaState.BuildingLantern;
            if (grounded && (_ninja.LanternCount == 0 || (_ninja.State == NinjaState.BuildingLantern && _ninja.LanternCount < UsefulLanternCount)))
            {
                BuildLanterns(elapsedSeconds);
                return;
            }

            Ninja enemy = FindEnemy();
            Vector2 target;
            if (enemy != null)
                target = GetChaseTarget(enemy);
            else if (!TryGetStrayLanternTarget(elapsedSeconds, out target))
                target = GetWanderTarget(elapsedSeconds);
            KeepWithinAltitudes(ref target);
            MoveTowards(ref target, elapsedSeconds);
        }

        private int UsefulLanternCount
        {
            get { return GetUsefulLanternCount(_context, _ninja.Mass, _ninja.MaxLanternCount); }
        }

        // As many lanterns as keep a ninja of this mass from floating up by themselves: more would leave it stuck under the sky.
        internal static int GetUsefulLanternCount(GameContext context, float mass, int maxLanternCount)
        {
            LanternParameters lanterns = context.Content.Load<LanternParameters>(AbstractLantern.ParametersAssetName);
            return MathHelper.Clamp((int)(mass * context.World.Gravity.Y / lanterns.AttachedFlotationForce), 1, maxLanternCount);
        }

        // Stands still and presses in rhythm: as fast as the boost period asks, slowed by a lesser aptitude.
        private void BuildLanterns(float elapsedSeconds)
        {
            NinjaParameters.LanternBuildingParameters building = _ninjaParameters.LanternBuilding;
            float speed = Math.Max(_parameters.LanternBuildSpeedFactor * _aptitude, 0.01f);
            float interval = Math.Min(building.BoostPeriod / speed, building.FailPeriod * 0.9f);
            _ninja.Move(0f);
            _movement = 0f;
            _timeSinceBuildPress += elapsedSeconds;
            if (_ninja.State == NinjaState.Walking || _timeSinceBuildPress >= interval)
            {
                _ninja.Jump();
                _timeSinceBuildPress = 0f;
            }
        }

        // A lesser aptitude shrinks an awareness radius, down to half of it.
        private float GetAwareness(float radius)
        {
            return radius * (0.5f + 0.5f * MathHelper.Clamp(_aptitude, 0f, 1f));
        }

        private Vector2 GetOffset(Vector2 from, Vector2 to)
        {
            return NavigationGraph.GetWrappedOffset(from, to, _context.LevelTemplate.VerticalWorldWrap);
        }

        private Ninja FindEnemy()
        {
            Ninja nearest = null;
            float nearestDistance = GetAwareness(_parameters.EnemyAwarenessRadius);
            foreach (Ninja other in _context.GameEntities.GetEntities<Ninja>())
            {
                if (other.IsDead || other.IsRespawning || other.IsWithdrawn || !_ninja.IsEnemy(other))
                    continue;
                float distance = GetOffset(_ninja.Position, other.Position).Length();
                if (distance < nearestDistance)
                {
                    nearest = other;
                    nearestDistance = distance;
                }
            }
            return nearest;
        }

        // Goes for the enemy's nearest lantern from above (the ninja bursts it by landing on it), or for the enemy
        // itself once it has none; attacks and throws what it holds when the enemy is in reach.
        private Vector2 GetChaseTarget(Ninja enemy)
        {
            Vector2 position = _ninja.Position;
            Vector2 lookAhead = enemy.Velocity * _parameters.EnemyLookAheadTime * _aptitude;
            AbstractLantern lantern = null;
            float lanternDistance = float.MaxValue;
            foreach (AbstractLantern candidate in _context.GameEntities.GetEntities<AbstractLantern>())
            {
                if (candidate.Owner != enemy)
                    continue;
                float distance = GetOffset(position, candidate.BodyPosition).Length();
                if (distance < lanternDistance)
                {
                    lantern = candidate;
                    lanternDistance = distance;
                }
            }

            Vector2 target;
            Vector2 toEnemy = GetOffset(position, enemy.Position + lookAhead);
            NinjaParameters.CollisionVolumeParameters volume = _ninjaParameters.CollisionVolume;
            if (lantern != null)
            {
                target = lantern.BodyPosition + lookAhead;
                Vector2 offset = GetOffset(position, target);
                if (Math.Abs(offset.X) > volume.Width || offset.Y < volume.Height / 2f)
                    target.Y -= volume.Height;
            }
            else
            {
                target = enemy.Position + lookAhead - new Vector2((toEnemy.X < 0f ? -1f : 1f) * volume.Width * 1.5f, 0f);
            }

            // Strikes when the enemy is within the fan ahead, turning to face it first.
            float distanceToEnemy = toEnemy.Length();
            if (distanceToEnemy <= _parameters.LookAheadFanLength && distanceToEnemy > 0f
                && Math.Atan2(Math.Abs(toEnemy.Y), Math.Abs(toEnemy.X)) <= _parameters.LookAheadFanAngle)
            {
                float side = Math.Sign(toEnemy.X);
                if (side == (_ninja.CurrentFacingDirection == FacingDirection.Left ? -1f : 1f))
                {
                    if (_ninja.State != NinjaState.Attacking)
                        _ninja.Attack();
                }
                else
                {
                    _facingRequest = side;
                }
            }
            if (_ninja.OnDemandPowerupType.HasValue && distanceToEnemy > 0f)
            {
                float fraction;
                Vector2 normal;
                Vector2 from = position;
                Vector2 to = position + toEnemy;
                DrawLine(ref from, ref to, Color.Red);
                if (NavigationGraph.CastRay(_context.World, from, to, out fraction, out normal) == null)
                {
                    _ninja.AimDirection = toEnemy / distanceToEnemy;
                    _ninja.UsePowerup();
                }
            }
            return target;
        }

        private bool TryGetStrayLanternTarget(float elapsedSeconds, out Vector2 target)
        {
            target = Vector2.Zero;
            if (_ninja.LanternCount >= UsefulLanternCount)
                return false;
            AbstractLantern nearest = null;
            float nearestDistance = GetAwareness(_parameters.StrayLanternAwarenessRadius);
            foreach (AbstractLantern lantern in _context.GameEntities.GetEntities<AbstractLantern>())
            {
                if (lantern.Owner != null)
                    continue;
                float distance = GetOffset(_ninja.Position, lantern.BodyPosition).Length();
                if (distance < nearestDistance)
                {
                    nearest = lantern;
                    nearestDistance = distance;
                }
            }
            if (nearest == null)
            {
                _strayLantern = null;
                return false;
            }
            Vector2 velocity = nearest == _strayLantern && elapsedSeconds > 0f
                ? GetOffset(_strayLanternPreviousPosition, nearest.BodyPosition) / elapsedSeconds
                : Vector2.Zero;
            _strayLantern = nearest;
            _strayLanternPreviousPosition = nearest.BodyPosition;
            target = nearest.BodyPosition + velocity * _parameters.StrayLanternLookAheadTime * _aptitude;
            return true;
        }

        // Drifts along a heading that wanders a little each second, turned back down near the sky and up near the ocean.
        private Vector2 GetWanderTarget(float elapsedSeconds)
        {
            AIPlayerParameters.WonderingParameters wandering = _parameters.Wondering;
            Vector2 position = _ninja.Position;
            _wanderAngle += (float)(_random.NextDouble() * 2.0 - 1.0) * wandering.MaxAngleDeviationPerSecond * elapsedSeconds;
            float sin = (float)Math.Sin(_wanderAngle);
            if (position.Y < Ceiling && sin < 0f)
                _wanderAngle = _random.NextFloat(wandering.MinAngleOnSkyContact, wandering.MaxAngleOnSkyContact);
            else if (position.Y > Floor && sin > 0f)
                _wanderAngle = _random.NextFloat(wandering.MinAngleOnOceanContact, wandering.MaxAngleOnOceanContact);
            return position + new Vector2((float)Math.Cos(_wanderAngle), (float)Math.Sin(_wanderAngle)) * _parameters.Navigation.MaxLookAheadDistance;
        }

        // The highest point the player flies to: MinSkyDistance below the sky, and no higher than the level's MinAiAltitude.
        private float Ceiling
        {
            get
            {
                float ceiling = GameConstants.WorldBoundaries.North + _parameters.Wondering.MinSkyDistance;
                return Math.Max(ceiling, _context.LevelTemplate.Campaign.MinAiAltitude ?? ceiling);
            }
        }

        // The lowest point the player flies to: MinOceanDistance above the ocean, and no lower than the level's MaxAiAltitude.
        private float Floor
        {
            get
            {
                float floor = NavigationGraph.WorldHeight;
                foreach (Ocean ocean in _context.GameEntities.GetEntities<Ocean>())
                    floor = Math.Min(floor, ocean.Altitude - _parameters.Wondering.MinOceanDistance);
                return Math.Min(floor, _context.LevelTemplate.Campaign.MaxAiAltitude ?? floor);
            }
        }

        private void KeepWithinAltitudes(ref Vector2 target)
        {
            float top = Ceiling;
            float bottom = Floor;
            target.Y = top < bottom ? MathHelper.Clamp(target.Y, top, bottom) : (top + bottom) / 2f;
        }

        // The next point to head for: the target itself when nothing stands in the way, else the next node of a
        // path through the navigation graph.
        private Vector2 GetWaypoint(Vector2 position, Vector2 target)
        {
            NavigationGraph graph = _context.NavigationGraph;
            Vector2 end = position + GetOffset(position, target);
            float fraction;
            Vector2 normal;
            if (graph == null || graph.NodeCount == 0 || NavigationGraph.CastRay(_context.World, position, end, out fraction, out normal) == null)
            {
                _path.Clear();
                return target;
            }
            if (_path.Count == 0 || _timeSincePathSearch >= PathSearchPeriod)
            {
                _timeSincePathSearch = 0f;
                Vector2 wrappedTarget = new Vector2(MathUtils.Wrap(target.X, 0f, NavigationGraph.WorldWidth), target.Y);
                graph.FindPath(graph.GetNearestNode(position), graph.GetNearestNode(wrappedTarget), _path);
            }
            float reached = _parameters.Navigation.MinLookAheadDistance;
            while (_path.Count > 1
                && (GetOffset(position, _path[0].Position).Length() < reached
                    || NavigationGraph.CastRay(_context.World, position, position + GetOffset(position, _path[1].Position), out fraction, out normal) == null))
                _path.RemoveAt(0);
            for (int i = 1; i < _path.Count; ++i)
            {
                Vector2 from = _path[i - 1].Position;
                Vector2 to = _path[i].Position;
                DrawLine(ref from, ref to, Color.Green);
            }
            return _path.Count > 0 ? _path[0].Position : target;
        }

        // A push away from the obstacles that the look-ahead ray and the fan of rays around the heading find within
        // keep-away distance (further for hazards); the faster the ninja, the further it looks.
        private Vector2 GetAvoidance(Vector2 position, Vector2 heading)
        {
            AIPlayerParameters.NavigationParameters navigation = _parameters.Navigation;
            float speedFactor = MathHelper.Clamp(_ninja.Velocity.Length() / _ninjaParameters.Motion.MaxHorizontalFlightSpeed, 0f, 1f);
            float lookAhead = MathHelper.Lerp(navigation.MinLookAheadDistance, navigation.MaxLookAheadDistance, speedFactor);
            float keepAway = MathHelper.Lerp(navigation.MinKeepAwayDistance, navigation.MaxKeepAwayDistance, speedFactor);
            float fanLength = MathHelper.Lerp(navigation.MinFanRayLength, navigation.MaxFanRayLength, speedFactor);
            float hazardKeepAway = Math.Max(keepAway * navigation.HazardKeepAwayDistanceFactor, _parameters.HazardKeepAwayDistance);
            float headingAngle = (float)Math.Atan2(heading.Y, heading.X);
            Vector2 avoidance = Vector2.Zero;
            for (int i = -1; i < FanRayCount; ++i)
            {
                float angle = i < 0 ? 0f : MathHelper.Lerp(navigation.StartFanRayAngle, navigation.EndFanRayAngle, i / (float)(FanRayCount - 1));
                float length = i < 0 ? lookAhead : fanLength;
                Vector2 end = position + new Vector2((float)Math.Cos(headingAngle + angle), (float)Math.Sin(headingAngle + angle)) * length;
                DrawLine(ref position, ref end, Color.White);
                float fraction;
                Vector2 normal;
                Fixture hit = NavigationGraph.CastRay(_context.World, position, end, out fraction, out normal);
                if (hit == null)
                    continue;
                float distance = fraction * length;
                bool hazard = NavigationGraph.IsHazard(hit);
                if (hazard && distance > GetAwareness(_parameters.HazardAwarenessRadius))
                    continue;
                float keep = hazard ? hazardKeepAway : keepAway;
                if (distance < keep)
                    avoidance += normal * (keep - distance) / keep;
            }
            return avoidance;
        }

        private void MoveTowards(Vector2 targetPosition, float elapsedSeconds)
        {
            MoveTowards(ref targetPosition, elapsedSeconds);
        }

        // Steers towards the target: left/right input (turning no sooner than MinTimeBetweenDirectionChanges), flapping
        // to climb or hold altitude, letting the lanterns' slow descent take it down.
        private void MoveTowards(ref Vector2 targetPosition, float elapsedSeconds)
        {
            Vector2 position = _ninja.Position;
            Vector2 offset = GetOffset(position, GetWaypoint(position, targetPosition));
            Vector2 direction = offset == Vector2.Zero ? Vector2.Zero : Vector2.Normalize(offset);
            Vector2 heading = _ninja.Velocity.LengthSquared() > 0.01f ? Vector2.Normalize(_ninja.Velocity) : direction;
            if (heading != Vector2.Zero)
                direction += GetAvoidance(position, heading);

            // Hanging still short of the waypoint (e.g. lanterns caught over a platform's edge): back away for a second.
            if (_ninja.State == NinjaState.Flying && _ninja.Velocity.LengthSquared() < 0.04f && offset.LengthSquared() > 1f)
                _stuckTime += elapsedSeconds;
            else
                _stuckTime = 0f;
            if (_stuckTime > 1f)
            {
                _stuckTime = 0f;
                _escapeTimeLeft = 1f;
                _escapeDirection = direction.X > 0f ? -1f : 1f;
            }
            if (_escapeTimeLeft > 0f)
            {
                _escapeTimeLeft -= elapsedSeconds;
                _movement = _escapeDirection;
                _ninja.Move(_movement);
                return;
            }

            float movement = Math.Abs(direction.X) < 0.1f ? 0f : Math.Sign(direction.X);
            if (movement == 0f)
                _movement = 0f;
            else if (movement != _movement && _timeSinceDirectionChange >= _parameters.Movement.MinTimeBetweenDirectionChanges)
            {
                if (_movement != 0f)
                    _timeSinceDirectionChange = 0f;
                _movement = movement;
            }
            if (_facingRequest != 0f)
                _movement = _facingRequest;
            _ninja.Move(_movement * MathHelper.Clamp(Math.Abs(offset.X), 0.25f, 1f));

            float verticalSpeed = _ninja.Velocity.Y;
            switch (_ninja.State)
            {
                case NinjaState.Walking:
                    if (direction.Y < -0.3f || Math.Abs(offset.X) > _parameters.Navigation.MaxLookAheadDistance)
                        TryNinjaJump();
                    break;
                case NinjaState.Flying:
                    NinjaParameters.MotionParameters motion = _ninjaParameters.Motion;
                    if ((direction.Y < -0.3f && verticalSpeed > -motion.MaxAscendFlightSpeed * 0.2f)
                        || (direction.Y < 0.3f && verticalSpeed > motion.MaxDescendFlightSpeed * 0.4f)
                        || (_ninja.LanternCount == 0 && verticalSpeed > 0f))
                        TryNinjaJump();
                    break;
            }
        }

        public override void PostWorldStepUpdate(float elapsedSeconds) { }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _ninja != null)
            {
                _ninja.Disposing -= ninja_Disposing;
                _ninja.StateChanged -= ninja_StateChanged;
            }
            base.Dispose(disposing);
        }

        static AIPlayer() { _random = new Random(); }
    }
}
