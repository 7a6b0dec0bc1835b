/*
 * Describes one ninja death: its cause, the attacking ninja, a hazard type and the projectile
 * involved. Any of the last three may be absent. FromHazard fixes the cause to Hazard, while
 * Create accepts any combination. Match and LocalPlayer read these to score kills and choose
 * vibrations.
 */
using System;
using NinjaCrash.Game.GameEntities.Hazards;
using NinjaCrash.Game.GameEntities.Projectiles;

namespace NinjaCrash.Game.GameEntities
{
    internal sealed partial class NinjaKilledEventArgs : EventArgs
    {
        private NinjaKilledEventArgs(CauseOfDeath cause, Ninja attacker, HazardType? hazardType, IProjectile projectile)
        {
            _cause = cause;
            _attacker = attacker;
            _hazardType = hazardType;
            _projectile = projectile;
        }

        public CauseOfDeath Cause { get { return _cause; } }
        public Ninja Attacker { get { return _attacker; } }
        public HazardType? HazardType { get { return _hazardType; } }
        public IProjectile Projectile { get { return _projectile; } }

        private readonly CauseOfDeath _cause;
        private readonly Ninja _attacker;
        private readonly HazardType? _hazardType;
        private readonly IProjectile _projectile;

        public static NinjaKilledEventArgs FromHazard(HazardType hazardType, Ninja attacker, IProjectile projectile)
        {
            return new NinjaKilledEventArgs(CauseOfDeath.Hazard, attacker, hazardType, projectile);
        }

        public static NinjaKilledEventArgs Create(CauseOfDeath cause, Ninja attacker, HazardType? hazardType, IProjectile projectile)
        {
            return new NinjaKilledEventArgs(cause, attacker, hazardType, projectile);
        }
    }
}
