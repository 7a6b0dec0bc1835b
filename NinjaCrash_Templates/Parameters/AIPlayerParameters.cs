/*
 * Groups the tuning values for a computer-controlled player: movement timing, wandering limits
 * near sky and ocean, and navigation look-ahead. It also holds awareness radii and look-ahead
 * times for enemies, stray lanterns and hazards. All fields are plain floats filled from content
 * with no defaults, and nothing here checks that each Min is at or below its Max.
 */
namespace NinjaCrash.Templates.Parameters
{
    public sealed class AIPlayerParameters
    {
        public struct MovementParameters
        {
            public float MinTimeBetweenJumps;
            public float MinTimeBetweenDirectionChanges;
        }

        public struct WonderingParameters
        {
            public float MaxAngleDeviationPerSecond;
            public float MinSkyDistance;
            public float MinAngleOnSkyContact;
            public float MaxAngleOnSkyContact;
            public float MinOceanDistance;
            public float MinAngleOnOceanContact;
            public float MaxAngleOnOceanContact;
        }

        /// <summary>
        /// Look-ahead, keep-away, fan-ray angle and fan-ray length values each come as a pair of
        /// bounds.
        /// </summary>
        public struct NavigationParameters
        {
            public float MinLookAheadDistance;
            public float MaxLookAheadDistance;
            public float MinKeepAwayDistance;
            public float MaxKeepAwayDistance;
            public float StartFanRayAngle;
            public float EndFanRayAngle;
            public float MinFanRayLength;
            public float MaxFanRayLength;
            public float HazardKeepAwayDistanceFactor;
        }


        public MovementParameters Movement;
        public WonderingParameters Wondering;
        public NavigationParameters Navigation;
        public float EnemyAwarenessRadius;
        public float StrayLanternAwarenessRadius;
        public float HazardAwarenessRadius;
        public float HazardKeepAwayDistance;
        public float EnemyLookAheadTime;
        public float StrayLanternLookAheadTime;
        public float LookAheadFanAngle;
        public float LookAheadFanLength;
        public float LanternBuildSpeedFactor;
    }
}
