/*
 * Names a sound asset with an optional pitch and volume. When they are left out, pitch stays 0 and
 * volume stays 1.
 */
using Microsoft.Xna.Framework.Content;

namespace NinjaCrash.Templates
{
	public class SoundEffectTemplate
	{
		public string AssetName;

		[ContentSerializer ( Optional = true )]
		public float Pitch;

		[ContentSerializer ( Optional = true )]
		public float Volume = 1.0f;
	}
}
