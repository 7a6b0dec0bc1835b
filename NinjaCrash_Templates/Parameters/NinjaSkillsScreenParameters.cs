/*
 * Lays out the ninja skills screen: backgrounds, a progress bar, a jagged array of skills, a
 * flashing selector with a sound for each move direction, the skill progress font and player
 * icons. Each skill is keyed by a NinjaSkill value with locked and unlocked icons and a
 * description. Most renderables are required non-null, so a data file missing one fails at load
 * time.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using NinjaCrash.Game;
using NinjaCrash.Templates.Video;

namespace NinjaCrash.Templates.Parameters
{
    public sealed class NinjaSkillsScreenParameters
    {
        /// <summary>
        /// Same shape as PlayerIconsParameters below: a position and a required renderable array.
        /// </summary>
        public struct ProgressBarParameters
        {
            public Vector2 Position;
            [ContentSerializer(AllowNull = false)]
            public IRenderableTemplate[] Renderables;
        }

        public struct PlayerIconsParameters
        {
            public Vector2 Position;
            [ContentSerializer(AllowNull = false)]
            public IRenderableTemplate[] Renderables;
        }

        public struct SelectorParameters
        {
            /// <summary>
            /// One sound for each of the four directions the selector can move.
            /// </summary>
            public struct MovementSoundsParameters
            {
                public SoundEffectTemplate Up;
                public SoundEffectTemplate Down;
                public SoundEffectTemplate Left;
                public SoundEffectTemplate Right;
            }

            [ContentSerializer(AllowNull = false)]
            public IRenderableTemplate Renderable;
            public float FlashPeriod;
            public MovementSoundsParameters MovementSounds;
        }

        public struct SkillParameters
        {
            /// <summary>
            /// Ties the entry to a NinjaSkill value; nothing here prevents two entries from sharing
            /// a key.
            /// </summary>
            public NinjaSkill Key;
            public Vector2 Position;
            [ContentSerializer(AllowNull = false)]
            public IRenderableTemplate LockedIcon;
            [ContentSerializer(AllowNull = false)]
            public IRenderableTemplate UnlockedIcon;
            [ContentSerializer(AllowNull = false)]
            public IRenderableTemplate Description;
        }


        [ContentSerializer(AllowNull = false)]
        public IRenderableTemplate[] Backgrounds;
        public ProgressBarParameters ProgressBar;
        [ContentSerializer(AllowNull = false)]
        public SkillParameters[][] Skills;
        [ContentSerializer(AllowNull = false)]
        public IRenderableTemplate RecentlyUnlockedIcon;
        [ContentSerializer(AllowNull = false)]
        public BitmapTextTemplate SkillProgressFont;
        public SelectorParameters Selector;
        public Vector2 DescriptionsPosition;
        public PlayerIconsParameters PlayerIcons;
    }
}
