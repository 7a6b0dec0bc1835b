/*
 * Collects the settings a match loads from content: gravity, starting lives, timed messages, the
 * HUD layout, the pause overlay, kill-multiplier popups, and separate groups for multiplayer and
 * campaign play. The nested structs only group fields; nothing here computes or validates. Members
 * marked AllowNull = false make loading throw when they are missing or null. Dictionaries keyed by
 * PowerupType and GameType tie data to game enums.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using NinjaCrash.Game;
using NinjaCrash.Templates.Video;

namespace NinjaCrash.Templates.Parameters
{
    public sealed class MatchParameters
    {
        /// <summary>
        /// GetReady, Start and End are sprite messages, Winner is a flashing font message, and team
        /// kills and suicides use overhead sprites. The two float delays surround them.
        /// </summary>
        public struct MessagesParameters
        {
            public float GetReadyDelay;
            public SpriteMessageParameters GetReady;
            public SpriteMessageParameters Start;
            public SpriteMessageParameters End;
            public FontMessageParameters Winner;
            public OverheadMessageParameters TeamKill;
            public OverheadMessageParameters Suicide;
            public float MatchOverMenuEnabledDelay;
        }

        public struct PlayerStatsCharacterIconParameters
        {
            public Vector2 Offset;
            public IRenderableTemplate NoLivesRemainingIcon;
        }

        public struct PlayerStatsInventoryParameters
        {
            public Vector2 OnDemandPowerupPosition;
            public Vector2 AutoActivatePowerupPosition;
            /// <summary>
            /// Keyed by PowerupType; reading a missing key through the indexer throws
            /// KeyNotFoundException.
            /// </summary>
            public Dictionary<PowerupType, IRenderableTemplate> PowerupIcons;
        }

        public struct PlayerStatsParameters
        {
            /// <summary>
            /// A jagged array, so each inner array may hold a different number of positions.
            /// </summary>
            public Vector2[][] Positions;
            public BitmapTextTemplate NameText;
            public PlayerStatsCharacterIconParameters CharacterIcon;
            public BitmapTextTemplate ScoreText;
            public PlayerStatsInventoryParameters Inventory;
        }

        public struct TeamStatsParameters
        {
            public Vector2 Position;
            public IRenderableTemplate Header;
            public Vector2[] PlayerPositions;
            public BitmapTextTemplate ScoreText;
            public BitmapTextTemplate WinText;
        }

        /// <summary>
        /// Both members are required, so every overhead message has a sprite and a sound.
        /// </summary>
        public struct OverheadMessageParameters
        {
            [ContentSerializer(AllowNull = false)]
            public SpriteInstanceTemplate Sprite;
            [ContentSerializer(AllowNull = false)]
            public SoundEffectTemplate SoundEffect;
        }

        /// <summary>
        /// CloseAnimationName, SoundEffect2 and SoundEffect2Delay may be omitted and then keep
        /// their defaults, with the delay at 0.
        /// </summary>
        public struct SpriteMessageParameters
        {
            public IRenderableTemplate Renderable;
            public SoundEffectTemplate SoundEffect;
            public float Duration;
            [ContentSerializer(Optional=true)]
            public string CloseAnimationName;
            [ContentSerializer(Optional=true)]
            public SoundEffectTemplate SoundEffect2;
            [ContentSerializer(Optional=true)]
            public float SoundEffect2Delay;
        }

        public struct FontMessageParameters
        {
            public BitmapTextTemplate Text;
            public float FlashPeriod;
            public float Duration;
        }

        /// <summary>
        /// ExpiryLength plus a required array of overhead messages, each with its own required
        /// sprite and sound.
        /// </summary>
        public struct KillMultipliersParameters
        {
            public struct Multiplier
            {
                [ContentSerializer(AllowNull = false)]
                public SpriteInstanceTemplate Sprite;
                [ContentSerializer(AllowNull = false)]
                public SoundEffectTemplate SoundEffect;
            }

            public float ExpiryLength;
            [ContentSerializer(AllowNull=false)]
            public OverheadMessageParameters[] Multipliers;
        }

        /// <summary>
        /// Stored per GameType in Multiplayer.GameTypes; holds the lantern count for that game
        /// type.
        /// </summary>
        public struct GameTypeParameters
        {
            public int LanternCount;
        }

        /// <summary>
        /// An overlay color as a Vector4 and a factor applied to volume while paused.
        /// </summary>
        public struct PauseParameters
        {
            public Vector4 OverlayColor;
            public float VolumeFactor;
        }

        public struct HudParameters
        {
            public PlayerStatsParameters PlayerStats;
            public TeamStatsParameters[] TeamStats;
            public BitmapTextTemplate TeamScoreSeparator;
            public IRenderableTemplate[] GamePadIcons;
        }

        public struct CampaignParameters
        {
            public struct MidPointCutsceneParameters
            {
                public int IndexOfLevelBeforePlay;
            }

            public struct EnemiesParameters
            {
                public EnemyCountDownPopupParameters CountDownPopup;
                public float SpawnDelay;
                [ContentSerializer(AllowNull = false)]
                public SpriteInstanceTemplate SpawnEffect;
                public float DelayBeforeEnabled;
                public Vector2 TenguSpawnOffset;
            }

            /// <summary>
            /// A timed backdrop and a counter whose text scale follows ScaleKeyFrames, each frame
            /// giving a time, a value and a speed.
            /// </summary>
            public struct EnemyCountDownPopupParameters
            {
                public struct CounterParameters
                {

                    public struct ScaleKeyFrame
                    {
                        public float Time;
                        public float Value;
                        public float Speed;
                    }
                    public BitmapTextTemplate TextRenderable;
                    [ContentSerializer(AllowNull = false)]
                    public ScaleKeyFrame[] ScaleKeyFrames;
                }

                public float Duration;
                public Vector2 Position;
                [ContentSerializer(AllowNull = false)]
                public IRenderableTemplate Backdrop;
                [ContentSerializer(AllowNull = false)]
                public CounterParameters Counter;
            }

            /// <summary>
            /// Required array of indices, separate from PlayerLanternCount and the life icon
            /// settings below.
            /// </summary>
            [ContentSerializer(AllowNull = false)]
            public int[] PlayableCharacterIndices;
            public int PlayerLanternCount;

            /// <summary>
            /// Nullable and optional: when absent it stays null, which is distinct from an empty
            /// rectangle.
            /// </summary>
            [ContentSerializer(Optional = true)]
            public Rectangle? LifeIconRenderableRegion;
            [ContentSerializer(Optional=true)]
            public Vector2 LifeIconPositionOffset;

            [ContentSerializer(AllowNull = false)]
            public IRenderableTemplate SecondPlayerJoinPrompt;
            public Vector2 SpareNinjaIconsStartPosition;
            public Vector2 SpareNinjaIconsSuccessiveOffset;
            public Vector2 SpawnRenderableOffset;

            public float DelayToEndLevel;
            [ContentSerializer(AllowNull = false)]
            public SpriteMessageParameters FailureMessage;
            public EnemiesParameters Enemies;
            /// <summary>
            /// The required level list and the two required menus make campaign data without them
            /// fail to load.
            /// </summary>
            [ContentSerializer(AllowNull = false)]
            public LevelId[] Levels;
            public MidPointCutsceneParameters MidPointCutscene;
            [ContentSerializer(AllowNull = false)]
            public MenuTemplate MatchLostMenu;
            [ContentSerializer(AllowNull = false)]
            public MenuTemplate PauseMenu;
        }

        public struct MultiplayerParameters
        {
            public SpriteMessageParameters SuddenDeathMessage;
            [ContentSerializer(AllowNull = false)]
            public MenuTemplate HostPauseMenu;
            [ContentSerializer(AllowNull = false)]
            public MenuTemplate GuestPauseMenu;
            [ContentSerializer(AllowNull = false)]
            public MenuTemplate MatchOverMenu;
            /// <summary>
            /// Required dictionary; a GameType with no entry has no parameters here.
            /// </summary>
            [ContentSerializer(AllowNull = false)]
            public Dictionary<GameType, GameTypeParameters> GameTypes;
        }
        
        public Vector2 GravitationalAcceleration;
        /// <summary>
        /// An array rather than a single value, so the data can hold more than one starting life
        /// count.
        /// </summary>
        public int[] StartingLifeCount;
        public MessagesParameters Messages;
        public HudParameters Hud;
        public PauseParameters Pause;
        public KillMultipliersParameters KillMultipliers;
        public MultiplayerParameters Multiplayer;
        public CampaignParameters Campaign;
    }
}
