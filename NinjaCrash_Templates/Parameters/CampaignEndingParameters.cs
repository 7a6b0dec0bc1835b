/*
 * Extends the shared cutscene settings with the campaign-ending sequence: an altar sprite with a
 * cheese renderable, a celebration with sliding renderables and timed messages, scrolling credits,
 * and a pirate attack described as timed steps with animations and sounds. The base class supplies
 * music, backgrounds, foregrounds, fades and FinishTime, so one loaded object describes the whole
 * scene.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using NinjaCrash.Templates.Video;

namespace NinjaCrash.Templates.Parameters
{
    public sealed class CampaignEndingParameters : CutsceneParameters
    {
        /// <summary>
        /// A required renderable paired with AppearTime; the same shape serves the pirate attack's
        /// closing message and the three celebration messages.
        /// </summary>
        public struct MessageParameters
        {
            [ContentSerializer(AllowNull = false)]
            public IRenderableTemplate Renderable;
            public float AppearTime;
        }

        /// <summary>
        /// SpawnTime, LandTime, AttackTime, AltarFallTime, StandTime, AltarCrashTime, RunTime and
        /// CheesePickupTime are independent fields. Nothing here checks their order, so the data
        /// alone keeps them in sequence.
        /// </summary>
        public struct PirateAttackParameters
        {
            [ContentSerializer(AllowNull = false)]
            public SpriteInstanceTemplate PirateSprite;
            public float SpawnTime;
            public Vector2 DropVelocity;
            public float OpacityDerivative;
            public float LandTime;
            public string LandAnimationName;
            public bool LoopLandAnimation;
            public SoundEffectTemplate LandSoundEffect;
            public float AttackTime;
            public string AttackAnimationName;
            public SoundEffectTemplate AttackSoundEffect;
            public float AltarFallTime;
            public string AltarFallAnimationName;
            public Vector2 CheeseOrbitCenter;
            public float CheeseOrbitRotation;
            public float StandTime;
            public string StandAnimationName;
            public float AltarCrashTime;
            public SoundEffectTemplate AltarCrashSoundEffect;
            public float RunTime;
            public Vector2 RunVelocity;
            public string RunAnimationName;
            public SoundEffectTemplate RunSoundEffect;
            public float CheesePickupTime;
            public string RunWithCheeseAnimationName;
            public MessageParameters ToBeContinued;
        }

        /// <summary>
        /// Timings are held once for all entries rather than per entry. Each entry has headings and
        /// details that each carry a start and end position and a required renderable array.
        /// </summary>
        public struct CreditsParameters
        {
            public float StartTime;
            public float EnterDuration;
            public float WaitDuration;
            public float ExitDuration;
            public float DelayToNext;
            [ContentSerializer(AllowNull=false)]
            public EntryTemplate[] Entries;

            public struct EntryTemplate
            {
                public struct ContentTemplate
                {
                    public Vector2 StartPosition;
                    public Vector2 EndPosition;
                    [ContentSerializer(AllowNull=false)]
                    public IRenderableTemplate[] Renderables;
                }

                public ContentTemplate Headings;
                public ContentTemplate Details;
            }
        }

        /// <summary>
        /// Both members are required and must be non-null when loaded.
        /// </summary>
        public struct AltarParameters
        {
            [ContentSerializer(AllowNull=false)]
            public IRenderableTemplate Cheese;
            [ContentSerializer(AllowNull=false)]
            public SpriteInstanceTemplate Altar;
        }

        /// <summary>
        /// SlideStartTime and SlideEndTime bound the window during which SlideSpeed applies to the
        /// celebration.
        /// </summary>
        public struct CelebrationParameters
        {
            public IRenderableTemplate[] Renderables;
            public MessageParameters Congratulations;
            public MessageParameters RetrievedCheese;
            public MessageParameters AMelbeLiaGame;
            public float SlideStartTime;
            public float SlideEndTime;
            public Vector2 SlideSpeed;
        }


        public AltarParameters Altar;
        public CelebrationParameters Celebration;
        public CreditsParameters Credits;
        public PirateAttackParameters PirateAttack;
    }
}
