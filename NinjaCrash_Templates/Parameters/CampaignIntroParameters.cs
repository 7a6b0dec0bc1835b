/*
 * Holds the timings, velocities, animation names, sprites and sounds for the campaign intro
 * cutscene, with one NinjaParameters entry for each ninja that takes part.
 */
using Microsoft.Xna.Framework;
using NinjaCrash.Templates.Video;

namespace NinjaCrash.Templates.Parameters
{
	public sealed class CampaignIntroParameters : CutsceneParameters
	{
		public IRenderableTemplate Cheese, Altar;
		public float CheddarMancerAppearTime;
		public SoundEffectTemplate CheddarMancerAppearSoundEffect;
		public IRenderableTemplate BrokenAltar;
		public SpriteInstanceTemplate CheddarMancerSprite, SenseiSprite;
		public Vector2 SenseiRunVelocity;
		public float SenseiStopTime;
		public string SenseiPointAnimation;
		public float SenseiSpeechTime;
		public IRenderableTemplate SenseiSpeechBubble;
		public SoundEffectTemplate SenseiSpeechSoundEffect;
		public float CheddarMancerRunTime;
		public Vector2 CheddarMancerRunVelocity;
		public string CheddarMancerRunAnimation;
		public SoundEffectTemplate CheddarMancerRunSoundEffect;
		public float SenseiStandTime;
		public string SenseiStandAnimation;
		public NinjaParameters[] Ninjas;

		/// <summary>
		/// Inside this class the name NinjaParameters means this nested struct, which hides the
		/// separate NinjaParameters class in the same namespace. Code outside must write it as
		/// CampaignIntroParameters.NinjaParameters.
		/// </summary>
		public struct NinjaParameters
		{
			public SpriteInstanceTemplate Sprite;
			public float SpawnTime;
			public Vector2 DropVelocity;
			public float OpacityDerivative;
			public float LandTime;
			public string LandAnimation;
			public bool LoopLandAnimation;
			public SoundEffectTemplate LandSoundEffect;
			public float RunTime;
			public string RunAnimation;
			public Vector2 RunVelocity;
			public SoundEffectTemplate RunSoundEffect;
		}
	}
}
