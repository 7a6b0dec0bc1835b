/*
 * Gathers the settings shared by ninja characters: the selectable characters, the collision body,
 * movement, attached lanterns, sounds, projectiles, explosions, reactions to burning and pricking,
 * respawn rules and powerups. Almost everything is a plain nested struct, and the only field
 * marked Optional is LevelsUnlockedBy.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using NinjaCrash.Templates.GameEntities;
using NinjaCrash.Templates.Video;

namespace NinjaCrash.Templates.Parameters
{
	public sealed class NinjaParameters
	{
		public CharacterParameters[] Characters;
		public int UndeadCharactersStartIndex;
		public CollisionVolumeParameters CollisionVolume;
		public MotionParameters Motion;
		public AttachedLanternParameters AttachedLanterns;
		public SoundEffectsParameters SoundEffects;
		public LanternBuildingParameters LanternBuilding;
		public ProjectileParameters Projectiles;
		/// <summary>
		/// Inside this class ExplosionParameters names the nested struct below, which holds only
		/// MaxImpulse. It does not name the separate ExplosionParameters class that holds a body,
		/// sprite, sound and radius.
		/// </summary>
		public ExplosionParameters BombExplosion, FireballExplosion;
		public BurnParameters Burn;
		public PrickParameters Prick;
		public RespawnParameters Respawn;
		public float MinFallingSpeedToKill;
		public float MinFallingAngleFromUpToKill;
		public float CrashDuration;
		public PowerupsParameters Powerups;

		public struct AttachedLanternParameters
		{
			public int MaxAttached;
			public float BurstMagnitude;
		}

		/// <summary>
		/// A single set of three angles, used once for grounded bomb throws and once for airborne
		/// ones.
		/// </summary>
		public struct BombAnglesParameters
		{
			public float BombAngle, DoubleBombAngle1, DoubleBombAngle2;
		}

		public struct BurnParameters
		{
			public float VerticalSpeed;
		}

		public struct ButtonPromptParameters
		{
			public SpriteInstanceTemplate Sprite;
			public Vector2 PositionOffset;
		}

		/// <summary>
		/// One entry for each selectable character. It holds the in-game and character-select
		/// sprites, the backdrop, icon, colour, lantern index and unlock rules.
		/// </summary>
		public struct CharacterParameters
		{
			public SpriteInstanceTemplate
				PlayerSprite,
				CharacterSelectSprite;

			public IRenderableTemplate
				CharacterSelectBackdrop,
				Icon;

			public Vector3 Colour;
			public int LanternIndex;
			public bool UnlockedAtStart;

			/// <summary>
			/// Optional with no initializer, so leaving the element out leaves the array null.
			/// AllowNull does not provide a default.
			/// </summary>
			[ContentSerializer ( AllowNull = false, Optional = true )]
			public LevelId[] LevelsUnlockedBy;
		}

		public struct CollisionVolumeParameters
		{
			public float Width, Height, Density, Restitution, LinearDamping;
		}

		public struct ExplosionParameters
		{
			public float MaxImpulse;
		}

		public struct KiteChutePowerupParameters
		{
			public SpriteInstanceTemplate Sprite;
			public SoundEffectTemplate ExpandingSoundEffect, DeployedSoundEffect;
			public float LinearDamping;
			public float DeployImpulse;
			public float GlideForce;
			public float MaxTiltAngle;
			public float MaxTiltSpeed;
		}

		public struct LanternBuildingParameters
		{
			public float FailPeriod, BoostPeriod, NormalRate, BoostedRate;
			public ButtonPromptParameters ButtonPrompt;
		}

		public struct MotionParameters
		{
			public Vector2 JumpImpulse;
			public float HorizontalWalkSpeed;
			public float HorizontalFlightAcceleration;
			public Vector2 NoLanternStrengthFactor;
			public float MaxHorizontalFlightSpeed;
			public float MaxAscendFlightSpeed;
			public float MaxDescendFlightSpeed;
			public float EmergencyFlapPeriod;
		}

		public struct PowerupCollectMarqueeParameters
		{
			public BitmapTextTemplate Text;
			public Vector2 StartPositionOffset;
			public Vector2 ScrollVelocity;
			public float Duration;
		}

		public struct PowerupCollectParameters
		{
			public SpriteInstanceTemplate EffectSprite;
			public PowerupCollectMarqueeParameters Marquee;
		}

		public struct PowerupsParameters
		{
			public PowerupCollectParameters Collect;
			public SpeedBoostPowerupParameters SpeedBoost;
			public KiteChutePowerupParameters KiteChute;
			public SpiritShieldPowerupParameters SpiritShield;
			public TenguSpiritPowerupParameters TenguSpirit;
		}

		public struct PrickParameters
		{
			public float VerticalSpeed;
		}

		public struct ProjectileParameters
		{
			public Vector2 SpawnPositionOffset;
			public float BombSpeed;
			public BombAnglesParameters GroundedBombs, AirborneBombs;
			public IRenderableTemplate AimArrow;
		}

		public struct RespawnParameters
		{
			public float InvincibilityPeriod, FlashPeriod, WaitPeriod;
		}

		public struct SoundEffectsParameters
		{
			public SoundEffectTemplate
				Jump,
				FlapSoft,
				FlapLight,
				FlapStrong,
				Land,
				Bounce,
				Slash,
				Kick,
				Fall,
				Crash,
				KunaiHit,
				KunaiThrow,
				Burning,
				Prick;

			public float MinSpeedForBounceSoundOnImpact;
		}

		public struct SpeedBoostPowerupParameters
		{
			public float BoostFactor, Duration;
			public int GhostCount, GhostFrequency;
			public Vector4 GhostTint;
		}

		public struct SpiritShieldPowerupParameters
		{
			public SpriteInstanceTemplate BreakEffectSprite;
			public SoundEffectTemplate BreakSoundEffect;
		}

		public struct TenguSpiritPowerupParameters
		{
			/// <summary>
			/// The highlight must name a non-null array, so it can hold several renderables.
			/// </summary>
			[ContentSerializer ( AllowNull = false )]
			public IRenderableTemplate[] PlayerHighlightRenderables;
		}
	}
}
