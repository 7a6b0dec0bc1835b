using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using NinjaCrash.Audio;
using NinjaCrash.Game.GameEntities.Effects;
using NinjaCrash.Game.GameEntities.Hazards;
using NinjaCrash.Game.GameEntities.Projectiles;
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
            static KiteChuteAnimations()
            {
                Expand = new StringId("expand");
                Deployed = new StringId("deployed");
            }
        }

        public const string ParametersAssetName = "parameters\\ninja";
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
        private Ninja _attacker;
        private IProjectile _attackedWith;
        private float _movementSpeed;
        private float _movement;
        private bool _jump;
        private bool _attack;
        private bool _releaseLanterns;
        private bool _showPrompts;
        private bool _canCollectPowerups;
        private bool _immuneToOcean;
        private bool _immuneToArrowStorm;
        private bool _fallingAlarmSounded;
        private bool _respawning;
        private bool _disposed;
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
            get { return ((Renderable)_sprite).Visible; }
            set { ((Renderable)_sprite).Visible = value; }
        }

        private void ToggleVisibility()
        {
            Visible = !Visible;
        }

        public bool Pricked { get; }

        public bool Burning { get; }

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

        private void GroundedState_OnOceanContact(
            Ocean ocean)
        {
            // Kill ninja regardless of whether or not they have a kite chute.
            if (!_immuneToOcean)
                SetState_Dead(NinjaKilledEventArgs.FromHazard(HazardType.Ocean, _attacker, _attackedWith));
        }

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

        private void AirborneState_OnLanternCollected()
        {
            if (_inventory.KiteChute.State != KiteChuteState.NotInUse)
                RetractKiteChute();
        }

        private void FlyingState_OnLanternCollected()
        {
            ClearAttacker();
        }

        private void OnFlappedArms(bool emergency)
        {
            if (FlappedArms != null)
                FlappedArms(this, emergency);
        }

        private void KiteChutingState_OnLanternCollected()
        {
            RetractKiteChute();
            ClearAttacker();
            SetState_Flying();
        }

        private void OnDefensivePowerupUsed(
            PowerupType powerup,
            Ninja triggeredBy)
        {
            if (DefensivePowerupUsed != null)
                DefensivePowerupUsed(this, powerup, triggeredBy);
        }

        public bool IsDisposed
        {
            get { return _disposed; }
        }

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

        private void BuildingLanternState_ChangingTo(
            AbstractState state)
        {
            _sprite.PlaybackRate = 1.0f;
            ((Renderable)_lanternBuildPrompt).Visible = false;
        }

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
        }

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
        }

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

        private enum KiteChuteState
        {
            NotInUse,
            Expanding,
            Deployed,
            Retracting,
        }
    }
}
