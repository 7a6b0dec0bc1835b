/*
 * Describes the level select screen: backgrounds, foregrounds, a selector with a flash period,
 * player icons, the look of locked levels, and separate campaign and multiplayer level sets.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using NinjaCrash.Templates.Video;
using System.Collections.Generic;

namespace NinjaCrash.Templates.Parameters
{
	public sealed class LevelSelectParameters
	{
		public IRenderableTemplate[] Backgrounds, Foregrounds;
		public SelectorParameters Selector;
		public Vector4 LockedColor;
		public EffectTemplate LockedInTrialEffect;
		public IRenderableTemplate[] PlayerIcons;
		public Vector2 PlayerIconPosition;
		public Levels MultiplayerLevels, CampaignLevels;

		public struct LevelParameters
		{
			public string TemplateAssetName;
			public IRenderableTemplate Renderable;
			public bool UnlockedAtStart;
			public bool AvailableInTrial;

			/// <summary>
			/// Nullable and optional, so it stays null when the XML leaves it out.
			/// </summary>
			[ContentSerializer ( Optional = true )]
			public LevelId? CorrespondingLevel;

			[ContentSerializer ( Optional = true )]
			public IRenderableTemplate LockedIcon;
		}

		public struct Levels
		{
			/// <summary>
			/// Per-level settings keyed by LevelId, so each level can have at most one entry.
			/// </summary>
			public Dictionary<LevelId, LevelParameters> Parameters;
			/// <summary>
			/// A jagged array, so each row of level ids can have its own length.
			/// </summary>
			public LevelId[][] Positions;
		}

		public struct SelectorParameters
		{
			public IRenderableTemplate Renderable;
			public float FlashPeriod;
		}
	}
}
