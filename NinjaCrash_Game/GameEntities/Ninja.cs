/*
 * Player character built on one dynamic physics body and a state machine of shared, stateless
 * state objects (walking, flying, attacking, kite-chuting, building a lantern, dead) that forward
 * each event to Ninja methods named after the state. Controllers set one-step intent flags through
 * Move, Jump, Attack, UsePowerup and ReleaseLanterns. PreWorldStepUpdate saves the previous
 * record, lets the state consume the flags and clears them; PostWorldStepUpdate records the body's
 * new position, velocity and lantern count; PreSceneDrawUpdate syncs the sprites. Contacts arrive
 * in body_OnCollision and are routed by the other object's type, and every death goes through
 * SetState_Dead, which raises Killed.
 */
using System;
using System.Collections.Generic;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using NinjaCrash.Game.GameEntities.Effects;
using NinjaCrash.Game.GameEntities.Hazards;
using NinjaCrash.Game.GameEntities.Projectiles;
using NinjaCrash.Templates;
using NinjaCrash.Templates.Parameters;
using NinjaCrash.Templates.Video;
using NinjaCrash.Time;
using NinjaCrash.Video;

namespace NinjaCrash.Game.GameEntities
{
    /// <summary>
    /// A Ninja entity.
    /// </summary>
    internal sealed partial class Ninja : IWorldWrappingGameEntity
    {
        public static partial class Animations
        {
            /// <summary>
            /// Animation ids passed to the sprite's Play and compared with its CurrentAnimation.
            /// </summary>
            static  Animations()
            {
                Stand = new StringId("stand");
                Run = new StringId("run");
                Glide = new StringId("glide");
                FlapLight = new StringId("flaplight");
                FlapStrong = new StringId("flapstrong");
                Slash = new StringId("slash");
                Fall_Alive = new StringId("fall_alive");
                Crash_Alive = new StringId("crash_alive");
                Kick = new StringId("kick");
                Build = new StringId("build");
                Throw_Air = new StringId("throw_air");
                Throw_Ground = new StringId("throw_ground");
                Fall_Dead = new StringId("fall_dead");
                Crash_Dead = new StringId("crash_dead");
                Win = new StringId("win");
                Burn = new StringId("burn");
                Prick = new StringId("prick");
            }
        }

        private static partial class KiteChuteAnimations
        {
            /// <summary>
            /// RetractKiteChute replays Expand rather than using a separate retract animation.
            /// </summary>
            static KiteChuteAnimations()
            {
                Expand = new StringId("expand");
                Deployed = new StringId("deployed");
            }
        }

        public const string ParametersAssetName = "parameters\\ninja";
        /// <summary>
        /// Shared by every ninja; a state keeps no data of its own and receives the ninja on each
        /// call.
        /// </summary>
        private static readonly AbstractState State_Walking;
        private static readonly AbstractState State_Flying;
        private static readonly AbstractState State_Attacking;
        private static readonly AbstractState State_KiteChuting;
        private static readonly AbstractState State_Dead;
        private static readonly AbstractState State_BuildingLantern;

        private readonly GameContext _context;
        private readonly int _characterIndex;
        private readonly int _initialLanternCount;
        private int _team;
        private AbstractState _state;
        /// <summary>
        /// Who knocked this ninja down and with what, credited if the ninja later crashes or
        /// touches a hazard; cleared by landing, by collecting a lantern in flight, and on respawn.
        /// </summary>
        private Ninja _attacker;
        private IProjectile _attackedWith;
        private float _movementSpeed;
        /// <summary>
        /// Stick input, clamped to [-1, 1] by Move.
        /// </summary>
        private float _movement;
        /// <summary>
        /// Intent flags are set by input calls and cleared at the end of each PreWorldStepUpdate,
        /// so a press lasts one update.
        /// </summary>
        private bool _jump;
        private bool _attack;
        private bool _releaseLanterns;
        private bool _showPrompts;
        private bool _canCollectPowerups;
        private bool _immuneToOcean;
        private bool _immuneToArrowStorm;
        /// <summary>
        /// Makes the Fall sound play once per fall; reset when walking begins and when flight ends
        /// for anything but an attack.
        /// </summary>
        private bool _fallingAlarmSounded;
        /// <summary>
        /// True while post-respawn or spirit-shield invincibility lasts; Die, projectiles, arrows
        /// and most hazards check it.
        /// </summary>
        private bool _respawning;
        private bool _disposed;
        /// <summary>
        /// Seconds since the last flap or jump, used to limit emergency flaps.
        /// </summary>
        private float _timeSinceLastFlap;

        public bool IsImmuneToOcean
        {
            get { return _immuneToOcean; }
            set { _immuneToOcean = value; }
        }

        public bool IsImmuneToArrowStorm
        {
            get { return _immuneToArrowStorm; }
            set { _immuneToArrowStorm = value; }
        }

        void SetAttacker(Ninja attacker, IProjectile attackedWith)
        {
            _attacker = attacker;
            _attackedWith = attackedWith;
        }

        void ClearAttacker()
        {
            SetAttacker(null, null);
        }

        private void CreateLantern()
        {
            CreateLantern(false);
        }

        public int CharacterIndex
        {
            get { return _characterIndex; }
        }

        public bool ShowPrompts
        {
            get { return _showPrompts; }
            set { _showPrompts = value; }
        }

        public bool CanCollectPowerups
        {
            get { return _canCollectPowerups; }
            set { _canCollectPowerups = value; }
        }

        public float Mass
        {
            get { return _body.Mass; }
        }

        public int Team
        {
            get { return _team; }
            set { _team = value; }
        }

        public bool Winner { get; set; }

        public bool IsRespawning
        {
            get { return _respawning; }
        }

        public object UserData { get; set; }

        /// <summary>
        /// Position and velocity come from the recorded state, refreshed after each world step, not
        /// live from the body.
        /// </summary>
        public Vector2 Position
        {
            get { return _currentState.Position; }
        }

        public Vector2 PreviousVelocity
        {
            get { return _previousState.Velocity; }
        }

        public Vector2 Velocity
        {
            get { return _currentState.Velocity; }
        }

        public Vector2 PreviousPosition
        {
            get { return _previousState.Position; }
        }

        public FacingDirection CurrentFacingDirection
        {
            get { return _currentState.FacingDirection; }
        }

        public FacingDirection PreviousFacingDirection
        {
            get { return _previousState.FacingDirection; }
        }

        public NinjaState State
        {
            get { return _currentState.State; }
        }

        public NinjaState PreviousState
        {
            get { return _previousState.State; }
        }

        private void OnHardImpact()
        {
            if (HardImpact != null)
                HardImpact(this);
        }

        public PowerupType? OnDemandPowerupType
        {
            get { return _inventory.OnDemandPowerup; }
        }

        public PowerupType? AutoActivatePowerupType
        {
            get { return _inventory.AutoActivatePowerup; }
        }

        private bool Visible
        {
            get { return _sprite.Visible; }
            set { _sprite.Visible = value; }
        }

        private void ToggleVisibility()
        {
            Visible = !Visible;
        }

        public bool Pricked { get; private set; }

        public bool Burning { get; private set; }

        public float Movement
        {
            get { return _movement; }
        }

        public Vector2 AimDirection
        {
            get { return _aimDirection; }
            set { _aimDirection = value; }
        }

        public void Jump() { _jump = true; }

        public void Attack() { _attack = true; }

        public void ReleaseLanterns() { _releaseLanterns = true; }

        /// <summary>
        /// Also reached from airborne states through AirborneState_OnOceanContact; the death is
        /// credited to the recorded attacker.
        /// </summary>
        private void GroundedState_OnOceanContact(
            Ocean ocean)
        {
            // Kill ninja regardless of whether or not they have a kite chute.
            if (!_immuneToOcean)
                SetState_Dead(NinjaKilledEventArgs.FromHazard(HazardType.Ocean, _attacker, _attackedWith));
        }

        /// <summary>
        /// These entry points dispatch through the current state, so the same hit differs by state:
        /// DeadState ignores arrows, projectiles and further deaths.
        /// </summary>
        public void TakeEnemyAttack(Ninja attackedBy)
        {
            _state.OnAttackedByEnemy(this, attackedBy);
        }

        public void TakeTenguAttack(TenguSpirit tengu)
        {
            _state.OnAttackedByTengu(this, tengu);
        }

        public void TakeArrowHit()
        {
            _state.OnHitByArrow(this);
        }

        /// <summary>
        /// Reached only from AttackingState, since Flying and KiteChuting override lantern
        /// collection; it retracts a chute that is expanding or deployed.
        /// </summary>
        private void AirborneState_OnLanternCollected()
        {
            if (_inventory.KiteChute.State != KiteChuteState.NotInUse)
                RetractKiteChute();
        }

        /// <summary>
        /// In flight, collecting a lantern clears the blame and leaves any chute as it is.
        /// </summary>
        private void FlyingState_OnLanternCollected()
        {
            ClearAttacker();
        }

        private void OnFlappedArms(bool emergency)
        {
            if (FlappedArms != null)
                FlappedArms(this, emergency);
        }

        /// <summary>
        /// Collecting a lantern ends the glide: the chute retracts, the blame clears and normal
        /// flight resumes.
        /// </summary>
        private void KiteChutingState_OnLanternCollected()
        {
            RetractKiteChute();
            ClearAttacker();
            SetState_Flying();
        }

        /// <summary>
        /// PowerupUsed fires first, then DefensivePowerupUsed with whoever triggered it, which may
        /// be null.
        /// </summary>
        private void OnDefensivePowerupUsed(
            PowerupType powerup,
            Ninja triggeredBy)
        {
            PowerupUsed?.Invoke(this, powerup);
            if (DefensivePowerupUsed != null)
                DefensivePowerupUsed(this, powerup, triggeredBy);
        }

        public bool IsDisposed
        {
            get { return _disposed; }
        }

        /// <summary>
        /// When the swing ends, a fully deployed chute returns the ninja to kite-chuting; any other
        /// chute state goes to flying.
        /// </summary>
        private void AttackingState_Update(
            float elapsedSeconds)
        {
            if (_sprite.IsAnimationFinished())
            {
                if (_inventory.KiteChute.State == KiteChuteState.Deployed)
                    SetState_KiteChuting();
                else
                    SetState_Flying();
            }
        }

        /// <summary>
        /// Undoes what building changed: normal playback speed and no prompt.
        /// </summary>
        private void BuildingLanternState_ChangingTo(
            AbstractState state)
        {
            _sprite.PlaybackRate = 1.0f;
            _lanternBuildPrompt.Visible = false;
        }

        /// <summary>
        /// Skips the respawn, withdrawal and shield checks in Die; DeadState ignores it.
        /// </summary>
        public void DieUnconditionally()
        {
            ClearAttacker();
            _state.DieUnconditionally(this);
        }

        public bool IsDead
        {
            get { return _state.Classification == NinjaState.Dead; }
        }

        public int PreviousLanternCount
        {
            get { return _previousState.LanternCount; }
        }

        /// <summary>
        /// Event surface of the state machine. Bool results are collision acceptance for the
        /// physics engine; the defaults accept platform contacts and ignore every other event.
        /// </summary>
        private abstract class AbstractState
        {
            public abstract NinjaState Classification { get; }

            public abstract bool OnHitByProjectile(
                Ninja ninja,
                IProjectile projectile);

            public abstract void OnHitByArrow(
                Ninja ninja);

            public abstract void DieUnconditionally(
                Ninja ninja);

            public virtual void Update(
                Ninja ninja,
                float elapsedSeconds)
            { }

            public virtual void OnPlatformSeparation(
                Ninja ninja,
                FloatingPlatform platform)
            { }

            public virtual bool OnPlatformCollision(
                Ninja ninja,
                Fixture f1,
                Fixture f2,
                Contact contact)
            {
                return true;
            }

            public virtual void OnEnemyContact(
                Ninja ninja,
                Ninja enemy)
            { }

            public virtual void OnAttackedByEnemy(
                Ninja ninja,
                Ninja enemy)
            { }

            public virtual void OnAttackedByTengu(
                Ninja ninja,
                TenguSpirit tengu)
            { }

            public virtual void OnEnemyLanternContact(
                Ninja ninja,
                Ninja enemy,
                ILantern lantern)
            { }

            public virtual void OnOceanContact(
                Ninja ninja,
                Ocean ocean)
            { }

            public virtual bool OnHazardContact(
                Ninja ninja,
                IHazard hazard)
            {
                return true;
            }

            public virtual void OnLanternCollected(
                Ninja ninja)
            { }

            public virtual void OnLanternDestroyed(
                Ninja ninja,
                Ninja destroyedBy,
                IProjectile destroyedWith)
            { }

            public virtual void ChangingTo(
                Ninja ninja,
                AbstractState state)
            { }
        }

        /// <summary>
        /// On the ground: leaving the last platform starts flight, and attacks, arrows, ocean and
        /// unconditional death forward to the grounded handlers. Enemy and enemy-lantern contacts
        /// are ignored.
        /// </summary>
        private abstract class GroundedState : AbstractState
        {
            public override void OnOceanContact(
                Ninja ninja,
                Ocean ocean)
            {
                ninja.GroundedState_OnOceanContact(ocean);
            }

            public override void OnPlatformSeparation(
                Ninja ninja,
                FloatingPlatform platform)
            {
                ninja.SetState_Flying();
            }

            public override void OnAttackedByEnemy(
                Ninja ninja,
                Ninja enemy)
            {
                ninja.GroundedState_OnAttackedByEnemy(enemy);
            }

            public override void OnAttackedByTengu(
                Ninja ninja,
                TenguSpirit tengu)
            {
                ninja.GroundedState_OnAttackedByTengu(tengu);
            }

            public override void OnHitByArrow(
                Ninja ninja)
            {
                ninja.GroundedState_OnHitByArrow();
            }

            public override void DieUnconditionally(
                Ninja ninja)
            {
                ninja.GroundedState_DieUnconditionally();
            }

            public override bool OnPlatformCollision(
                Ninja ninja,
                Fixture f1,
                Fixture f2,
                Contact contact)
            {
                return ninja.GroundedState_OnPlatformCollision(f1, f2, contact);
            }

            public override bool OnHitByProjectile(Ninja ninja, IProjectile projectile) => ninja.AliveState_OnHitByProjectile(projectile);
        }

        /// <summary>
        /// In the air: adds enemy-lantern stomping, bump sounds, landing checks on platform contact
        /// and blame for destroyed lanterns.
        /// </summary>
        private abstract class AirborneState : AbstractState
        {
            public override void OnOceanContact(
                Ninja ninja,
                Ocean ocean)
            {
                ninja.AirborneState_OnOceanContact(ocean);
            }

            public override void OnEnemyLanternContact(
                Ninja ninja,
                Ninja enemy,
                ILantern lantern)
            {
                ninja.AirborneState_OnEnemyLanternContact(enemy, lantern);
            }

            public override void OnEnemyContact(
                Ninja ninja,
                Ninja enemy)
            {
                ninja.AirborneState_OnEnemyContact(enemy);
            }

            public override void OnAttackedByEnemy(
                Ninja ninja,
                Ninja enemy)
            {
                ninja.AirborneState_OnAttackedByEnemy(enemy);
            }

            public override void OnAttackedByTengu(
                Ninja ninja,
                TenguSpirit tengu)
            {
                ninja.AirborneState_OnAttackedByTengu(tengu);
            }

            public override bool OnPlatformCollision(
                Ninja ninja,
                Fixture f1,
                Fixture f2,
                Contact contact)
            {
                return ninja.AirborneState_OnPlatformCollision(f1, f2, contact);
            }

            public override void OnLanternCollected(
                Ninja ninja)
            {
                ninja.AirborneState_OnLanternCollected();
            }

            public override void OnLanternDestroyed(
                Ninja ninja,
                Ninja destroyedBy,
                IProjectile destroyedWith)
            {
                ninja.AirborneState_OnLanternDestroyed(destroyedBy, destroyedWith);
            }

            public override void OnHitByArrow(
                Ninja ninja)
            {
                ninja.AirborneState_OnHitByArrow();
            }

            public override void DieUnconditionally(
                Ninja ninja)
            {
                ninja.AirborneState_DieUnconditionally();
            }

            public override bool OnHitByProjectile(Ninja ninja, IProjectile projectile) => ninja.AliveState_OnHitByProjectile(projectile);
        }

        /// <summary>
        /// Walking update handles movement, lantern building, jumps and ground actions.
        /// </summary>
        private sealed class WalkingState : GroundedState
        {
            public override NinjaState Classification
            {
                get { return NinjaState.Walking; }
            }

            public override void Update(
                Ninja ninja,
                float elapsedSeconds)
            {
                ninja.WalkingState_Update(elapsedSeconds);
            }

            public override void ChangingTo(
                Ninja ninja,
                AbstractState state)
            {
                ninja.WalkingState_ChangingTo(state);
            }
        }

        /// <summary>
        /// Leaving this state for anything but Attacking retracts the chute.
        /// </summary>
        private sealed class KiteChutingState : AirborneState
        {
            public override NinjaState Classification
            {
                get { return NinjaState.KiteChuting; }
            }

            public override void Update(
                Ninja ninja,
                float elapsedSeconds)
            {
                ninja.KiteChutingState_Update(elapsedSeconds);
            }

            public override void OnLanternCollected(
                Ninja ninja)
            {
                ninja.KiteChutingState_OnLanternCollected();
            }

            public override void ChangingTo(
                Ninja ninja,
                AbstractState state)
            {
                ninja.KiteChutingState_ChangingTo(state);
            }
        }

        /// <summary>
        /// Platform contact may land or crash whatever the chute state.
        /// </summary>
        private sealed class FlyingState : AirborneState
        {
            public override NinjaState Classification
            {
                get { return NinjaState.Flying; }
            }

            public override void Update(
                Ninja ninja,
                float elapsedSeconds)
            {
                ninja.FlyingState_Update(elapsedSeconds);
            }

            public override void ChangingTo(
                Ninja ninja,
                AbstractState state)
            {
                ninja.FlyingState_ChangingTo(state);
            }

            public override void OnLanternCollected(
                Ninja ninja)
            {
                ninja.FlyingState_OnLanternCollected();
            }

            public override bool OnPlatformCollision(
                Ninja ninja,
                Fixture f1,
                Fixture f2,
                Contact contact)
            {
                return ninja.FlyingState_OnPlatformCollision(f1, f2, contact);
            }
        }

        /// <summary>
        /// The corpse still reacts to platforms for its crash animation and to ocean for sinking,
        /// but no hit or death affects it.
        /// </summary>
        private sealed class DeadState : AbstractState
        {
            public override NinjaState Classification
            {
                get { return NinjaState.Dead; }
            }

            public override void Update(
                Ninja ninja,
                float elapsedSeconds)
            {
                ninja.DeadState_Update(elapsedSeconds);
            }

            public override void OnPlatformSeparation(
                Ninja ninja,
                FloatingPlatform platform)
            {
                ninja.DeadState_OnPlatformSeparation(platform);
            }

            public override bool OnPlatformCollision(
                Ninja ninja,
                Fixture f1,
                Fixture f2,
                Contact contact)
            {
                return ninja.DeadState_OnPlatformCollision(f1, f2, contact);
            }

            public override bool OnHitByProjectile(
                Ninja ninja,
                IProjectile projectile)
            {
                return false;
            }

            public override void OnHitByArrow(
                Ninja ninja)
            { }

            public override void DieUnconditionally(
                Ninja ninja)
            { }

            public override void OnOceanContact(
                Ninja ninja,
                Ocean ocean)
            {
                ninja.DeadState_OnOceanContact(ocean);
            }
        }

        /// <summary>
        /// Airborne, but bumping enemies or their lanterns does nothing while the swing plays.
        /// </summary>
        private sealed class AttackingState : AirborneState
        {
            public override NinjaState Classification
            {
                get { return NinjaState.Attacking; }
            }

            public override void Update(
                Ninja ninja,
                float elapsedSeconds)
            {
                ninja.AttackingState_Update(elapsedSeconds);
            }

            public override void OnEnemyLanternContact(
                Ninja ninja,
                Ninja enemy,
                ILantern lantern)
            { }

            public override void OnEnemyContact(
                Ninja ninja,
                Ninja enemy)
            { }
        }

        /// <summary>
        /// Grounded, so an attack or arrow during building is handled like walking.
        /// </summary>
        private sealed class BuildingLanternState : GroundedState
        {
            public override NinjaState Classification
            {
                get { return NinjaState.BuildingLantern; }
            }

            public override void Update(
                Ninja ninja,
                float elapsedSeconds)
            {
                ninja.BuildingLanternState_Update(elapsedSeconds);
            }

            public override void ChangingTo(
                Ninja ninja,
                AbstractState state)
            {
                base.ChangingTo(ninja, state);
                ninja.BuildingLanternState_ChangingTo(state);
            }
        }

        /// <summary>
        /// Cycle NotInUse, Expanding, Deployed, Retracting, then NotInUse again when the retract
        /// animation ends in PreSceneDrawUpdate.
        /// </summary>
        private enum KiteChuteState
        {
            NotInUse,
            Expanding,
            Deployed,
            Retracting,
        }

        public static partial class Animations
        {
            public static readonly StringId Stand, Run, Glide, FlapLight, FlapStrong, Slash, Fall_Alive, Crash_Alive, Kick, Build,
                Throw_Air, Throw_Ground, Fall_Dead, Crash_Dead, Win, Burn, Prick;
        }

        private static partial class KiteChuteAnimations
        {
            public static readonly StringId Expand, Deployed;
        }

        /// <summary>
        /// Copied to _previousState at the start of each PreWorldStepUpdate, so the Previous*
        /// properties describe the last step.
        /// </summary>
        private struct StateRecord
        {
            public Vector2 Position, Velocity;
            public FacingDirection FacingDirection;
            public NinjaState State;
            public int LanternCount;
        }

        private sealed class KiteChute
        {
            public KiteChuteState State;
            public SpriteInstance Sprite;
            /// <summary>
            /// Chute sprite rotation, eased toward the stick direction while gliding.
            /// </summary>
            public float Tilt;
        }

        private sealed class Inventory
        {
            /// <summary>
            /// OnDemandPowerup is thrown with the powerup button; AutoActivatePowerup holds a kite
            /// chute or spirit shield that triggers itself.
            /// </summary>
            public PowerupType? OnDemandPowerup, AutoActivatePowerup;
            public readonly KiteChute KiteChute = new();
        }

        private readonly Inventory _inventory = new();
        private readonly List<AbstractLantern> _lanterns = new();
        /// <summary>
        /// Current contact for each platform fixture touched; non-empty means standing or lying on
        /// something.
        /// </summary>
        private readonly Dictionary<Fixture, Contact> _platformContacts = new();
        private NinjaParameters _parameters;
        private Body _body;
        private StateRecord _currentState, _previousState;
        private SpriteInstance _sprite;
        private Renderable _lanternBuildPrompt, _aimArrow;
        private Vector2 _aimDirection;
        /// <summary>
        /// _sinking hides the ninja and disables the body after the next world step; _withdrawn
        /// keeps the ninja out of play until Respawn.
        /// </summary>
        private bool _usePowerup, _sinking, _withdrawn;
        /// <summary>
        /// Progress toward the next lantern; it reaches 1 per lantern.
        /// </summary>
        private float _buildProgress;
        /// <summary>
        /// Seconds since the last jump press while building.
        /// </summary>
        private float _timeSinceBuildPress;
        /// <summary>
        /// Seconds of stun left after a hard landing without lanterns.
        /// </summary>
        private float _crashTimeRemaining;
        private float _speedBoostTimeRemaining;
        private float _invincibilityTimeRemaining;

        public event NinjaKilledEventHandler Killed;
        public event Action<Ninja> HardImpact;
        public event Action<Ninja> Disposing;
        public event Action<Ninja> LanternCollected;
        public event Action<Ninja> LanternBuilt;
        public event Action<Ninja, bool> FlappedArms;
        public event Action<Ninja, PowerupType, Ninja> DefensivePowerupUsed;
        public event Action<Ninja, NinjaState, NinjaState> StateChanged;
        public event Action<Ninja, PowerupType> PowerupCollected, PowerupUsed;

        static Ninja()
        {
            State_Walking = new WalkingState();
            State_Flying = new FlyingState();
            State_Attacking = new AttackingState();
            State_KiteChuting = new KiteChutingState();
            State_Dead = new DeadState();
            State_BuildingLantern = new BuildingLanternState();
        }

        /// <summary>
        /// Starts in flight; the body, sprites and lanterns are created in Initialize, where the
        /// stored position places the body.
        /// </summary>
        public Ninja(GameContext context, int characterIndex, int team, int initialLanternCount, Vector2 position)
        {
            _context = context;
            _characterIndex = characterIndex;
            _team = team;
            _initialLanternCount = initialLanternCount;
            _currentState.Position = position;
            _currentState.FacingDirection = FacingDirection.Right;
            _state = State_Flying;
            _canCollectPowerups = true;
        }

        public int LanternCount => _lanterns.Count;
        public int MaxLanternCount => _parameters.AttachedLanterns.MaxAttached;
        public bool IsWithdrawn => _withdrawn;
        internal Body Body => _body;
        internal int LanternIndex => _parameters.Characters[_characterIndex].LanternIndex;
        /// <summary>
        /// Half the collision height above the body's centre, toward smaller Y.
        /// </summary>
        internal Vector2 LanternAnchor => _body.Position - new Vector2(0, _parameters.CollisionVolume.Height / 2);
        private float SpeedFactor => _speedBoostTimeRemaining > 0 ? _parameters.Powerups.SpeedBoost.BoostFactor : 1;
        internal int FacingSign => _currentState.FacingDirection == FacingDirection.Left ? -1 : 1;
        /// <summary>
        /// Uses the aim stick when it is longer than 0.1; otherwise aims straight ahead in the
        /// facing direction.
        /// </summary>
        private Vector2 Aim => _aimDirection.LengthSquared() > 0.01f ? Vector2.Normalize(_aimDirection) : new Vector2(FacingSign, 0);
        /// <summary>
        /// The horizontal part scales with the stick: movement 0.5 and impulse (4, -10) give (2,
        /// -10).
        /// </summary>
        private Vector2 JumpImpulse => _parameters.Motion.JumpImpulse * new Vector2(_movement, 1);
        private KiteChute Chute => _inventory.KiteChute;
        private NinjaParameters.SoundEffectsParameters Sounds => _parameters.SoundEffects;

        public void Move(float movement) => _movement = MathHelper.Clamp(movement, -1, 1);
        public void UsePowerup() => _usePowerup = true;
        /// <summary>
        /// Never oneself; teammates count only with friendly fire on.
        /// </summary>
        internal bool IsEnemy(Ninja other) => other != this && (other._team != _team || _context.FriendlyFire);
        public bool TakeProjectileHit(IProjectile projectile) => _state.OnHitByProjectile(this, projectile);
        /// <summary>
        /// The third value is true when airborne with no lanterns.
        /// </summary>
        public NinjaStateSnapshot CreateStateSnapshot() => new(State, _lanterns.Count, _state is AirborneState && _lanterns.Count == 0);

        /// <summary>
        /// Speed boost, iron lanterns and tengu spirit take effect at once and raise PowerupUsed.
        /// Iron lanterns destroy every attached lantern and make as many iron ones, so three paper
        /// lanterns become three iron. Kite chute and spirit shield replace the auto-activate slot,
        /// other types except ExtraLife replace the on-demand slot, and ExtraLife is only reported
        /// through PowerupCollected.
        /// </summary>
        public void CollectPowerup(PowerupType powerup)
        {
            PowerupCollected?.Invoke(this, powerup);
            if (powerup == PowerupType.SpeedBoost)
                _speedBoostTimeRemaining = _parameters.Powerups.SpeedBoost.Duration;
            else if (powerup == PowerupType.IronLanterns)
                for (int i = DetachLanterns(true); i > 0; i--)
                    CreateLantern(true);
            else if (powerup == PowerupType.TenguSpirit)
                _context.GameEntities.Add(new TenguSpirit(_context, this));
            else
            {
                if (powerup is PowerupType.KiteChute or PowerupType.SpiritShield)
                    _inventory.AutoActivatePowerup = powerup;
                else if (powerup != PowerupType.ExtraLife)
                    _inventory.OnDemandPowerup = powerup;
                return;
            }
            PowerupUsed?.Invoke(this, powerup);
        }

        /// <summary>
        /// Clears hazard flags, contacts and blame, puts the enabled body at position with zero
        /// velocity, enters flight, tops lanterns up to the initial count and starts invincibility.
        /// </summary>
        public void Respawn(Vector2 position)
        {
            _body.IsSensor = false;
            _withdrawn = false;
            _sinking = false;
            Burning = false;
            Pricked = false;
            _platformContacts.Clear();
            ClearAttacker();
            Visible = _body.Enabled = true;
            _body.Position = _currentState.Position = position;
            _body.LinearVelocity = _currentState.Velocity = Vector2.Zero;
            SetState_Flying();
            // Counts up from the lanterns already held, so only the shortfall is created.
            for (int i = _lanterns.Count; i < _initialLanternCount; i++)
                CreateLantern();
            StartInvincibility();
        }

        /// <summary>
        /// Destroys the lanterns and hides the ninja with its body disabled; Die and enemy
        /// targeting both skip withdrawn ninjas.
        /// </summary>
        public void Withdraw()
        {
            DetachLanterns(true);
            _withdrawn = true;
            Visible = _lanternBuildPrompt.Visible = _respawning = _body.Enabled = false;
        }

        private void StartInvincibility()
        {
            _respawning = true;
            _invincibilityTimeRemaining = _parameters.Respawn.InvincibilityPeriod;
        }

        /// <summary>
        /// The lantern starts at the ninja's recorded position, but its own Initialize moves it
        /// above the anchor because it has an owner.
        /// </summary>
        private void CreateLantern(bool iron)
        {
            AbstractLantern lantern = iron ? new IronLantern(_context, this, Position) : new PaperLantern(_context, this, Position);
            _context.GameEntities.Add(lantern);
            AttachLantern(lantern);
        }

        private void AttachLantern(AbstractLantern lantern)
        {
            lantern.Owner = this;
            lantern.LanternHit += lantern_LanternHit;
            _lanterns.Add(lantern);
        }

        private void RemoveLantern(AbstractLantern lantern)
        {
            lantern.LanternHit -= lantern_LanternHit;
            lantern.Detach();
            _lanterns.Remove(lantern);
        }

        /// <summary>
        /// Iterates a copy because RemoveLantern edits the list; with destroy set the lanterns are
        /// removed from the game, otherwise they float free. Returns how many were attached.
        /// </summary>
        private int DetachLanterns(bool destroy)
        {
            int count = _lanterns.Count;
            foreach (var lantern in _lanterns.ToArray())
            {
                RemoveLantern(lantern);
                if (destroy)
                    _context.GameEntities.Remove(lantern);
            }
            return count;
        }

        /// <summary>
        /// Blasts the ninja away from the burst point and lets the state record who was
        /// responsible.
        /// </summary>
        private void lantern_LanternHit(AbstractLantern lantern, Ninja attackedBy, IProjectile attackedWith)
        {
            RemoveLantern(lantern);
            ApplyBlast(lantern.BodyPosition, _parameters.AttachedLanterns.BurstMagnitude);
            _state.OnLanternDestroyed(this, attackedBy, attackedWith);
        }

        /// <summary>
        /// Only switches, looping, when the animation differs, so a running loop is not restarted
        /// every frame.
        /// </summary>
        private void PlayAnimation(StringId animation)
        {
            if (_sprite.CurrentAnimation != animation)
                _sprite.Play(animation, true);
        }

        private bool IsPlaying(StringId animation) => _sprite.CurrentAnimation == animation && !_sprite.IsAnimationFinished();
        private void PlaySound(SoundEffectTemplate sound) => _context.Audio.Play(sound);

        private void UpdateFacingDirection()
        {
            if (_movement != 0)
                _currentState.FacingDirection = _movement < 0 ? FacingDirection.Left : FacingDirection.Right;
        }

        /// <summary>
        /// The old state's ChangingTo sees the new state before the switch, and StateChanged
        /// reports the classification before and after.
        /// </summary>
        private void SetState(AbstractState state)
        {
            var oldState = _currentState.State;
            _state.ChangingTo(this, state);
            _state = state;
            _currentState.State = state.Classification;
            StateChanged?.Invoke(this, oldState, state.Classification);
        }

        private void SetState_Walking()
        {
            _fallingAlarmSounded = false;
            SetState(State_Walking);
            PlayAnimation(Animations.Stand);
        }

        /// <summary>
        /// Glides with lanterns, falls without them.
        /// </summary>
        private void SetState_Flying()
        {
            SetState(State_Flying);
            PlayAnimation(_lanterns.Count > 0 ? Animations.Glide : Animations.Fall_Alive);
        }

        /// <summary>
        /// A fresh deployment starts only from NotInUse or Retracting, so coming back from an
        /// attack keeps an expanding or deployed chute as it is. Starting uses up the auto-activate
        /// slot and raises the body's damping.
        /// </summary>
        private void SetState_KiteChuting()
        {
            if (Chute.State is KiteChuteState.NotInUse or KiteChuteState.Retracting)
            {
                _inventory.AutoActivatePowerup = null;
                Chute.State = KiteChuteState.Expanding;
                Chute.Tilt = 0;
                Chute.Sprite.Visible = true;
                Chute.Sprite.Play(KiteChuteAnimations.Expand, false);
                PlaySound(_parameters.Powerups.KiteChute.ExpandingSoundEffect);
                _body.LinearDamping = _parameters.Powerups.KiteChute.LinearDamping;
                OnDefensivePowerupUsed(PowerupType.KiteChute, _attacker);
            }
            SetState(State_KiteChuting);
            PlayAnimation(Animations.Glide);
        }

        /// <summary>
        /// The snapshot is taken before anything changes, so Killed handlers see the state and
        /// lantern count at the moment of death. Lanterns float free, the chute retracts,
        /// invincibility and boosts end and both powerup slots empty.
        /// </summary>
        private void SetState_Dead(NinjaKilledEventArgs e)
        {
            var priorState = CreateStateSnapshot();
            DetachLanterns(false);
            RetractKiteChute();
            _respawning = false;
            _speedBoostTimeRemaining = 0;
            _inventory.OnDemandPowerup = _inventory.AutoActivatePowerup = null;
            // Credits the projectile with the kill.
            if (e.Projectile != null)
                e.Projectile.KillCount++;
            SetState(State_Dead);
            // Burning or pricked corpses become sensors and move toward smaller Y at a fixed speed
            // instead of falling.
            if (Burning || Pricked)
            {
                PlaySound(Burning ? Sounds.Burning : Sounds.Prick);
                _sprite.Play(Burning ? Animations.Burn : Animations.Prick, true);
                _body.IsSensor = true;
                _body.LinearVelocity = new Vector2(0, -(Burning ? _parameters.Burn.VerticalSpeed : _parameters.Prick.VerticalSpeed));
            }
            else
            {
                // A crash, or touching a platform, leaves the body lying with a one-shot crash
                // animation; otherwise the falling-dead animation loops.
                bool crash = e.Cause == CauseOfDeath.Crash, lying = crash || _platformContacts.Count > 0;
                if (crash)
                {
                    PlaySound(Sounds.Crash);
                    _body.LinearVelocity = Vector2.Zero;
                }
                _sprite.Play(lying ? Animations.Crash_Dead : Animations.Fall_Dead, !lying);
                // Ocean deaths sink: PostWorldStepUpdate hides the body.
                _sinking = e.HazardType == HazardType.Ocean;
            }
            Killed?.Invoke(this, ref priorState, e);
        }

        /// <summary>
        /// Invincibility and withdrawal cancel a death first; only when both pass is the spirit
        /// shield checked, and used up, to cancel it.
        /// </summary>
        private void Die(CauseOfDeath cause, Ninja attacker, IProjectile projectile)
        {
            if (!_respawning && !_withdrawn && !UseSpiritShield(attacker))
                SetState_Dead(NinjaKilledEventArgs.Create(cause, attacker, null, projectile));
        }

        /// <summary>
        /// Consumes a held spirit shield: break effect and sound, a new invincibility period and
        /// the defensive-powerup events.
        /// </summary>
        private bool UseSpiritShield(Ninja triggeredBy)
        {
            if (_inventory.AutoActivatePowerup != PowerupType.SpiritShield)
                return false;
            _inventory.AutoActivatePowerup = null;
            _context.GameEntities.Add(new StationaryEffect(_context, _parameters.Powerups.SpiritShield.BreakEffectSprite, SceneDepth.Effects, _body.Position));
            PlaySound(_parameters.Powerups.SpiritShield.BreakSoundEffect);
            StartInvincibility();
            OnDefensivePowerupUsed(PowerupType.SpiritShield, triggeredBy);
            return true;
        }

        /// <summary>
        /// Pushes along the direction away from origin; a zero offset gives no push instead of
        /// normalizing a zero vector.
        /// </summary>
        private void ApplyBlast(Vector2 origin, float impulse)
        {
            Vector2 away = _body.Position - origin;
            if (away != Vector2.Zero)
                _body.ApplyLinearImpulse(Vector2.Normalize(away) * impulse);
        }

        /// <summary>
        /// Does nothing unless the chute is expanding or deployed; restores normal damping.
        /// </summary>
        private void RetractKiteChute()
        {
            if (Chute.State != KiteChuteState.Expanding && Chute.State != KiteChuteState.Deployed)
                return;
            Chute.State = KiteChuteState.Retracting;
            Chute.Sprite.Play(KiteChuteAnimations.Expand, false);
            _body.LinearDamping = _parameters.CollisionVolume.LinearDamping;
        }

        /// <summary>
        /// Flaps without lanterns are weaker and limited to one per EmergencyFlapPeriod; an early
        /// press only plays a soft sound. Example: period 0.5 s and a press 0.3 s after the last
        /// gives no impulse.
        /// </summary>
        private void Flap()
        {
            var motion = _parameters.Motion;
            bool emergency = _lanterns.Count == 0;
            if (emergency && _timeSinceLastFlap < motion.EmergencyFlapPeriod)
            {
                PlaySound(Sounds.FlapSoft);
                return;
            }
            _timeSinceLastFlap = 0;
            _body.ApplyLinearImpulse(JumpImpulse * (emergency ? motion.NoLanternStrengthFactor : Vector2.One));
            _sprite.Play(emergency ? Animations.FlapLight : Animations.FlapStrong, false);
            PlaySound(emergency ? Sounds.FlapLight : Sounds.FlapStrong);
            OnFlappedArms(emergency);
        }

        /// <summary>
        /// Attack takes precedence over using a powerup; returns false when neither happens, so
        /// callers can fall back to idle animations.
        /// </summary>
        private bool Act(bool airborne)
        {
            var volume = _parameters.CollisionVolume;
            // The hit box is centred one body width ahead and reaches one width and one height
            // from that point in each direction.
            Vector2 reach = Position + new Vector2(FacingSign * volume.Width, 0);
            if (_attack)
            {
                PlaySound(airborne ? Sounds.Slash : Sounds.Kick);
                foreach (var enemy in _context.GameEntities.GetEntities<Ninja>())
                    if (IsEnemy(enemy) && !enemy.IsDead && !enemy._withdrawn
                        && Math.Abs(enemy.Position.X - reach.X) <= volume.Width && Math.Abs(enemy.Position.Y - reach.Y) <= volume.Height)
                        enemy.TakeEnemyAttack(this);
            }
            else if (_usePowerup && _inventory.OnDemandPowerup != null)
                ThrowPowerup(airborne);
            else
                return false;
            // Airborne actions switch to Attacking, which returns to flight when the animation
            // ends.
            if (airborne)
                SetState(State_Attacking);
            _sprite.Play(_attack ? (airborne ? Animations.Slash : Animations.Kick) : airborne ? Animations.Throw_Air : Animations.Throw_Ground, false);
            return true;
        }

        private void ThrowPowerup(bool airborne)
        {
            var projectiles = _parameters.Projectiles;
            var powerup = _inventory.OnDemandPowerup.Value;
            var entities = _context.GameEntities;
            var bombs = airborne ? projectiles.AirborneBombs : projectiles.GroundedBombs;
            Vector2 position = _body.Position + projectiles.SpawnPositionOffset * new Vector2(FacingSign, 1);
            // DoubleKunai leaves a single Kunai behind; every other powerup is used up.
            _inventory.OnDemandPowerup = powerup == PowerupType.DoubleKunai ? PowerupType.Kunai : null;
            if (powerup is PowerupType.Kunai or PowerupType.DoubleKunai)
            {
                PlaySound(Sounds.KunaiThrow);
                entities.Add(new Kunai(_context, this, position, Aim));
            }
            else if (powerup == PowerupType.Kama)
                entities.Add(new Kama(_context, this, position, Aim));
            else if (powerup == PowerupType.Whirlriken)
                entities.Add(new Whirlriken(_context, this));
            else if (powerup == PowerupType.Fireballs)
                entities.Add(new Fireball(_context, this, position, Aim));
            else
                ThrowBomb(position, powerup == PowerupType.Bomb ? bombs.BombAngle : bombs.DoubleBombAngle1);
            // The else branch already threw the first DoubleBomb bomb at DoubleBombAngle1; this
            // adds the second.
            if (powerup == PowerupType.DoubleBomb)
                ThrowBomb(position, bombs.DoubleBombAngle2);
            PowerupUsed?.Invoke(this, powerup);
        }

        private void ThrowBomb(Vector2 position, float angle)
        {
            // The angle is measured from the facing direction toward smaller Y: 0 throws straight
            // ahead, π/2 straight up; the ninja's velocity is added.
            Vector2 velocity = new Vector2((float)Math.Cos(angle) * FacingSign, -(float)Math.Sin(angle)) * _parameters.Projectiles.BombSpeed;
            _context.GameEntities.Add(new Bomb(_context, this, position, velocity + _body.LinearVelocity));
        }

        private bool IsLanding(Contact contact)
        {
            contact.GetWorldManifold(out Vector2 normal, out _);
            // The manifold normal points from fixture A to B; flipping it when the ninja is B
            // makes positive Y mean the platform is below. 0.5 accepts surfaces within 60° of
            // level.
            return (contact.FixtureA.Body == _body ? normal.Y : -normal.Y) > 0.5f;
        }

        /// <summary>
        /// Side or ceiling contacts are accepted without effect. A fast, steep enough impact kills;
        /// when a crash is survived through invincibility or a shield, the ninja still lands.
        /// </summary>
        private bool Land(Contact contact, bool mayCrash)
        {
            if (!IsLanding(contact))
                return true;
            Vector2 velocity = Velocity;
            float speed = velocity.Length();
            // Acos of -vy/speed is the angle between velocity and straight up: falling straight
            // down gives acos(-1) = π.
            if (mayCrash && speed >= _parameters.MinFallingSpeedToKill
                && Math.Acos(MathHelper.Clamp(-velocity.Y / speed, -1, 1)) >= _parameters.MinFallingAngleFromUpToKill)
            {
                Die(CauseOfDeath.Crash, _attacker, _attackedWith);
                if (IsDead)
                    return true;
            }
            RetractKiteChute();
            ClearAttacker();
            SetState_Walking();
            // Fast impacts bounce, play Bounce and raise HardImpact; slower ones just land.
            bool hard = speed >= Sounds.MinSpeedForBounceSoundOnImpact;
            PlaySound(hard ? Sounds.Bounce : Sounds.Land);
            if (!hard)
                return true;
            OnHardImpact();
            // A hard landing without lanterns stuns for CrashDuration.
            if (_lanterns.Count == 0)
            {
                _crashTimeRemaining = _parameters.CrashDuration;
                _sprite.Play(Animations.Crash_Alive, false);
            }
            return true;
        }

        private bool TryLandOnRestingPlatform()
        {
            // While not moving toward smaller Y, lands on the first platform already touched; this
            // covers contacts that began earlier and raise no new collision event.
            if (_body.LinearVelocity.Y >= 0)
                foreach (var contact in _platformContacts.Values)
                    if (IsLanding(contact))
                        return Land(contact, false);
            return false;
        }

        private void WalkingState_Update(float elapsedSeconds)
        {
            bool crashed = _crashTimeRemaining > 0;
            // The build prompt shows only when prompts are on and no lantern is held.
            _lanternBuildPrompt.Visible = _showPrompts && _lanterns.Count == 0;
            // Horizontal speed is set directly; a stunned ninja stands still but keeps its
            // vertical velocity.
            _body.LinearVelocity = new Vector2(crashed ? 0 : _movement * _parameters.Motion.HorizontalWalkSpeed * SpeedFactor, _body.LinearVelocity.Y);
            // Decremented after the test, so the stun check uses the time left at the start of the
            // step.
            _crashTimeRemaining -= elapsedSeconds;
            if (crashed)
                return;
            UpdateFacingDirection();
            // With no lanterns, jump starts building one instead of jumping.
            if (_jump && _lanterns.Count == 0)
            {
                _buildProgress = _timeSinceBuildPress = 0;
                SetState(State_BuildingLantern);
                _sprite.Play(Animations.Build, true);
                _lanternBuildPrompt.Visible = _showPrompts;
                return;
            }
            if (_jump)
            {
                PlaySound(Sounds.Jump);
                _body.ApplyLinearImpulse(JumpImpulse);
                _timeSinceLastFlap = 0;
                SetState_Flying();
                _sprite.Play(Animations.FlapStrong, false);
                return;
            }
            // Idle animation only when no kick, ground throw or crash is playing; a winner plays
            // Win.
            Act(false);
            if (!IsPlaying(Animations.Kick) && !IsPlaying(Animations.Throw_Ground) && !IsPlaying(Animations.Crash_Alive))
                PlayAnimation(Winner ? Animations.Win : _movement != 0 ? Animations.Run : Animations.Stand);
        }

        private void WalkingState_ChangingTo(AbstractState state)
        {
            _crashTimeRemaining = 0;
            _lanternBuildPrompt.Visible = false;
        }

        private void FlyingState_Update(float elapsedSeconds)
        {
            var motion = _parameters.Motion;
            bool falling = _lanterns.Count == 0;
            _timeSinceLastFlap += elapsedSeconds;
            // A landing ends this update before any flap or steering.
            if (TryLandOnRestingPlatform())
                return;
            if (_jump)
                Flap();
            // Multiplying by mass gives the same acceleration for any body mass.
            _body.ApplyForce(new Vector2(_movement * motion.HorizontalFlightAcceleration * _body.Mass * (falling ? motion.NoLanternStrengthFactor.X : 1) * SpeedFactor, 0));
            // No descent limit while falling without lanterns; ascent is always limited. Example:
            // MaxAscendFlightSpeed 5 clamps a vertical speed of -8 to -5.
            Vector2 max = new Vector2(motion.MaxHorizontalFlightSpeed * SpeedFactor, falling ? float.MaxValue : motion.MaxDescendFlightSpeed);
            Vector2 velocity = _body.LinearVelocity = Vector2.Clamp(_body.LinearVelocity, new Vector2(-max.X, -motion.MaxAscendFlightSpeed), max);
            UpdateFacingDirection();
            // Only while falling without lanterns and moving down: the alarm sounds once and a
            // held kite chute opens itself.
            if (falling && velocity.Y > 0)
            {
                if (!_fallingAlarmSounded)
                    PlaySound(Sounds.Fall);
                _fallingAlarmSounded = true;
                if (_inventory.AutoActivatePowerup == PowerupType.KiteChute)
                {
                    SetState_KiteChuting();
                    return;
                }
            }
            // Act runs first; the glide or fall animation resumes only when no action started and
            // no flap is playing.
            if (!Act(true) && !IsPlaying(Animations.FlapStrong) && !IsPlaying(Animations.FlapLight))
                PlayAnimation(falling ? Animations.Fall_Alive : Animations.Glide);
        }

        /// <summary>
        /// An attack keeps the fall alarm flag, so a swing mid-fall does not replay the Fall sound.
        /// </summary>
        private void FlyingState_ChangingTo(AbstractState state)
        {
            if (state != State_Attacking)
                _fallingAlarmSounded = false;
        }

        private bool FlyingState_OnPlatformCollision(Fixture f1, Fixture f2, Contact contact) => Land(contact, true);

        private void KiteChutingState_Update(float elapsedSeconds)
        {
            var parameters = _parameters.Powerups.KiteChute;
            if (TryLandOnRestingPlatform())
                return;
            // When the expand animation ends the chute deploys, loops its deployed animation and
            // gets an upward impulse.
            if (Chute.State == KiteChuteState.Expanding && Chute.Sprite.IsAnimationFinished())
            {
                Chute.State = KiteChuteState.Deployed;
                Chute.Sprite.Play(KiteChuteAnimations.Deployed, true);
                PlaySound(parameters.DeployedSoundEffect);
                _body.ApplyLinearImpulse(new Vector2(0, -parameters.DeployImpulse));
            }
            // Steering force applies only while fully deployed.
            if (Chute.State == KiteChuteState.Deployed)
                _body.ApplyForce(new Vector2(_movement * parameters.GlideForce, 0));
            float maxTiltChange = parameters.MaxTiltSpeed * elapsedSeconds;
            // Tilt moves toward movement × MaxTiltAngle by at most MaxTiltSpeed per second.
            // Example: target 0.4, tilt 0, step limit 0.1 gives 0.1.
            Chute.Tilt += MathHelper.Clamp(_movement * parameters.MaxTiltAngle - Chute.Tilt, -maxTiltChange, maxTiltChange);
            UpdateFacingDirection();
            Act(true);
        }

        private void KiteChutingState_ChangingTo(AbstractState state)
        {
            if (state != State_Attacking)
                RetractKiteChute();
        }

        private void BuildingLanternState_Update(float elapsedSeconds)
        {
            var building = _parameters.LanternBuilding;
            // Keeps only vertical velocity.
            _body.LinearVelocity *= Vector2.UnitY;
            // Each jump press resets the idle timer.
            _timeSinceBuildPress = _jump ? 0 : _timeSinceBuildPress + elapsedSeconds;
            // Any stick movement, or no press for FailPeriod, cancels building.
            if (_timeSinceBuildPress > building.FailPeriod || _movement != 0)
            {
                SetState_Walking();
                return;
            }
            // Pressing within BoostPeriod builds at BoostedRate. Example: a boosted rate of 2 per
            // second makes a lantern every 0.5 s while the button is tapped.
            float rate = _timeSinceBuildPress <= building.BoostPeriod ? building.BoostedRate : building.NormalRate;
            // Animation speed follows the build rate relative to the normal rate.
            _sprite.PlaybackRate = rate / building.NormalRate;
            _buildProgress += rate * elapsedSeconds;
            if (_buildProgress < 1)
                return;
            _buildProgress = 0;
            CreateLantern();
            LanternBuilt?.Invoke(this);
            // Building stops at the lantern cap; below it another lantern starts at once.
            if (_lanterns.Count >= MaxLanternCount)
                SetState_Walking();
        }

        /// <summary>
        /// A corpse resting on a platform stops sliding sideways.
        /// </summary>
        private void DeadState_Update(float elapsedSeconds)
        {
            if (_platformContacts.Count > 0)
                _body.LinearVelocity *= Vector2.UnitY;
        }

        private void DeadState_OnPlatformSeparation(FloatingPlatform platform)
        {
            if (!Burning && !Pricked)
                _sprite.Play(Animations.Fall_Dead, true);
        }

        /// <summary>
        /// Burning or pricked corpses pass through platforms.
        /// </summary>
        private bool DeadState_OnPlatformCollision(Fixture f1, Fixture f2, Contact contact)
        {
            if (Burning || Pricked)
                return false;
            // Plays the crash sound and animation once per landing.
            if (IsLanding(contact) && _sprite.CurrentAnimation != Animations.Crash_Dead)
            {
                PlaySound(Sounds.Crash);
                _sprite.Play(Animations.Crash_Dead, false);
            }
            return true;
        }

        private void DeadState_OnOceanContact(Ocean ocean) => _sinking = true;

        /// <summary>
        /// The blast strength is the negated vertical jump impulse, pushing away from the attacker,
        /// and is skipped while invincible; Die then applies its own checks.
        /// </summary>
        private void GroundedState_OnAttackedByEnemy(Ninja enemy)
        {
            SetAttacker(enemy, null);
            if (!_respawning)
                ApplyBlast(enemy.Position, -_parameters.Motion.JumpImpulse.Y);
            Die(CauseOfDeath.Attack, enemy, null);
        }

        private void AirborneState_OnAttackedByEnemy(Ninja enemy) => GroundedState_OnAttackedByEnemy(enemy);
        private void GroundedState_OnAttackedByTengu(TenguSpirit tengu) => Die(CauseOfDeath.TenguSpirit, tengu.Owner, null);
        private void AirborneState_OnAttackedByTengu(TenguSpirit tengu) => GroundedState_OnAttackedByTengu(tengu);

        /// <summary>
        /// An arrow costs the newest lantern before it can kill, if that lantern breaks; no
        /// attacker is credited.
        /// </summary>
        private void GroundedState_OnHitByArrow()
        {
            if (_immuneToArrowStorm || _respawning)
                return;
            if (_lanterns.Count > 0)
                _lanterns[_lanterns.Count - 1].TryDestroy(null, null);
            else
                Die(CauseOfDeath.Arrow, null, null);
        }

        private void AirborneState_OnHitByArrow() => GroundedState_OnHitByArrow();
        private void GroundedState_DieUnconditionally() => SetState_Dead(NinjaKilledEventArgs.Create(CauseOfDeath.Unconditional, null, null, null));
        private void AirborneState_DieUnconditionally() => GroundedState_DieUnconditionally();
        private bool GroundedState_OnPlatformCollision(Fixture f1, Fixture f2, Contact contact) => true;
        /// <summary>
        /// Airborne landings can crash only while no chute is in use.
        /// </summary>
        private bool AirborneState_OnPlatformCollision(Fixture f1, Fixture f2, Contact contact) => Land(contact, Chute.State == KiteChuteState.NotInUse);
        private void AirborneState_OnOceanContact(Ocean ocean) => GroundedState_OnOceanContact(ocean);

        private void AirborneState_OnEnemyLanternContact(Ninja enemy, ILantern lantern)
        {
            // Only a ninja at smaller Y than the lantern can pop it, and success bounces them with
            // the vertical part of the jump impulse.
            if (Position.Y < ((AbstractLantern)lantern).BodyPosition.Y && lantern.TryDestroy(this, null))
                _body.ApplyLinearImpulse(JumpImpulse * Vector2.UnitY);
        }

        /// <summary>
        /// Bumps only make a sound when the relative speed is high enough.
        /// </summary>
        private void AirborneState_OnEnemyContact(Ninja enemy)
        {
            if ((Velocity - enemy.Velocity).Length() >= Sounds.MinSpeedForBounceSoundOnImpact)
                PlaySound(Sounds.Bounce);
        }

        private void AirborneState_OnLanternDestroyed(Ninja destroyedBy, IProjectile destroyedWith) => SetAttacker(destroyedBy, destroyedWith);

        /// <summary>
        /// Returns whether the hit counted; invincible ninjas ignore it. A fireball also blasts the
        /// ninja away from its position.
        /// </summary>
        private bool AliveState_OnHitByProjectile(IProjectile projectile)
        {
            if (_respawning)
                return false;
            PlaySound(Sounds.KunaiHit);
            if (projectile is Fireball fireball)
                ApplyBlast(fireball.Position, _parameters.FireballExplosion.MaxImpulse);
            Die(CauseOfDeath.Projectile, projectile.Owner, projectile);
            return true;
        }

        private bool AliveState_OnHazardContact(IHazard hazard)
        {
            // A directional spike only hurts a ninja moving against its normal; otherwise it is a
            // harmless solid contact.
            if (hazard is DirectionalSpike spike && Vector2.Dot(Velocity, spike.Normal) >= 0)
                return true;
            // While invincible, spikes stay solid and every other hazard is passed through.
            if (_respawning)
                return hazard is ISpike;
            // By default the death is credited to whoever last knocked this ninja down.
            var e = NinjaKilledEventArgs.FromHazard(hazard.Type, _attacker, _attackedWith);
            if (hazard is Explosion explosion)
            {
                e = NinjaKilledEventArgs.FromHazard(hazard.Type, explosion.Owner, explosion.Projectile);
                // The blast falls off linearly to zero at the explosion radius: half the radius
                // away gives half of MaxImpulse.
                float falloff = 1 - Vector2.Distance(_body.Position, explosion.Position) / explosion.Radius;
                ApplyBlast(explosion.Position, _parameters.BombExplosion.MaxImpulse * MathHelper.Clamp(falloff, 0, 1));
            }
            // Without a shield, the hazard type picks the burning or pricked death; the hazard is
            // passed through either way.
            if (!UseSpiritShield(e.Attacker))
            {
                Burning = hazard.Type == HazardType.LavaFlames;
                Pricked = hazard.Type == HazardType.Spikes;
                (hazard as ISpike)?.CreateImpactEffect();
                SetState_Dead(e);
            }
            return false;
        }

        /// <summary>
        /// Routes a contact by the other object's user data and returns whether the physics engine
        /// should resolve it.
        /// </summary>
        private bool body_OnCollision(Fixture f1, Fixture f2, Contact contact)
        {
            // Fixture user data takes precedence over the body's.
            object other = f2.UserData ?? f2.Body.UserData;
            var powerup = other as Powerup;
            if (other is FloatingPlatform)
            {
                // Stored before dispatch, so landing checks and later TryLandOnRestingPlatform
                // calls see it.
                _platformContacts[f2] = contact;
                return _state.OnPlatformCollision(this, f1, f2, contact);
            }
            if (other is AbstractLantern lantern)
            {
                if (lantern.Owner != null)
                {
                    if (IsEnemy(lantern.Owner))
                        _state.OnEnemyLanternContact(this, lantern.Owner, lantern);
                    // Lanterns do not collide with their owner but do with other ninjas.
                    return lantern.Owner != this;
                }
                // Free lanterns are grabbed on touch while alive and below the cap, and never
                // block the ninja.
                if (!IsDead && _lanterns.Count < MaxLanternCount)
                {
                    AttachLantern(lantern);
                    _state.OnLanternCollected(this);
                    LanternCollected?.Invoke(this);
                }
                return false;
            }
            if (other is Ninja ninja)
            {
                if (IsEnemy(ninja))
                    _state.OnEnemyContact(this, ninja);
                // Ninjas only bump each other while both are alive.
                return !IsDead && !ninja.IsDead;
            }
            if (other is Ocean ocean)
            {
                _state.OnOceanContact(this, ocean);
                // The ocean is solid only for living ninjas immune to it.
                return _immuneToOcean && !IsDead;
            }
            // A corpse collides with hazards without any further effect.
            if (other is IHazard hazard)
                return IsDead || AliveState_OnHazardContact(hazard);
            // Each powerup is collected once: the collected flag stops a second ninja touching it
            // in the same step.
            if (powerup != null && _canCollectPowerups && !IsDead && !powerup.IsCollected)
            {
                powerup.Collect();
                _context.GameEntities.Add(new StationaryEffect(_context, _parameters.Powerups.Collect.EffectSprite, SceneDepth.Effects, powerup.Position));
                _context.GameEntities.Add(new Marquee(_context, powerup.PickupMessage, Position, _parameters.Powerups.Collect.Marquee));
                CollectPowerup(powerup.Type);
            }
            // Powerups and projectiles never block the ninja; any other object collides.
            return powerup == null && !(other is IProjectile);
        }

        private void body_OnSeparation(Fixture f1, Fixture f2)
        {
            // Flight starts only when the last platform contact ends, so moving between touching
            // platforms keeps the ninja grounded.
            if ((f2.UserData ?? f2.Body.UserData) is FloatingPlatform platform && _platformContacts.Remove(f2) && _platformContacts.Count == 0)
                _state.OnPlatformSeparation(this, platform);
        }

        void IGameEntity.Initialize(GameEntityManager gameEntityManager)
        {
            // Parameters load here, so members that read them need Initialize first.
            _parameters = _context.Content.Load<NinjaParameters>("gameparameters#" + ParametersAssetName);
            var volume = _parameters.CollisionVolume;
            var scene = _context.Scene;
            _body = BodyFactory.CreateBody(_context.World, Position, this);
            _body.BodyType = BodyType.Dynamic;
            _body.FixedRotation = true;
            _body.LinearDamping = volume.LinearDamping;
            // One box fixture with fixed rotation keeps the ninja upright.
            FixtureFactory.AttachRectangle(volume.Width, volume.Height, volume.Density, Vector2.Zero, _body, this).Restitution = volume.Restitution;
            _body.OnCollision += body_OnCollision;
            _body.OnSeparation += body_OnSeparation;
            _sprite = scene.Add(_parameters.Characters[_characterIndex].PlayerSprite, SceneDepth.Ninjas);
            _lanternBuildPrompt = scene.Add(_parameters.LanternBuilding.ButtonPrompt.Sprite, SceneDepth.HUD);
            Chute.Sprite = scene.Add(_parameters.Powerups.KiteChute.Sprite, SceneDepth.Ninjas);
            _aimArrow = scene.Add(_parameters.Projectiles.AimArrow, SceneDepth.Effects);
            _lanternBuildPrompt.Visible = Chute.Sprite.Visible = false;
            // Lanterns are created after the body exists, since each lantern spawns at the anchor.
            SetState_Flying();
            for (int i = 0; i < _initialLanternCount; i++)
                CreateLantern();
        }

        void IGameEntity.PreWorldStepUpdate(float elapsedSeconds)
        {
            // Keeps last step's record before the state can change it.
            _previousState = _currentState;
            _speedBoostTimeRemaining -= elapsedSeconds;
            // Released lanterns float free instead of being destroyed.
            if (_releaseLanterns && !IsDead)
                DetachLanterns(false);
            _state.Update(this, elapsedSeconds);
            // One-shot flags clear after the state has had its chance to read them.
            _jump = _attack = _usePowerup = _releaseLanterns = false;
        }

        void IGameEntity.PostWorldStepUpdate(float elapsedSeconds)
        {
            // Sinking takes effect after the world step: hidden, body off and hazard looks
            // cleared.
            if (_sinking)
            {
                Visible = false;
                _body.Enabled = false;
                Pricked = false;
                Burning = false;
                _sinking = false;
            }
            // The step's results become the public Position, Velocity and LanternCount.
            _currentState.Position = _body.Position;
            _currentState.Velocity = _body.LinearVelocity;
            _currentState.LanternCount = _lanterns.Count;
        }

        void IGameEntity.PreSceneDrawUpdate(float elapsedSeconds)
        {
            Vector2 position = _body.Position * GameConstants.PixelsPerMeter;
            _sprite.Position = _aimArrow.Position = Chute.Sprite.Position = position;
            _sprite.FlipHorizontally = _currentState.FacingDirection == FacingDirection.Left;
            _lanternBuildPrompt.Position = position + _parameters.LanternBuilding.ButtonPrompt.PositionOffset;
            // Counts down invincibility in draw time and ends it at zero.
            if (_respawning)
            {
                _invincibilityTimeRemaining -= elapsedSeconds;
                _respawning = _invincibilityTimeRemaining > 0;
                // Flickers every FlashPeriod while invincible. Example: period 0.1 s and 0.25 s
                // left give floor 2, even, so visible; afterwards visibility follows whether the
                // body is enabled.
                Visible = _respawning ? (int)(_invincibilityTimeRemaining / _parameters.Respawn.FlashPeriod) % 2 == 0 : _body.Enabled;
            }
            // The retract animation ending is what finally hides the chute.
            if (Chute.State == KiteChuteState.Retracting && Chute.Sprite.IsAnimationFinished())
            {
                Chute.State = KiteChuteState.NotInUse;
                Chute.Sprite.Visible = false;
            }
            Chute.Sprite.Rotation = Chute.Tilt;
            // The aim arrow shows for any held on-demand powerup except Whirlriken.
            _aimArrow.Visible = !IsDead && _inventory.OnDemandPowerup != null && _inventory.OnDemandPowerup != PowerupType.Whirlriken;
            _aimArrow.Rotation = (float)Math.Atan2(Aim.Y, Aim.X);
        }

        void IGameEntity.Dispose(GameEntityManager gameEntityManager)
        {
            // Disposing fires while lanterns, body and sprites still exist.
            Disposing?.Invoke(this);
            // Lanterns float free rather than being destroyed with the ninja.
            DetachLanterns(false);
            _body.Dispose();
            _sprite.Dispose();
            _lanternBuildPrompt.Dispose();
            Chute.Sprite.Dispose();
            _aimArrow.Dispose();
            _disposed = true;
        }

        void IWorldWrappingGameEntity.NotifySouthOfBorder(bool verticalWrapEnabled)
        {
            // Below the south border without vertical wrap, a living ninja dies as a crash
            // credited to its attacker and projectile.
            if (!IsDead && !verticalWrapEnabled)
                SetState_Dead(NinjaKilledEventArgs.Create(CauseOfDeath.Crash, _attacker, null, _attackedWith));
            // Any dead ninja below the border sinks.
            if (IsDead)
                _sinking = true;
        }

        Vector2 IWorldWrappingGameEntity.Position
        {
            get => _body.Position;
            set
            {
                // Attached lanterns move by the same offset, so tethers stay intact across a wrap.
                Vector2 offset = value - _body.Position;
                _body.Position = value;
                foreach (var lantern in _lanterns)
                    lantern.Position = lantern.BodyPosition + offset;
            }
        }

        Vector2 IWorldWrappingGameEntity.Velocity { set => _body.LinearVelocity = value; }
    }
}
